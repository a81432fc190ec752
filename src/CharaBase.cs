/*
 * Drives a player or enemy character: per-frame upkeep, timed animation states, tweened actions
 * such as attacks, rolls and jumps, and taking damage through to death and item drops. Update
 * zeroes physics velocity, counts down the animation timer, applies periodic sea damage to the
 * player and pulls the character toward its ground offset. Player actions go through
 * PlayAnimForce, whose coroutine asks Action to start the matching tween, writes the Animator
 * ANIM_STATE integer and, after the state's ANIM_TIME, hands back to idle or run via
 * SetIdleOrRunAnim. Hits arrive through OnTriggerEnter into Damaged, which resolves the damage
 * value, knocks back, updates gauges and calls Die when DieCheck passes. The flags m_isAttacking,
 * m_isRolling, m_isJumping and m_isKnockBacking are shared by all these paths; ResetActionFlg
 * clears the first three, while knockback is cleared by its own tween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class CharaBase : ObjectBase
{
    /// <summary>
    /// Values double as Animator ANIM_STATE integers and as indices into ANIM_TIME and ANIM_SPEED,
    /// so reordering members changes both; NONE is last and its value is also the array length.
    /// </summary>
    public enum STATE_PLAYER
    {
        IDLE,
        RUN,
        ATTACK_SPEAR,
        ROLLING,
        ATTACK_SPEAR_SHORT,
        ATTACK_SPEAR_VERY_SHORT,
        PICK,
        CRAFT_MOT,
        LONG_JUMP,
        CRAFT_SIT,
        ATTACK_SWORD,
        ATTACK_SWORD_COMBO_1,
        DAMAGED,
        SUPER_DASH,
        THROW,
        DIE,
        DIE_UP,
        NONE,
    }

    public enum STATE_ATTACK
    {
        PRE,
        DONE,
        AFTER,
        NONE
    }

    public enum TYPE_ATTACK
    {
        PUNCH,
    }

    private enum TYPE_CHARA
    {
        PLAYER,
        ENEMY,
        NUM,
    }

    /// <summary>
    /// World height below which the player counts as in the sea; Update then adds up time there and
    /// calls DamagedFormSea each time the count passes 2 seconds.
    /// </summary>
    [SerializeField]
    private float POS_Y_SEA_DAMAGE = 0f;

    /// <summary>
    /// When true, CheckAnim does nothing, so the countdown never returns nowAnimState to NONE.
    /// </summary>
    [SerializeField]
    private bool m_isAnimTypeBool = false;

    /// <summary>
    /// Enables the pull toward the ground offset done by Setti in Update; SetSetti toggles it at
    /// runtime.
    /// </summary>
    [SerializeField]
    private bool m_isSetti = true;

    /// <summary>
    /// Duration passed to SetMutekiState after each hit from Damaged or DamagedFormSea.
    /// </summary>
    [SerializeField]
    private float TIME_MUTEKI = 0f;

    /// <summary>
    /// Chooses every player/enemy branch: which gauges Start fetches, the knockback and damage
    /// formulas, whether STA or HP decides death, and whether animations play at all, since
    /// PlayAnimForce returns for non-players.
    /// </summary>
    [SerializeField]
    private TYPE_CHARA m_charaType = TYPE_CHARA.PLAYER;    //プレイヤー、エネミー

    /// <summary>
    /// Fractions of the attack duration used for sword attacks: the weapon collider turns on after
    /// duration × start rate and off after a further duration × end rate (see Act_AttackWeapon).
    /// </summary>
    [SerializeField]
    private float m_attackStartRate = 0.2f;

    [SerializeField]
    private float m_attackEndRate = 0.6f;

    /// <summary>
    /// Set while a knockback jump tween runs; it blocks new knockbacks, rolls, runs, idles and
    /// every action checked by IsCannotFlg, and is cleared by the tween's final callback.
    /// </summary>
    public bool m_isKnockBacking = false;

    public CharaStatus status { get; private set; }

    /// <summary>
    /// Gauges cached in Start: the player gets the stamina and tired gauges, an enemy gets the HP
    /// gauge from its EnemyAI, and the rest stay null; OnTriggerEnter passes the HP gauge when
    /// present, otherwise the tired gauge.
    /// </summary>
    private GageCtrl m_hpGageCtrlCpy = null;
    private GageCtrl m_staGageCtrlCpy = null;
    private GageCtrl m_tiredGageCtrlCpy = null;

    /// <summary>
    /// Per-state duration in seconds and Animator attackSpeed, indexed by the STATE_PLAYER value;
    /// Awake sizes them to NONE, so NONE itself has no slot and must not be passed to the setters
    /// or PlayAnimForce.
    /// </summary>
    private float[] ANIM_TIME = null;
    private float[] ANIM_SPEED = null;

    /// <summary>
    /// Seconds left in the current timed state, set by PlayAnimForceCol and counted down by
    /// CheckAnim.
    /// </summary>
    private float m_animStateTime = 0f;


    /// <summary>
    /// Attack timeline built by Act_AttackWeapon and knockback jump built by NockBack; the attack
    /// one is killed and nulled whenever damage, sea damage or a roll cancels an attack.
    /// </summary>
    private DG.Tweening.Sequence m_attackSequence = null;
    private DG.Tweening.Sequence m_nockBackSequence = null;

    [SerializeField]
    public UnityEngine.UI.Text m_totalScoreText = null;

    [SerializeField]
    private Weapon m_weapon = null;

    [SerializeField]
    private GameObject m_weaponPos = null;

    /// <summary>
    /// Seconds spent continuously below POS_Y_SEA_DAMAGE; reset on leaving the sea and after each
    /// sea hit.
    /// </summary>
    private float m_inSeaTime = 0f;

    private Rigidbody m_rigidBody = null;

    private bool m_forceCancel = false;
    /// <summary>
    /// Grows by deltaTime every live frame; enemies use it to run Setti at most once per 0.1
    /// seconds.
    /// </summary>
    private float m_settiCnt;

    /// <summary>
    /// Current logical animation state; NONE means free, and CanAttackState and IsRunOrIdle treat
    /// NONE, IDLE and RUN alike.
    /// </summary>
    private STATE_PLAYER nowAnimState = STATE_PLAYER.NONE;

    private STATE_PLAYER _debug_playerStateBefore = STATE_PLAYER.NONE;

    private bool m_isRolling;

    /// <summary>
    /// Stays true for 1 second after the roll movement ends, which makes Act_Rolling refuse another
    /// roll until then.
    /// </summary>
    private bool m_isRollingMargin;

    private bool m_isJumping;

    private bool m_isAttacking;

    /// <summary>
    /// True from the moment the weapon collider turns on until ResetActionFlg runs.
    /// </summary>
    private bool m_isAttackingMargin;

    public void SetSetti(bool _var)
    {
        m_isSetti = _var;
    }

    public void SetStatus()
    {
        this.status = this.GetComponent<CharaStatus>();
    }

    public STATE_PLAYER GetAnimState()
    {
        return nowAnimState;
    }

    public bool m_isDeath { get; set; }

    public bool m_isMuteki { get; private set; }

    /// <summary>
    /// Sets the flag and schedules its reset after _time seconds; cancelling first means a second
    /// call restarts the timer instead of letting an earlier pending reset end it early.
    /// </summary>
    public void SetMutekiState(float _time)
    {
        m_isMuteki = true;

        CancelInvoke(nameof(ReSetMutekiState));
        Invoke(nameof(ReSetMutekiState), _time);
    }

    private void ReSetMutekiState()
    {
        m_isMuteki = false;

        //これをしないなら移動中などにアニメ変わんない
        SetIdleOrRunAnim();
    }

    private DG.Tweening.Sequence m_jumpSeq { get; set; }

    public void SetTotalScoreText(int _var)
    {
        // Unity's overloaded bool check: nothing happens when no text object is assigned.
        if (m_totalScoreText) m_totalScoreText.text = _var.ToString();
    }

    public bool IsEquipWeapon()
    {
        // ReferenceEquals skips Unity's overloaded null, so a destroyed weapon still counts as
        // equipped until RemoveWeapon clears the field.
        return !object.ReferenceEquals(null, m_weapon);
    }

    public CharaStatus GetCharaStatus()
    {
        return this.status;
    }

    public Animator GetAnimator()
    {
        return m_animator;
    }

    public void SetAnimSpeed(CharaBase.STATE_PLAYER _anim, float _value)
    {
        // Values of 0 or less are stored, but PlayAnimForceCol then leaves the Animator's
        // attackSpeed as it was.
        ANIM_SPEED[(int)_anim] = _value;
    }

    public void ChangeAnimTime(CharaBase.STATE_PLAYER _anim, float _value)
    {
        // Changes how long PlayAnimForceCol waits in that state; for ROLLING and LONG_JUMP it also
        // sets the tween duration, and for ATTACK_SWORD it scales every weapon attack timeline.
        ANIM_TIME[(int)_anim] = _value;
    }

    public string GetAnimNameByEnum(CharaBase.STATE_PLAYER _animEnum)
    {

        // Returns the member's identifier, e.g. ATTACK_SWORD gives "ATTACK_SWORD".
        return _animEnum.ToString();
    }

    private void Awake()
    {
        // States given no entry, such as DIE_UP, keep 0, so PlayAnimForceCol waits no time before
        // returning to idle for them.
        ANIM_TIME = new float[(int)CharaBase.STATE_PLAYER.NONE];
        ANIM_TIME[(int)STATE_PLAYER.IDLE] = 0;
        ANIM_TIME[(int)STATE_PLAYER.RUN] = 0;
        ANIM_TIME[(int)STATE_PLAYER.ATTACK_SPEAR] = 1.8f;
        ANIM_TIME[(int)STATE_PLAYER.ROLLING] = 0.4f;

        ANIM_TIME[(int)STATE_PLAYER.ATTACK_SPEAR_SHORT] = 0.6f;

        // The two weapon attack times come from the first WEAPON_PARAM_MAP entry whose anim
        // matches.
        ANIM_TIME[(int)STATE_PLAYER.ATTACK_SPEAR_VERY_SHORT] = GameCommonManager.WEAPON_PARAM_MAP.Find(a => a.anim == STATE_PLAYER.ATTACK_SPEAR_VERY_SHORT).defaultAnimTimeAtk;
        ANIM_TIME[(int)STATE_PLAYER.PICK] = 0.4f;
        ANIM_TIME[(int)STATE_PLAYER.CRAFT_MOT] = 0.5f;

        ANIM_TIME[(int)STATE_PLAYER.LONG_JUMP] = 0.6f;
        ANIM_TIME[(int)STATE_PLAYER.CRAFT_SIT] = 1f;
        ANIM_TIME[(int)STATE_PLAYER.ATTACK_SWORD] = GameCommonManager.WEAPON_PARAM_MAP.Find(a => a.anim == STATE_PLAYER.ATTACK_SWORD).defaultAnimTimeAtk;
        ANIM_TIME[(int)STATE_PLAYER.ATTACK_SWORD_COMBO_1] = 1.5f;
        ANIM_TIME[(int)STATE_PLAYER.DAMAGED] = 0.2f;
        ANIM_TIME[(int)STATE_PLAYER.SUPER_DASH] = 2f;
        ANIM_TIME[(int)STATE_PLAYER.THROW] = 1f;
        ANIM_TIME[(int)STATE_PLAYER.DIE] = 5f;

        // Only attack states get a speed here and all are 0; Start then replaces them with each
        // WEAPON_PARAM_MAP entry's defaultAtkSpeed.
        ANIM_SPEED = new float[(int)CharaBase.STATE_PLAYER.NONE];
        ANIM_SPEED[(int)STATE_PLAYER.ATTACK_SPEAR] = 0f;
        ANIM_SPEED[(int)STATE_PLAYER.ATTACK_SPEAR_SHORT] = 0f;
        ANIM_SPEED[(int)STATE_PLAYER.ATTACK_SPEAR_VERY_SHORT] = 0f;
        ANIM_SPEED[(int)STATE_PLAYER.ATTACK_SWORD] = 0f;
        ANIM_SPEED[(int)STATE_PLAYER.ATTACK_SWORD_COMBO_1] = 0f;

        // SetStatus repeats this lookup for callers that need the CharaStatus re-read.
        this.status = this.GetComponent<CharaStatus>();
        m_animator = this.GetComponent<Animator>();
        m_rigidBody = this.GetComponent<Rigidbody>();
    }

    private void Start()
    {
        // Gives the weapon its owner, which Damaged later reads to find the attacker's status, and
        // starts with its hit collider off.
        if (m_weapon)
        {
            m_weapon.parent = gameObject;
            m_weapon.SetColliderDeactive();
        }

        //キャラタイプに応じてゲージを取得
        if (CharaBase.TYPE_CHARA.PLAYER == m_charaType)
        {
            m_staGageCtrlCpy = GameCommonManager.GetInstance().m_gageManager.GetSTAGage();
            m_tiredGageCtrlCpy = GameCommonManager.GetInstance().m_gageManager.GetTiredGage();
        }
        else if (CharaBase.TYPE_CHARA.ENEMY == m_charaType)
        {
            EnemyAI _enemyAi = this.GetComponent<EnemyAI>();
            if (_enemyAi)
            {
                m_hpGageCtrlCpy = _enemyAi.GetHpGageCtrl();
            }
        }

        // Applies each weapon entry's default speed; when two entries share an anim, the later one
        // wins.
        foreach (var map in GameCommonManager.WEAPON_PARAM_MAP)
        {
            SetAnimSpeed(map.anim, map.defaultAtkSpeed);
        }
    }

    private void Update()
    {
        // While paused nothing runs, not even the velocity reset.
        if (m_isPause) return;
        if (this.m_rigidBody)
        {
            // Zeroing velocity each frame keeps physics from moving the body; movement comes from
            // tweens and direct transform writes.
            this.m_rigidBody.velocity = Vector3.zero;
            this.m_rigidBody.angularVelocity = Vector3.zero;
        }

        // Game over and death stop all upkeep after the velocity reset, so the timer, sea damage
        // and Setti freeze.
        if (GameCommonManager.GetInstance().IsGameOver())
        {
            return;
        }

        if (m_isDeath)
        {
            return;
        }

        m_settiCnt += Time.deltaTime;

        //anim
        this.CheckAnim();

        if (this.m_charaType == TYPE_CHARA.PLAYER)
        {
            if (this.transform.position.y < this.POS_Y_SEA_DAMAGE)
            {
                // Checked before adding, so damage lands on the first frame the count is past 2
                // seconds, then the count restarts; a player who stays in the sea is hit roughly
                // every 2 seconds.
                if (2f < this.m_inSeaTime)
                {
                    this.DamagedFormSea(m_tiredGageCtrlCpy);
                    this.m_inSeaTime = 0f;
                }
                this.m_inSeaTime += Time.deltaTime;
            }
            else
            {
                this.m_inSeaTime = 0f;
            }
        }

        // The player runs Setti every frame, an enemy at most every 0.1 seconds; since each call
        // moves only that frame's deltaTime × 9, enemies close the gap more slowly.
        if (this.m_isSetti)
        {
            if (CharaBase.TYPE_CHARA.ENEMY == m_charaType)
            {
                if (0.1f < this.m_settiCnt)
                {
                    this.Setti();
                    this.m_settiCnt = 0f;
                }
            }
            else
            {
                this.Setti();
            }
        }
    }

    /// <summary>
    /// アニメの時間で状態管理
    /// </summary>
    private void CheckAnim()
    {
        // With m_isAnimTypeBool set the timer is never counted down and nowAnimState is left to
        // other code.
        if (m_isAnimTypeBool)
        {
            return;
        }

        // Counts down; once it dips below zero the state returns to NONE and the timer clamps to
        // 0. E.g. 0.6 left at 0.016 per frame reaches NONE after 38 frames.
        if (0f < m_animStateTime)
        {
            m_animStateTime -= Time.deltaTime;
        }
        if (m_animStateTime < 0f)
        {
            nowAnimState = CharaBase.STATE_PLAYER.NONE;
            m_animStateTime = 0f;
        }
    }

    /// <summary>
    /// 攻撃アニメ可能か
    /// </summary>
    /// <returns></returns>
    public bool CanAttackState()
    {
        // Only NONE, IDLE or RUN allow a new attack; any other current state, such as DAMAGED or
        // CRAFT_SIT, refuses.
        if (nowAnimState != STATE_PLAYER.IDLE && nowAnimState != STATE_PLAYER.RUN && nowAnimState != STATE_PLAYER.NONE)
        {
            return false;
        }
        return true;
    }
    //最後は待機モーションに戻す
    private void SetIdleOrRunAnim()
    {
        // Enemies never change animation here. A player without PlayerController is sent to IDLE;
        // otherwise CheckMove picks idle or run with notStateCheck set.
        if (this.m_charaType != TYPE_CHARA.PLAYER)
        {
            return;
        }
        //待機アニメに戻す
        var _controller = this.transform.GetComponent<PlayerController>();
        if (null == _controller)
        {
            PlayAnimForce(STATE_PLAYER.IDLE, false, false);
            return;
        }
        _controller.CheckMove(notStateCheck:true);
    }

    /// <summary>
    /// ノックバック
    /// </summary>
    public void NockBack(GameObject _fromObject, float _dir = 0f)
    {
        // A running knockback makes the whole call a no-op, flash included.
        if (m_isKnockBacking)
        {
            return;
        }

        //ノックバックの強さがあれば
        if (_dir > 0f)
        {
            // A positive _dir is the travel distance. Enemies are pushed directly away from the
            // player, the player along the attacker's forward vector; y is dropped before
            // normalizing so the landing point stays level. E.g. _dir 3 with the attacker facing
            // +z lands 3 units further along +z.
            this.m_isKnockBacking = true;
            Vector3 _knockBackDirection;
            if (m_charaType == TYPE_CHARA.ENEMY)
            {
                _knockBackDirection = this.transform.position - GameCommonManager.GetInstance().GetPlayer().transform.position;
            }
            else
            {
                _knockBackDirection = _fromObject.transform.forward;
            }
            _knockBackDirection = new Vector3(_knockBackDirection.x, 0f, _knockBackDirection.z);
            _knockBackDirection = _knockBackDirection.normalized;
            Vector3 _knockBackEndPos = this.transform.position + _knockBackDirection * _dir;

            // Jump arc of height 2 over 0.4 seconds, after which the callback clears
            // m_isKnockBacking.
            m_nockBackSequence = DOTween.Sequence();
            m_nockBackSequence.Append(this.gameObject.transform.DOJump(_knockBackEndPos, 2f, 1, 0.4f).SetEase(Ease.Linear));
            m_nockBackSequence.AppendCallback(() =>
            {
                m_isKnockBacking = false;
            });
        }

        // The flash runs whether or not a knockback jump started.
        EffectManager.flashObjct(this, this.gameObject, 3, 0.1f);
    }

    /// <summary>
    /// ダメージを受ける
    /// </summary>
    public void Damaged(GameObject _fromObject, int _damage = 0, GageCtrl _gageCtrl = null, bool _isFlash = false,
        System.Nullable<Vector3> _hitPos = null, bool _showDamaeNumPop = true, bool _noneNockBack = false)
    {
        //無敵中は消す
        if (m_isMuteki || m_isDeath) return;

        //アタック系キャンセル--
        if(CharaBase.TYPE_CHARA.PLAYER == m_charaType)
        {
            // Damaged returns at once while the muteki flag or m_isDeath is set. For the player,
            // every running action is torn down first: tweens on the transform, the attack
            // sequence, action flags, the weapon collider and the weapon's own sequence; the death
            // reason becomes DAMAGED.
            GameCommonManager.GetInstance().m_deathReason = GameCommonManager.DEATH_REASON.DAMAGED;
            transform.DOKill();
            m_attackSequence.Kill();
            m_attackSequence = null;
            ResetActionFlg();
            WepColliderDeactive();
            if (m_weapon)
            {
                m_weapon.m_weaponSequence.Kill();
                m_weapon.m_weaponSequence = null;
            }
            Debug.Log("ダメージ食らったので色々キャンセル");
        }
        //hypearmorは攻撃キャンセルしない
        else if (CharaBase.TYPE_CHARA.ENEMY == m_charaType)
        {
            // An enemy stops its attack action unless its hyper armor flag is set.
            EnemyAI _enemy = this.GetComponent<EnemyAI>();
            if (!_enemy.m_isHiperArmor) _enemy.StopAtcAction();
        }



        //無敵ON
        SetMutekiState(TIME_MUTEKI);
        // Damage comes from the first source giving a value: an explicit positive _damage, a
        // Missile on a parentless object, or, for a hit from a player-owned weapon, the equipped
        // item; otherwise the fallback below.
        float _damageValue = 0f;
        if (0 < _damage)
        {
            _damageValue = _damage;
        }
        else
        {

            if (null == _fromObject.transform.parent)
            {
                _damageValue = _fromObject.GetComponent<Missile>().m_damage;
            }
            else if (_fromObject.transform.parent.parent)
            {
                Weapon _weapon = _fromObject.transform.parent.parent.GetComponent<Weapon>();
                if (_weapon)
                {
                    CharaBase _owner = _weapon.parent.GetComponent<CharaBase>();
                    if ((null != _owner) && (CharaBase.TYPE_CHARA.PLAYER == _owner.m_charaType))
                    {
                        //プレイヤーからの攻撃は何故か　０　しか入って来ないので取得しなおし よって武器オブジェクトを参照することでダメージを取得
                        Item _eqItem = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
                        if (!object.ReferenceEquals(null, _eqItem))
                        {
                            // Player weapon damage is pote_power plus half the item's total score,
                            // floored at 5. E.g. power 2 and score 4 give 4, raised to 5; power 10
                            // and score 20 give 20.
                            _damageValue = _eqItem.pote_power + (_eqItem.GetTotalScore() / 2f);
                            _damageValue = (5f < _damageValue) ? _damageValue : 5f;

                            EnemyAI _enemyAI = this.GetComponent<EnemyAI>();
                            // Shows popup text 71 when the enemy's total score is at least twice
                            // the item's, otherwise text 72 with the tutorial key.
                            if (_eqItem.GetTotalScore() * 2 <= _enemyAI.m_totalScore)
                            {
                                GameUtility.ShowPopupNoneBtnAtConstPos(3, GameUtility.SearchNormalText(71),
                                    3f);
                            }
                            else
                            {
                                GameUtility.ShowPopupNoneBtnAtConstPos(3, GameUtility.SearchNormalText(72),
                                    5f, 0f, 0, "turtorial_attack");
                            }

                        }
                    }
                }
            }
        }

        // Fallback: the attacker's own CharaStatus Power, or the Power of the character owning a
        // Weapon found on the object or on its grandparent.
        if (_damageValue <= 0f)
        {
            CharaStatus _atkStatus = _fromObject.GetComponent<CharaStatus>();
            if (_atkStatus)
            {
                _damageValue = _atkStatus.Power;
            }
            else
            {
                var _weapon = _fromObject.gameObject.GetComponent<Weapon>();
                if(!_weapon) _weapon = _fromObject.transform.parent.parent.GetComponent<Weapon>();

                if (_weapon && _weapon.parent)
                {
                    _atkStatus = _weapon.parent.GetComponent<CharaStatus>();
                    if (_atkStatus)
                    {
                        _damageValue = _atkStatus.Power;
                    }
                }
            }
        }
        // No source gave a positive value; the message is logged and Debug.Break pauses play in
        // the editor.
        if (_damageValue <= 0f)
        {
            Debug.Log("ダメージ値の取りようが無い");
            Debug.Break();
        }
        if (_isFlash)
        {
            GameUtility.ShowRedFlash(GameCommonManager.GetInstance().m_AlertRedImage, 0.03f, 2);
        }


        //ノックバック発生--
        float _nockBackRate = 0f;
        // Enemy knockback: the target's m_nockBackDir scaled by the equipped item's pote_nockBack
        // and the global s_knockBack; with no item equipped the item factor is 1.
        if (CharaBase.TYPE_CHARA.ENEMY == this.m_charaType)
        {
            Item _item = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
            float _nockBack = 0f;
            if (!object.ReferenceEquals(null, _item))
            {
                _nockBack = _item.pote_nockBack;
            }
            if (!_noneNockBack)
            {
                //ノックバック強さは重さパラメータ依存
                _nockBackRate = this.status.m_nockBackDir * (1f + _nockBack * 0.012f);
                // E.g. m_nockBackDir 2 and pote_nockBack 50 give 2 × 1.6 = 3.2, then times
                // s_knockBack. With _noneNockBack the rate stays 0 and NockBack only flashes.
                _nockBackRate *= GameCommonManager.s_knockBack;
            }

            //エフェクト
            if (_hitPos.HasValue)
            {
                // The hit effect is placed relative to the attacker; a hit point at or below y 0
                // is moved to y 0 first.
                Vector3 _offset;
                if (0 < _hitPos.Value.y)
                {
                    _offset = _hitPos.Value - _fromObject.transform.position;
                }
                else
                {
                    Vector3 _groundHitPos = new Vector3(_hitPos.Value.x, 0f, _hitPos.Value.z);
                    _offset = _groundHitPos - _fromObject.transform.position;
                }
                EffectManager.PlayEffectNew(_fromObject, EffectManager.PARTICLE.ORANGE_HIT, _offset, null, false,
                    new Vector3(3f, 3f, 3f), 0.2f);
            }


            // The slash sound plays only when the equipped item is SWORD_HOLY_001; any other item,
            // or none, plays ATK_SHORT.
            if (!object.ReferenceEquals(null, GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem()) &&
                GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem().m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001)
            {
                //SE
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position,
                    AudioManager.ID_SE.SLASH);
            }
            else
            {
                //SE
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position,
                    AudioManager.ID_SE.ATK_SHORT);
            }

        }
        else if (CharaBase.TYPE_CHARA.PLAYER == this.m_charaType)
        {
            if (!_noneNockBack)
            {
                // Player knockback scales with damage, e.g. 20 damage pushes 3 units.
                _nockBackRate = _damageValue * 0.15f;
            }
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position,
                AudioManager.ID_SE.PLAYER_DAMAGE1);

            GameUtility.ShowPopupNoneBtnAtConstPos(3, GameUtility.SearchNormalText(73),
                3f, 0f, 0, "");
        }


        //ノックバックさせる
        NockBack(_fromObject, _nockBackRate);
        //カメラぶれ
        GameUtility.ShakeCamera(0.15f, 0.1f);

        //ダメージ処理
        if (CharaBase.TYPE_CHARA.ENEMY == m_charaType)
        {
            // Enemies lose HP and the gauge drops by the rate GetHpHealRate returns for this
            // damage.
            status.Damage(_damageValue);
            var _hpRate = status.GetHpHealRate(_damageValue);
            if (_gageCtrl)
            {
                _gageCtrl.AddGageRate(-_hpRate);
            }
        }
        else if (CharaBase.TYPE_CHARA.PLAYER == m_charaType)
        {
            // The player gains tiredness instead, and the gauge is set to the new tired rate
            // rather than shifted.
            float _tiredRate = status.AddTired(_damageValue);
            if (_gageCtrl)
            {
                _gageCtrl.SetGageRate(_tiredRate);
            }
        }

        //ダメージ表示
        if (_showDamaeNumPop)
        {
            // Font size starts at 60. For enemies it becomes √(500 × damage) above 7.2 damage (10
            // gives 70); for the player √(1000 × damage) once that exceeds 60 (10 gives 100). Both
            // cap at 300, reached at 180 enemy or 90 player damage.
            int _fontsize = 60;
            if (CharaBase.TYPE_CHARA.ENEMY == m_charaType)
            {
                if(7.2f < _damageValue)
                {
                    _fontsize = (int)Mathf.Sqrt(500f * _damageValue);
                }
            }
            else
            {
                _fontsize = Mathf.Max(_fontsize, (int)Mathf.Sqrt(500f * _damageValue * 2f));
            }
            _fontsize = Mathf.Min(300, _fontsize);

            GameUtility.Show3DText(((int)_damageValue).ToString(),
                this.transform.position + new Vector3(0f, 3f, 0f), 0.4f, PopText.POPTEXT_TYPE.UP,
                (CharaBase.TYPE_CHARA.PLAYER == m_charaType) ? Color.red : Color.blue, 0.5f, true, _fontsize);
        }

        //死亡--
        if (this.DieCheck())
        {
            // Death is judged after the gauges update; the DAMAGED motion and low-HP text are
            // reached only when still alive.
            this.Die();
        }
        else
        {
            //ひるみモーション　死んでたらモーションパラメータ残ったままにして欲しくない
            if (CharaBase.TYPE_CHARA.PLAYER == m_charaType)
            {
                // Forced and started from ANIM_STATE 0, so the hit motion replaces whatever state
                // was running; below 20 HP a flavor text also appears.
                PlayAnimForce(STATE_PLAYER.DAMAGED, true, true);
                if (status.HP < 20f)
                {
                    GameUtility.ShowFlavorText("ダメージがひどい。島に聖剣をささげて回復しよう", 2f);
                }
            }
        }

        //サブ武器耐久
        if (CharaBase.TYPE_CHARA.ENEMY == this.m_charaType)
        {
            // Each accepted hit on an enemy takes 1 durability from the equipped item, whether or
            // not the enemy died.
            Item _item = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
            if (!object.ReferenceEquals(null, _item))
            {
                _item.SubWeaponDurability(1);
            }
        }
    }

    /// <summary>
    /// 死亡判定
    /// </summary>
    /// <returns></returns>
    private bool DieCheck()
    {
        // The player dies when STA reaches 0, enemies when HP does.
        if (CharaBase.TYPE_CHARA.PLAYER == this.m_charaType)
        {
            return (this.status.STA <= 0f);
        }
        return (this.status.HP <= 0f);
    }

    public void Die()
    {
        if (CharaBase.TYPE_CHARA.ENEMY == this.m_charaType)
        {
            // Stops the enemy's attack action; defeating the TREX in the BOSS scene also sets
            // s_cannotEnterHouse and starts the TRUE_AFTER ending.
            EnemyAI _enemyAI = this.GetComponent<EnemyAI>();
            _enemyAI.StopAtcAction();

            //ドラゴン倒したら
            if (GameCommonManager.GetInstance().m_nowScene == GameCommonManager.NOW_SCENE.BOSS && _enemyAI.m_enemyType == EnemyAI.TYPE_ENEMY.TREX) 
            {
                //島移動不可に
                GameCommonManager.s_cannotEnterHouse = true;

                //ここでエンディング分岐
                GameCommonManager.GetInstance().m_endingManager.StartEnding(EndingFlgManager.ENDING_PATTERN.TRUE_AFTER);
            }
        }

        // For an enemy the DIE request returns inside PlayAnimForce, so only the flag takes
        // effect; m_isDeath then stops Update and Damaged.
        this.PlayAnimForce(STATE_PLAYER.DIE, true, true);
        m_isDeath = true;

        if (CharaBase.TYPE_CHARA.ENEMY == this.m_charaType)
        {
            EnemyAI _enemyAI = this.GetComponent<EnemyAI>();
            Item _eqitem = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
            int _enableWeaponId = -1;

            // With SWORD_HOLY_001 equipped the weapon is saved and its returned id recorded
            // against this enemy type, replacing any earlier entry.
            if (!object.ReferenceEquals(null, _eqitem) && _eqitem.m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001)
            {
                _enableWeaponId = SaveLoad.SaveWeaponInfo(_eqitem, SaveLoad.SAVE_MODE_RECORD, "");

                int _killIndex = (int)_enemyAI.m_enemyType;
                if (SaveLoad.m_saveInfo_killEnemyList.ContainsKey(_killIndex))
                {
                    SaveLoad.m_saveInfo_killEnemyList[_killIndex] = _enableWeaponId;
                }
                else
                {
                    SaveLoad.m_saveInfo_killEnemyList.Add(_killIndex, _enableWeaponId);
                }
            }

            //獲得スコア
            Island _island = GameCommonManager.GetInstance().m_islandManager.GetIsland(this.status.IslandID);
            // Score is island level × BASE_LEVEL × 10, e.g. level 3 and base 2 give 60.
            int _getScore = _island.m_islandInfo.m_level * _enemyAI.BASE_LEVEL * 10;
            GameCommonManager.GetInstance().AddScore(_getScore);
            StartCoroutine(DieCol());
        }
    }

    IEnumerator DieCol()
    {
        // Drop point is 1 unit from the body, directly away from the player, taken before the wait
        // so later player movement doesn't shift it.
        var _dropPos = transform.position + (transform.position - GameCommonManager.GetInstance().GetPlayer().transform.position).normalized * 1f;

        //死亡演出
        yield return new WaitForSeconds(0.4f);

        //フっと消える
        EffectManager.PlayEffectNew(this.gameObject, EffectManager.PARTICLE.ENEMY_DEATH, new Vector3(0f,3f,0f)  + _dropPos - transform.position, _scaleVec : new Vector3(0.8f, 0.8f, 0.8f));

        //死亡時ドロップ
        this.gameObject.transform.DOScale(0f, 0.2f);
        //死体にはデータを持たさない
        yield return StartCoroutine(this.ShowMeats(0, _pos: _dropPos));

        // The enemy is removed from the enemy manager only after every drop has popped.
        EnemyAI _enemyAI = this.GetComponent<EnemyAI>();
        GameCommonManager.GetInstance().m_enemyManager.DelEnemy(_enemyAI);
    }

    public bool IsGirlAnimState(STATE_PLAYER _state)
    {
        return _state == nowAnimState;
    }

    public void AttackAnim(STATE_PLAYER _animState)
    {
        // Needs no blocking action flag, a different current state and a free state; the request
        // is non-forced, so a running animation coroutine also rejects it.
        if (this.IsCannotFlg())
        {
            return;
        }

        if (IsAnim(_animState))
        {
            return;
        }

        if (!this.CanAttackState())
        {
            return;
        }

        this.PlayAnimForce(_animState, _isThrowIdle: false, _isForce: false);
    }

    public bool IsAttacking()
    {
        return this.m_isAttacking;
    }

    public bool IsAttackingMargin()
    {
        return this.m_isAttackingMargin;
    }

    public bool IsRollingWithMargin()
    {
        return (this.m_isRollingMargin);
    }

    public void Anim_pickUp()
    {
        // These motions are forced and start from ANIM_STATE 0, so they replace any timed state;
        // only repeating the current state is ignored.
        if (IsAnim(STATE_PLAYER.PICK))
        {
            return;
        }

        this.PlayAnimForce(STATE_PLAYER.PICK, _isThrowIdle: true, _isForce: true);
    }

    public void Anim_craft()
    {
        if (IsAnim(STATE_PLAYER.CRAFT_MOT))
        {
            return;
        }

        this.PlayAnimForce(STATE_PLAYER.CRAFT_MOT, _isThrowIdle: true, _isForce: true);
    }

    public void Anim_craft_sitting()
    {
        // Unlike the other motions, sitting also requires a free state first.
        if (!this.CanAttackState())
        {
            return;
        }

        if (IsAnim(STATE_PLAYER.CRAFT_SIT))
        {
            return;
        }

        this.PlayAnimForce(STATE_PLAYER.CRAFT_SIT, _isThrowIdle: true, _isForce: true);
    }

    public void Anim_throw()
    {
        if (IsAnim(STATE_PLAYER.THROW))
        {
            return;
        }

        this.PlayAnimForce(STATE_PLAYER.THROW, _isThrowIdle: true, _isForce: true);
    }

    public void Anim_motion(STATE_PLAYER _anim)
    {
        if (IsAnim(_anim))
        {
            return;
        }

        this.PlayAnimForce(_anim, _isThrowIdle: true, _isForce: true);
    }

    public void Rolling()
    {
        // A roll can't start during knockback, a jump or another roll, but can cut into an attack,
        // since Act_Rolling cancels the attack sequence.
        if (m_isKnockBacking || m_isJumping || m_isRolling)
        {
            return;
        }

        if (IsAnim(STATE_PLAYER.ROLLING))
        {
            return;
        }
        this.PlayAnimForce(STATE_PLAYER.ROLLING, _isThrowIdle: false, _isForce: true);
    }

    /// <summary>
    /// Amount handed to SubSTA, passed negated, for each long jump.
    /// </summary>
    private readonly float RATE_STA_JUMP = 0.01f;
    public void LongJump()
    {
        //ジャンプのアニメ中なら返してOK
        if (IsAnim(STATE_PLAYER.LONG_JUMP))
        {
            return;
        }


        //ジャンプ中などなら不可
        if (!IsRunOrIdle())
        {
            return;
        }


        //アニメーションstart
        this.PlayAnimForce(STATE_PLAYER.LONG_JUMP, false, true);
        // By this point PlayAnimForce has already run Action synchronously up to the coroutine's
        // first yield.
        this.transform.GetComponent<PlayerController>().SubSTA(-RATE_STA_JUMP);

    }

    public bool Run()
    {
        // Run and Idle are non-forced and refused during knockback, attack or roll; Run reports
        // only this refusal, returning true even if the coroutine later drops the request.
        if (m_isKnockBacking || m_isAttacking || m_isRolling)
        {
            return false;
        }
        this.PlayAnimForce(STATE_PLAYER.RUN, false, false);
        return true;
    }

    public void Idle()
    {
        if (m_isKnockBacking || m_isAttacking || m_isRolling)
        {
            return;
        }
        this.PlayAnimForce(STATE_PLAYER.IDLE, false, false);
    }

    public bool IsRunOrIdle()
    {
        if (nowAnimState == STATE_PLAYER.NONE
            || nowAnimState == STATE_PLAYER.IDLE
            || nowAnimState == STATE_PLAYER.RUN)
            return true;

        return false;
    }

    private bool IsAnim(STATE_PLAYER _anim)
    {
        if (_anim == nowAnimState)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts the tween behind a state; states without a case, such as IDLE, RUN and PICK, succeed
    /// with no action. A false result makes PlayAnimForceCol drop the state change.
    /// </summary>
    private bool Action(STATE_PLAYER _actIdx)
    {
        bool _isSucceed = true;
        switch (_actIdx)
        {
            case STATE_PLAYER.ROLLING:
                _isSucceed = this.Act_Rolling();
                break;
            case STATE_PLAYER.ATTACK_SPEAR:
                // All rates are fractions of ANIM_TIME[ATTACK_SWORD], whichever attack state is
                // requested.
                _isSucceed = this.Act_AttackWeapon(0.8f, 0.6f);
                break;
            case STATE_PLAYER.ATTACK_SWORD:
            case STATE_PLAYER.ATTACK_SWORD_COMBO_1:
                _isSucceed = this.Act_AttackWeapon(this.m_attackStartRate, this.m_attackEndRate);
                break;
            case STATE_PLAYER.ATTACK_SPEAR_VERY_SHORT:
                _isSucceed = this.Act_AttackWeapon(0.5f, 0.4f);
                break;
            case STATE_PLAYER.LONG_JUMP:
                _isSucceed = this.Act_LongJump();
                break;
        }
        return _isSucceed;
    }

    private bool Act_Rolling()
    {
        // Cancels any attack in progress (collider off, attack sequence killed) before moving 3.2
        // units forward over ANIM_TIME[ROLLING].
        if (m_isRolling || m_isKnockBacking || m_isRollingMargin)
        {
            return false;
        }

        WepColliderDeactive();
        m_attackSequence.Kill();
        m_attackSequence = null;
        m_isAttacking = false;
        m_isRolling = true;

        m_isRollingMargin = true;
        Debug.Log("ローリング実行");

        var _destPos = this.transform.position + this.transform.forward * 3.2f;

        DG.Tweening.Sequence _seq = DOTween.Sequence();
        _seq.Append(transform.DOMove(_destPos, this.ANIM_TIME[(int)STATE_PLAYER.ROLLING]).SetEase(Ease.Linear));
        // Flags reset when the move ends, then m_isRollingMargin holds one more second; with the
        // default 0.4 s roll a new roll is possible 1.4 s after the start.
        _seq.AppendCallback(() =>
        {
            //時間ギミックでもない限り時間途中では戻さないほうがよい
            ResetActionFlg();
        });
        _seq.AppendInterval(1f);
        _seq.AppendCallback(() =>
        {
            m_isRollingMargin = false;
        });

        return true;
    }

    private bool Act_LongJump()
    {
        if (this.IsCannotFlg())
        {
            return false;
        }
        m_isJumping = true;
        Debug.Log("ロングジャンプ実行");

        //SE
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position,
            AudioManager.ID_SE.JUMP);

        // Target is 5 units ahead, moved to the ground height GetUptoDownPos reports there.
        var _destPos = this.transform.position + this.transform.forward * 5f;
        float _groundY = GameUtility.GetUptoDownPos(_destPos, this.gameObject, -10f);
        _destPos = new Vector3(_destPos.x, _groundY, _destPos.z);


        // Any earlier jump sequence is killed before the new one replaces it.
        m_jumpSeq.Kill();
        m_jumpSeq = DOTween.Sequence();

        // Arc height 2.5 over ANIM_TIME[LONG_JUMP]; 0.1 s after landing CheckMove picks the next
        // motion and 0.2 s later m_isJumping clears, 0.9 s after take-off with the default 0.6 s.
        m_jumpSeq.Append(transform.DOJump(_destPos, 2.5f, 1, this.ANIM_TIME[(int)STATE_PLAYER.LONG_JUMP]).SetEase(Ease.Linear));
        m_jumpSeq.AppendInterval(0.1f);
        m_jumpSeq.AppendCallback(() =>
        {
            this.transform.GetComponent<PlayerController>().CheckMove(true);
        });
        m_jumpSeq.AppendInterval(0.2f);
        m_jumpSeq.AppendCallback(() =>
        {
            m_isJumping = false;
        });
        return true;
    }

    //スティック大幅移動時などに
    public void ResetJump()
    {
        // Clears the flag and stops the jump tween where it is, leaving the character at its
        // current position.
        m_isJumping = false;
        m_jumpSeq.Kill();
        m_jumpSeq = null;
    }

    /// <summary>
    /// atkCol解除
    /// </summary>
    public void WepColliderDeactive()
    {
        // Unity's overloaded != also skips a destroyed weapon.
        if (null != m_weapon)
        {
            m_weapon.SetColliderDeactive();
        }
    }

    private float TurnForNearEnemy(float _time = 0.1f)
    {
        // Finds the nearest enemy; none, or one farther than 6 units (compared as squared length
        // 36), leaves the facing unchanged and returns 0.
        float _dist = float.MaxValue;
        var _nearEnemy = GameCommonManager.GetInstance().m_enemyManager.GetMostNearEnemy(this.transform.position, ref _dist);
        if (null == _nearEnemy)
        {
            return 0f;
        }

        //プレイヤーから見たベクトル
        var _targetVec = _nearEnemy.transform.position - this.transform.position;

        if (6f*6f < _targetVec.sqrMagnitude)
        {
            return 0f;
        }

        //playerの位置ベクトルとx軸方向で使われるベクトルの角度
        float _targetVecAngle = Vector3.Angle(Vector3.left, (_targetVec));
        // Angle from world -x to the target, negated when the target lies at negative z, gives a
        // signed angle in -180..180; the current forward is measured the same way.
        _targetVecAngle = (_targetVec.z < 0) ? -_targetVecAngle : _targetVecAngle;

        //今攻撃する方向と縦方向でながされているベクトルの角度
        float _nowFowardAngle = Vector3.Angle(Vector3.left, this.transform.forward);
        _nowFowardAngle = (this.transform.forward.z < 0) ? -_nowFowardAngle : _nowFowardAngle;

        //回転する角度　絶対値としたいためdifferenceは使わない(現在の前方向を0として差を求めたいから)
        float _abstAngle = Mathf.Abs(_targetVecAngle - _nowFowardAngle); //0～360

        //0.5秒で回転-180～-210とかになると-360回転して逆に不自然になるので　なおかつ一定に鋭くなるので　速度をゆっくりに
        float _timebySpeed = _time * ((_abstAngle / 180f));

        // Turn time scales with the angle gap: with _time 0.1 a 90° gap takes 0.05 s and a 180°
        // gap 0.1 s. The target yaw is the signed angle minus 90.
        this.transform.DORotate(new Vector3(0f, _targetVecAngle - 90, 0f), _timebySpeed);
        return _targetVecAngle;
    }

    private bool Act_AttackWeapon(float _startRate,float _endRate)
    {
        if (this.IsCannotFlg())
        {
            return false;
        }

        // Set synchronously so IsCannotFlg blocks other actions at once.
        m_isAttacking = true;

        TurnForNearEnemy(0.1f);
            
        // E.g. with 1.0 s and rates 0.2/0.6 the collider is on from 0.2 s to 0.8 s and flags reset
        // at 1.0 s; the spear rates 0.8/0.6 give 0.8 s, 1.4 s and 1.6 s.
        var _animTime = this.ANIM_TIME[(int)STATE_PLAYER.ATTACK_SWORD];
        m_attackSequence = DOTween.Sequence();

        m_attackSequence.AppendInterval(_animTime * _startRate);
        m_attackSequence.AppendCallback(() =>
        {
            m_isAttackingMargin = true;
            // Int Random.Range excludes the upper bound, so each of the three words can be picked.
            string _word = WORD_ATTACK[UnityEngine.Random.Range(0, WORD_ATTACK.Length)];
            GameUtility.Show3DText(_word,
                GameCommonManager.GetInstance().GetPlayer().transform.position + new Vector3(0f, 3f, 0f), 0.4f, PopText.POPTEXT_TYPE.NORMAL,
                null, 1f, true, 50);
            m_weapon.SetColliderActive();
            //AttackSE
            if (!object.ReferenceEquals(null, GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem().m_weaponType) && GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem().m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001)
            {
                // Swing sound is SWING2 for SWORD_HOLY_001 and SUBURI for any other item type.
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position,
                AudioManager.ID_SE.SWING2);
            }
            else
            {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position,
                AudioManager.ID_SE.SUBURI);
            }
        });

        m_attackSequence.AppendInterval(_animTime * _endRate);
        m_attackSequence.AppendCallback(() =>
        {
            WepColliderDeactive();
        });

        //0.2f == attack終了から操作できるようになるまでの時間
        m_attackSequence.AppendInterval(0.2f);
        // The extra 0.2 s after the collider turns off keeps m_isAttacking set before control
        // returns.
        m_attackSequence.AppendCallback(() =>
        {
            ResetActionFlg();
        });

        return true;


    }

    public void OnTriggerEnter(Collider other)
    {
        //敵がplayerにダメージ食らわせてる
        if (("WEAPON" == other.tag) && (CharaBase.TYPE_CHARA.ENEMY == this.m_charaType) ||
            ("ENEMY_WEAPON" == other.tag) && (CharaBase.TYPE_CHARA.PLAYER == this.m_charaType))
        {

            // Only hits on the player flash the red alert. The hit point is the attacker
            // collider's closest bounds point to this character, used to place the hit effect.
            bool _isFlashBackGround = (CharaBase.TYPE_CHARA.PLAYER == m_charaType);

            //解決策として攻撃が来た場所へ弾く
            //現在地ではなく
            Vector3 _hitPos = other.ClosestPointOnBounds(this.transform.position);

            // _damage 0 makes Damaged derive the value from the colliding object.
            this.Damaged(_damage: 0, _gageCtrl: (m_hpGageCtrlCpy == null) ? m_tiredGageCtrlCpy : m_hpGageCtrlCpy, _isFlash: _isFlashBackGround,
                _fromObject:other.gameObject, _hitPos: _hitPos, _showDamaeNumPop: true);
        }
    }

    public void OnTriggerStay(Collider other)
    {
        // && binds tighter than ||, so overlap with another ENEMY applies only to enemies, while
        // FIXED_OBJ overlap applies to any character. When the other rigidbody is lighter this
        // character stays put; with equal or greater mass, or a missing rigidbody, it pushes
        // itself out.
        if ((this.gameObject != other.gameObject) && (CharaBase.TYPE_CHARA.ENEMY == m_charaType) && ("ENEMY" == other.tag) || 
            ("FIXED_OBJ" == other.tag)) //相手が固定オブジェクトか
        {
            Rigidbody _otherRb = other.GetComponent<Rigidbody>();
            if (this.m_rigidBody && _otherRb && (_otherRb.mass < m_rigidBody.mass))
            {
                return;
            }

            this.OverlapControll(other);

        }
    }

    public void OverlapControll(Collider _other)
    {
        Vector3 _direction;
        float _distance;

        // ComputePenetration gives the direction and distance that separate this collider from the
        // other; moving by their product clears the overlap.
        bool _isOverlapped = Physics.ComputePenetration(
            gameObject.GetComponent<Collider>(),
            gameObject.transform.position,
            gameObject.transform.rotation,
            _other,
            _other.gameObject.transform.position,
            _other.gameObject.transform.rotation,
            out _direction,
            out _distance
            );

        if (_isOverlapped)
        {
            this.transform.position = this.transform.position + (_direction * _distance);
        }
    }

    public void Setti()
    {
        // Target height is the ground height below plus status.settiPosY; within 0.2 of it nothing
        // moves.
        float _groundPosY = GameUtility.GetUptoDownPos(this.transform.position, this.gameObject, -10f);
        float _settiPos = this.status.settiPosY + _groundPosY;

        //目標に着いていたら何もしない
        if ((_settiPos - 0.2f) < this.transform.position.y && this.transform.position.y < (_settiPos + 0.2f))
        {
            return;
        }

        // Moves 9 units per second toward the target; at 60 fps a step is 0.15, smaller than the
        // 0.4-wide band, so it settles instead of overshooting.
        float _delta = Time.deltaTime * 9f; //上がる量

        //下向きに力働かせる
        _delta = (_settiPos < this.transform.position.y) ? -_delta : _delta;

        //入れ替え
        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + _delta, this.transform.position.z);
    }

    public void HealAll(bool _playEffect = true)
    {
        // Heal(9999) fills health; the HP and stamina gauges are topped up and the tired gauge and
        // TRD emptied.
        this.status.Heal(9999f);
        //hp
        if (m_hpGageCtrlCpy)
        {
            m_hpGageCtrlCpy.AddGageRate(1f);
        }

        //sta
        if (m_staGageCtrlCpy)
        {
            m_staGageCtrlCpy.AddGageRate(1f);
        }

        //tired
        if (m_tiredGageCtrlCpy)
        {
            m_tiredGageCtrlCpy.SetGageRate(0f);
            status.TRD = 0f;
        }

        //無敵リセット
        this.ReSetMutekiState();

        //idleアニメリセット
        nowAnimState = STATE_PLAYER.NONE;
        // Animation state, timer and m_isDeath are reset so Update and Damaged run again.
        m_animStateTime = 0f;

        m_isDeath = false;

        GameCommonManager.GetInstance().m_gageManager.GetTiredGage().StopRedImageFlash();

        GageManager _gageManager = GameCommonManager.GetInstance().m_gageManager;
        var _player = GameCommonManager.GetInstance().GetPlayer();
        var _sta = _gageManager.GetSTAGage();
        // If the stamina gauge is below STA_START_RATE, STA is zeroed and healed to STA_START_RATE
        // × MaxSTA, e.g. 0.3 of 100 gives 30.
        if (_sta.GetGageRate() < GameCommonManager.STA_START_RATE)
        {
            _player.status.STA = 0;
            _gageManager.STAHeal(GameCommonManager.STA_START_RATE * _player.status.MaxSTA, _playEffect);

        }
    }

    public IEnumerator ShowMeats(int _modelID = 0, int _popNum = 0, System.Nullable<Vector3> _pos = null)
    {
        Island _island = GameCommonManager.GetInstance().m_islandManager.GetIsland(this.status.IslandID);
        int _num = 0;
        // _popNum 0 means use the status's MeatsNum; _modelID 1 pops HOME_MEATS, any other id
        // MEAT.
        if (0 == _popNum)
        {
            _num = this.status.MeatsNum;
        }
        else
        {
            _num = _popNum;
        }

        Vector3 _nowPos = (_pos.HasValue) ? _pos.Value : this.transform.position;

        for (int i = 0; i < _num; i++)
        {
            // Each drop starts 5 units above the spot with up to 1.5 units of random x and z, one
            // every 0.07 s, so 5 drops take 0.35 s.
            Vector3 _offset = new Vector3(UnityEngine.Random.Range(-1.5f, 1.5f),
                 5f,
                UnityEngine.Random.Range(-1.5f, 1.5f));

            Item.TYPE_ITEM _type;
            if(_modelID == 1)
            {
                _type = Item.TYPE_ITEM.HOME_MEATS;
            }
            else
            {
                _type = Item.TYPE_ITEM.MEAT;
            }
            GameCommonManager.GetInstance().m_ItemPopManager.
                    PopObj(_island, _type, Item.TYPE_WEAPON.NONE, true, false,
                    _pos : _nowPos + _offset);


            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position,
                    AudioManager.ID_SE.PON);

            yield return (new WaitForSeconds(0.07f));
        }
    }

    public void RemoveWeapon()
    {
        // The field is cleared and every child under m_weaponPos destroyed, then the score text
        // shows 0 and the item manager unequips.
        m_weapon = null;
        foreach (Transform children in m_weaponPos.transform)
        {
            Destroy(children.gameObject);
        }
        SetTotalScoreText(0);

        // アイテム欄の要素削除
        GameCommonManager.GetInstance().m_itemManager.UnEquipPlayerItem();
    }

    public void EquipWeapon(GameObject _weaponObj)
    {
        // Parents the object under m_weaponPos keeping its local transform; any weapon object
        // already there is left in place.
        m_weapon = _weaponObj.GetComponent<Weapon>();
        _weaponObj.transform.SetParent(m_weaponPos.transform, false);
    }

    private void DamagedFormSea(GageCtrl _gageCtrl)
    {
        //無敵中は消す
        if (m_isMuteki)
        {
            // Same teardown as a player hit in Damaged, but with a fixed 15 tiredness, no
            // knockback and death reason WATER.
            return;
        }

        GameCommonManager.GetInstance().m_deathReason = GameCommonManager.DEATH_REASON.WATER;

        #region 溺れるメッセージ
        GameUtility.ShowPopupNoneBtnAtConstPos(1, 
                GameUtility.SearchNormalText(74)
                );
        #endregion

        //アタック系キャンセル--
        transform.DOKill();
        m_attackSequence.Kill();
        m_attackSequence = null;
        ResetActionFlg();
        WepColliderDeactive();
        if (m_weapon)
        {
            m_weapon.m_weaponSequence.Kill();
            m_weapon.m_weaponSequence = null;
        }

        //無敵ON
        SetMutekiState(TIME_MUTEKI);

        float _damageValue = 15f;

        GameUtility.ShowRedFlash(GameCommonManager.GetInstance().m_AlertRedImage, 0.03f, 2);

        float _tiredRate = status.AddTired(_damageValue);
        if (_gageCtrl)
        {
            _gageCtrl.SetGageRate(_tiredRate);
        }

        //SE
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position,
                    AudioManager.ID_SE.PLAYER_DAMAGE1);

        //ダメージ表示
        GameUtility.Show3DText(_damageValue.ToString(),
                this.transform.position + new Vector3(0f, 3f, 0f), 0.2f, PopText.POPTEXT_TYPE.UP,
                (CharaBase.TYPE_CHARA.PLAYER == m_charaType) ? Color.red : Color.blue, 0.5f, true, 100);

        //死亡
        if (this.DieCheck())
        {
            this.Die();
        }
    }

    //アニメーションが切り替わるタイミングを合わせる.
    public void PlayAnimForce(STATE_PLAYER _anim, bool _isThrowIdle = false, bool _isForce = true)
    {
        // Only the player animates; the change runs as a coroutine so it can wait frames between
        // Animator parameter writes.
        if (this.m_charaType != TYPE_CHARA.PLAYER)
        {
            return;
        }
        StartCoroutine(PlayAnimForceCol(_anim, _isThrowIdle, _isForce));
    }
    /// <summary>
    /// True while a PlayAnimForceCol is between its state change and its return to idle; non-forced
    /// requests are dropped during that time.
    /// </summary>
    private bool m_isChangeAnimCol;
    private IEnumerator PlayAnimForceCol(STATE_PLAYER _anim, bool _isThrowIdle, bool _isForce)
    {
        if (!_isForce)
        {
            if (m_isChangeAnimCol) yield break;
        }

        // Repeating the current state does nothing, and Action must accept the state, otherwise
        // neither nowAnimState nor the Animator changes.
        if (nowAnimState == _anim)
        {
            yield break;
        }

        if (!Action(_anim))
        {
            yield break;
        }

        m_isChangeAnimCol = true;


        // Set before any frame passes, so IsAnim and CanAttackState see the new state immediately.
        nowAnimState = _anim;


        //前の動作を打ち消しにかかるとき
        //無理やりParameterリセット　この後変更処理をして切り替わるタイミング
        //詳細としてはInt のParameterを0にしてからそのあと0フレームの時に新しい状態に変えてあげる

        if (_isThrowIdle)
        {
            m_animator.SetInteger("ANIM_STATE", 0);
            yield return null;
        }

        // Speed is applied only when positive; 0 leaves the previous attackSpeed.
        float _speed = ANIM_SPEED[(int)_anim];
        if (0f < _speed)
        {
            m_animator.SetFloat("attackSpeed", _speed);
        }

        //0とびなのは切り替わる瞬間一回は現状維持
        yield return null;

        m_animator.SetInteger("ANIM_STATE", (int)_anim);

        // Waits the state's ANIM_TIME (0 for IDLE and RUN), which CheckAnim also counts down. An
        // older forced coroutine still waiting will likewise call SetIdleOrRunAnim and clear
        // m_isChangeAnimCol when it finishes.
        m_animStateTime = this.ANIM_TIME[(int)_anim];
        yield return new WaitForSeconds(m_animStateTime);
        //待機アニメ再生
        SetIdleOrRunAnim();


        m_isChangeAnimCol = false;
    }

    private void ResetActionFlg()
    {
        // Clears attack, jump and roll flags and the attack margin, but not knockback or the roll
        // margin, then hands the animation back to idle or run.
        m_isAttacking = false;
        m_isJumping = false;
        m_isRolling = false;
        m_isAttackingMargin = false;

        nowAnimState = STATE_PLAYER.NONE;
        SetIdleOrRunAnim();
    }

    private static readonly string[] WORD_ATTACK = new string[]
    {
        "Wooo！",
        "Yeah！",
        "Hooo！",
    };

    //攻撃　と　ノックバック　と　ジャンプ中でないか
    private bool IsCannotFlg()
    {
        // Any one of these flags blocks AttackAnim and the attack and long-jump actions.
        if (m_isKnockBacking || m_isAttacking || m_isJumping || m_isRolling)
        {
            return true;
        }
        return false;
    }

    public void SuperDash(bool _end)
    {
        if (!_end)
        {
            // Starting forces SUPER_DASH from ANIM_STATE 0; ending forces IDLE.
            this.PlayAnimForce(STATE_PLAYER.SUPER_DASH, true, true);
        }
        else
        {
            this.PlayAnimForce(STATE_PLAYER.IDLE, false, true);
        }
    }

    public bool IsTweenMove()
    {
        // True only while SUPER_DASH is the current state.
        if (this.nowAnimState == STATE_PLAYER.SUPER_DASH)
        {
            return true;
        }
        return false;
    }
}
