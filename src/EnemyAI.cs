/*
 * Runs one enemy's behaviour each frame. Update first exits early on pause, on a pitfall fall,
 * when the player is on another island, on game over, on death and on knockback. It then reacts to
 * a nearby fire place or pitfall and moves between wander, find and battle states by the squared
 * distance to the player. In each state, AI_actionByState looks up a transition table that Start
 * builds from three parallel inspector lists, switches to the next action when time is up, and
 * runs that action as a per-frame move, a DOTween sequence or a coroutine that switches the weapon
 * hitbox on and off. Animation runs on Animator bool flags; StartAnim and EndAnim keep m_nowAnim
 * in step with the flag that is set, and WepColliderDeactive both drops the hitbox and clears the
 * flags. Start also scales power and max HP by days passed and derives the total score shown on
 * the HP gauge.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class EnemyAI : ObjectBase
{
    /// <summary>
    /// Each value is a key into ENEMY_STRINFO_DIC, and its integer is what Update stores in
    /// SaveLoad.m_saveInfo_enemyFind the first time this type is found.
    /// </summary>
    public enum TYPE_ENEMY
    {
        RABBIT = 0,
        COW = 1,
        WOLF = 2,
        BOAR = 3,
        BEAR = 4,
        BEAR2 = 5,
        ELEPHANT = 6,
        CROCDILE = 7,
        TREX = 8
    }

    /// <summary>
    /// When true, Update keeps running the AI during knockback instead of returning early.
    /// </summary>
    public bool m_isHiperArmor;
    [SerializeField]
    public TYPE_ENEMY m_enemyType;

    /// <summary>
    /// The integer values index TIME_RECAST in Start, so the array follows this order, including
    /// NUM (7) and ALL_NUM (11). NUM also marks "no action": SetAnimFlgDirect sets it. The tables
    /// then only advance if they have a NUM row; otherwise the 10-second timeout in Update returns
    /// the enemy to wandering.
    /// </summary>
    private enum ID_ACTION
    {
        WALK = 0,
        RUN = 1,
        ATTACK = 2,
        DIVE = 3,
        RUN_AWAY = 4,
        STAY = 5,
        RUN_ATTACK = 6,

        NUM,
        BACK_STEP_ATTACK,
        TRIANGLE_ATTACK,
        FLY_ATTACK,
        ALL_NUM,
    }

    /// <summary>
    /// Each integer value is used directly as an index into m_enemyAnimInfoList, whose entries are
    /// listed in the same order.
    /// </summary>
    private enum ID_ANIM
    {
        WALK = 0,
        RUN = 1,
        ATTACK = 2,
        DIVE = 3,
        STAY = 4,
        NUM = 5,

        ALL_NUM
    }

    /// <summary>
    /// Update only moves between WALK_AROUND, FIND and BATTLE; AI_actionByState returns false for
    /// any other state.
    /// </summary>
    private enum STATE_ENEMY
    {
        WALK_AROUND, FIND, BATTLE, DEATH
    }

    /// <summary>
    /// Compared against sqrMagnitude, so this is a squared length. For example, 100 means the
    /// player is noticed within 10 units. It should be larger than DIR_NEAR for the state steps in
    /// Update to make sense.
    /// </summary>
    [SerializeField]
    float DIR_FAR;

    /// <summary>
    /// Also a squared length; below it FIND turns into BATTLE, and at or above it BATTLE falls back
    /// to FIND.
    /// </summary>
    [SerializeField]
    float DIR_NEAR;

    /// <summary>
    /// Passed to FollowUI.SetOffset for the HP gauge created in Awake.
    /// </summary>
    [SerializeField]
    float OFFSET_GAGE_Y;

    [SerializeField]
    public int BASE_LEVEL;

    /// <summary>
    /// Row i of each triple of lists (action, time, next action) becomes one AI_NEXT_INFO in Start.
    /// The time and next-action lists must be at least as long as the action list, or Start throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    [SerializeField]
    List<ID_ACTION> ai_battle_action_seq;

    [SerializeField]
    List<float> ai_battle_time_seq;

    [SerializeField]
    List<ID_ACTION> ai_battle_next_action_seq;
    ///発見時リスト
    [SerializeField]
    List<ID_ACTION> ai_find_action_seq;

    [SerializeField]
    List<float> ai_find_time_seq;

    [SerializeField]
    List<ID_ACTION> ai_find_next_action_seq;
    ///徘徊時リスト
    [SerializeField]
    List<ID_ACTION> ai_action_seq_WALK_AROUND;

    [SerializeField]
    List<float> ai_time_seq_WALK_AROUND;

    [SerializeField]
    List<ID_ACTION> ai_next_action_seq_WALK_AROUND;

    /// <summary>
    /// When false, Awake creates no gauge, so m_gageCtrl and m_followUI stay null; Update and
    /// OnDestroy test them before use.
    /// </summary>
    [SerializeField]
    bool m_addHPGage;

    /// <summary>
    /// One transition row: while the current action is `action` and more than `time` seconds have
    /// passed in it, switch to `nextAction`. List.Find returns the first match, so a second row for
    /// the same action in one table is never used.
    /// </summary>
    class AI_NEXT_INFO
    {
        public ID_ACTION action;
        public float time;
        public ID_ACTION nextAction;
    }
    /// <summary>
    /// Filled once in Start; which of the three tables is read depends on m_nowState.
    /// </summary>
    List<AI_NEXT_INFO> m_next_ai_info_battle = new List<AI_NEXT_INFO>();
    List<AI_NEXT_INFO> m_next_ai_info_find = new List<AI_NEXT_INFO>();
    List<AI_NEXT_INFO> m_next_ai_info_WALK_AROUND = new List<AI_NEXT_INFO>();

    /// <summary>
    /// 攻撃モーションをスクリプトで行うかどうか
    /// </summary>
    [SerializeField]
    bool m_isAttackMotByScript = true;

    /// <summary>
    /// 攻撃判定開始と攻撃判定終了のタイミング
    /// </summary>
    [SerializeField]
    float[] m_atkTiming = new float[2];

    /// <summary>
    /// Set in Start from the scaled power and max HP, and compared with a pitfall's potential in
    /// Update to decide whether the enemy falls in.
    /// </summary>
    public int m_totalScore { get; private set; }
    /// <summary>
    /// Once Update sets this, every later Update returns early after hiding the gauge; nothing in
    /// this class clears it.
    /// </summary>
    public bool m_isPitfalls { get; private set; }
    /// <summary>
    /// Set only when this type's id is newly added to the find list; if the id is already saved it
    /// stays false, and the Contains check repeats on each FIND frame.
    /// </summary>
    bool m_findFlg = false;

    /// <summary>
    /// Fetched in Start; supplies the attack sound, particle id, effect offsets and camera shake
    /// level used by the attack actions.
    /// </summary>
    EnemySpecial m_enemySpecial;
    [SerializeField]
    bool m_debug_show;
    /// <summary>
    /// Cooldown seconds per action, indexed by the ID_ACTION integer. A shorter array logs a
    /// message in Start and leaves later actions with no entry.
    /// </summary>
    [SerializeField]
    float[] TIME_RECAST;

    /// <summary>
    /// AI_actionByState compares m_animIntervalCnt with this value before acting; an action with no
    /// entry gets a warning and no cooldown.
    /// </summary>
    Dictionary<ID_ACTION, float> ACTION_INTERVAL = new Dictionary<ID_ACTION, float>();

    /// <summary>
    /// 今のアクション
    /// </summary>
    ID_ACTION m_nowAction;
    /// <summary>
    /// 今の大きなState
    /// </summary>
    STATE_ENEMY m_nowState;
    /// <summary>
    /// 今のアクションに費やした時間
    /// </summary>
    float m_nowActionTIme;
    /// <summary>
    /// 今のアニメーション
    /// </summary>
    ID_ANIM m_nowAnim = ID_ANIM.NUM;

    /// <summary> ターゲットのプレイヤーのCharaBase </summary>
    protected CharaBase m_targetPlayerCharaBase;
    /// <summary>
    /// From Awake: RunSpeed, or 6 × Speed when RunSpeed is 0; for example, Speed 1.5 gives 9.
    /// </summary>
    float m_runSpeed;
    /// <summary>
    /// Grows every unpaused, live frame (also during knockback) and is reset to 0 each time
    /// AI_actionByState gets past the cooldown check.
    /// </summary>
    float m_animIntervalCnt;
    [SerializeField]
    Weapon m_weapon;

    /// <summary>
    /// Several actions share one animation: RUN_AWAY and RUN_ATTACK use RUN, and the three special
    /// attacks use ATTACK. NUM has no entry, so no animation starts for it.
    /// </summary>
    readonly Dictionary<ID_ACTION, ID_ANIM> STATE_ANIM_MAP = new Dictionary<ID_ACTION, ID_ANIM>
    {
        {ID_ACTION.WALK, ID_ANIM.WALK},
        {ID_ACTION.RUN, ID_ANIM.RUN},
        {ID_ACTION.ATTACK, ID_ANIM.ATTACK},
        {ID_ACTION.DIVE, ID_ANIM.DIVE},
        {ID_ACTION.RUN_AWAY, ID_ANIM.RUN},
        {ID_ACTION.STAY, ID_ANIM.STAY},
        {ID_ACTION.RUN_ATTACK, ID_ANIM.RUN},
        {ID_ACTION.BACK_STEP_ATTACK, ID_ANIM.ATTACK},
        {ID_ACTION.TRIANGLE_ATTACK, ID_ANIM.ATTACK},
        {ID_ACTION.FLY_ATTACK, ID_ANIM.ATTACK},
    };

    /// <summary>
    /// Pairs an animation id with its Animator bool parameter; an empty name means the animation
    /// has no flag to set.
    /// </summary>
    private struct ENEMY_ANIM_INFO
    {
        public ID_ANIM id;
        public string animFlgName;
        public float interval;
    }

    /// <summary>
    /// アニメーションごとのフラグ名と間隔.
    /// </summary>
    private readonly ENEMY_ANIM_INFO[] m_enemyAnimInfoList = new ENEMY_ANIM_INFO[]
    {
        new ENEMY_ANIM_INFO(){id=ID_ANIM.WALK,animFlgName="isWalking",interval=0
        },
        new ENEMY_ANIM_INFO(){id=ID_ANIM.RUN,animFlgName="isRunning",interval=0
        },
        new ENEMY_ANIM_INFO(){id=ID_ANIM.ATTACK,animFlgName="isAttacking",interval=1
        },
        new ENEMY_ANIM_INFO(){id=ID_ANIM.DIVE,animFlgName="isAttacking",interval=2
        },
        new ENEMY_ANIM_INFO(){id=ID_ANIM.STAY,animFlgName=string.Empty,interval=0
        },
        new ENEMY_ANIM_INFO(){id=ID_ANIM.NUM,animFlgName=string.Empty,interval=0
        }
    };

    public Weapon m_myWeapon { get { return m_weapon; } }
    public CharaBase m_myCharaBase { set; get; }
    /// <summary>
    /// Replaced by each sequence-based attack action; StopAtcAction and the pitfall branch in
    /// Update kill it.
    /// </summary>
    public DG.Tweening.Sequence m_enemyAtcSequence { private set; get; }

    /// <summary>
    /// Created by UpdatePosRandom every 3 seconds; Update kills it when the enemy notices the
    /// player, so the random turn does not keep running.
    /// </summary>
    DG.Tweening.Sequence m_randomRotateSequence;
    DG.Tweening.Sequence m_atkEffectSequence;

    /// <summary>
    /// The gauge object is parented under a shared UI parent, not under this enemy, so OnDestroy
    /// destroys it by hand.
    /// </summary>
    GageCtrl m_gageCtrl;
    FollowUI m_followUI;

    /// <summary>
    /// Display name and prefab resource path for each type. GetEnemyName indexes this directly, so
    /// a type without an entry throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<TYPE_ENEMY, EnemyStringInfo> ENEMY_STRINFO_DIC = new Dictionary<TYPE_ENEMY, EnemyStringInfo>
    {
        {TYPE_ENEMY.RABBIT,new EnemyStringInfo("うさぎ","Prefab/Enemy/Rabbit")},
        {TYPE_ENEMY.COW,new EnemyStringInfo("ウシ","Prefab/Enemy/Cow")},
        {TYPE_ENEMY.WOLF,new EnemyStringInfo("おおかみ","Prefab/Enemy/Wolf")},
        {TYPE_ENEMY.BOAR,new EnemyStringInfo("イノシシ","Prefab/Enemy/Seagul")},
        {TYPE_ENEMY.BEAR,new EnemyStringInfo("クマ","Prefab/Enemy/Bear")},
        {TYPE_ENEMY.BEAR2,new EnemyStringInfo("赤クマ","Prefab/Enemy/Bear2")},
        {TYPE_ENEMY.ELEPHANT,new EnemyStringInfo("ゾウ","Prefab/Enemy/Elephant")},
        {TYPE_ENEMY.CROCDILE,new EnemyStringInfo("ワニ","Prefab/Enemy/Crocodile")},
        {TYPE_ENEMY.TREX,new EnemyStringInfo("Tレックス","Prefab/Enemy/T-Rex")},
    };

    public class EnemyStringInfo
    {
        public string viewName;
        public string resPath;

        public EnemyStringInfo(string viewName, string resPath)
        {
            this.viewName = viewName;
            this.resPath = resPath;
        }
    }

    public GageCtrl GetHpGageCtrl()
    {
        return m_gageCtrl;
    }

    public bool IsDeath()
    {
        return m_myCharaBase.m_isDeath;
    }

    /// <summary>
    /// Returns -1 when status tests false, so enemies without a status never match an item's island
    /// in IsNotLikeItemNear.
    /// </summary>
    public int GetIslandID()
    {
        return m_myCharaBase.status ? m_myCharaBase.status.IslandID : -1;
    }

    public static string GetEnemyName(TYPE_ENEMY _enemyType)
    {
        return ENEMY_STRINFO_DIC[_enemyType].viewName;
    }

    /// <summary>
    /// Linear search by id. When nothing matches, the default struct comes back, with id WALK (0),
    /// a null flag name and interval 0.
    /// </summary>
    private ENEMY_ANIM_INFO SearchAnimInfo(ID_ANIM _id)
    {
        foreach (ENEMY_ANIM_INFO info in m_enemyAnimInfoList)
        {
            if (_id != info.id)
            {
                continue;
            }

            return info;
        }

        return new ENEMY_ANIM_INFO();
    }

    /// <summary>
    /// Runs before Start. It resolves the player and this CharaBase, and makes sure a status exists
    /// before the speeds are read from it.
    /// </summary>
    public virtual void Awake()
    {
        m_targetPlayerCharaBase = GameCommonManager.GetInstance().GetPlayer();
        m_myCharaBase = GetComponent<CharaBase>();

        if (null == m_myCharaBase.status)
        {
            m_myCharaBase.SetStatus();
        }

        m_runSpeed = (m_myCharaBase.status.RunSpeed == 0) ? 6 * m_myCharaBase.status.Speed : m_myCharaBase.status.RunSpeed;

        m_animator = GetComponent<Animator>();

        if (m_addHPGage)
        {
            GameObject prefab = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/EnemyGage_HP");
            // Spawned far off screen; FollowUI then places it over the enemy once it is updated.
            GameObject localCanvasObj = GameObject.Instantiate(prefab, new Vector3(-9999, -9999, 0), Quaternion.identity);
            localCanvasObj.transform.SetParent(GameCommonManager.GetInstance().m_enemyGageParent.transform);
            // SetParent keeps the world transform, which changes local scale and rotation under a
            // transformed parent; these two lines restore the prefab's local values.
            localCanvasObj.transform.localScale = prefab.transform.localScale;
            localCanvasObj.transform.localRotation = prefab.transform.localRotation;

            m_followUI = localCanvasObj.GetComponent<FollowUI>();
            m_followUI.SetCanvas(GameCommonManager.GetInstance().m_mainCanvas);
            m_followUI.SetOffset(OFFSET_GAGE_Y);
            m_followUI.SetTarget(this.gameObject);
            m_gageCtrl = localCanvasObj.GetComponent<GageCtrl>();
            // Chained Transform.Find: if the prefab lacks WeaponTotalScore/TotalScoreText, the
            // second Find is called on null and throws NullReferenceException.
            Transform tsfm = localCanvasObj.transform.Find("WeaponTotalScore").Find("TotalScoreText");
            m_myCharaBase.m_totalScoreText = tsfm.GetComponent<Text>();
        }
    }

    /// <summary>
    /// Builds the transition tables and cooldowns, switches the hitbox off, then scales stats by
    /// the day count before the score is computed.
    /// </summary>
    public virtual void Start()
    {
        for (int i = 0; i < ai_battle_action_seq.Count; i++)
        {
            m_next_ai_info_battle.Add(new AI_NEXT_INFO() { action = ai_battle_action_seq[i], time = ai_battle_time_seq[i], nextAction = ai_battle_next_action_seq[i] });
        }

        for (int i = 0; i < ai_find_action_seq.Count; i++)
        {
            m_next_ai_info_find.Add(new AI_NEXT_INFO() { action = ai_find_action_seq[i], time = ai_find_time_seq[i], nextAction = ai_find_next_action_seq[i] });
        }

        for (int i = 0; i < ai_action_seq_WALK_AROUND.Count; i++)
        {
            m_next_ai_info_WALK_AROUND.Add(new AI_NEXT_INFO() { action = ai_action_seq_WALK_AROUND[i], time = ai_time_seq_WALK_AROUND[i], nextAction = ai_next_action_seq_WALK_AROUND[i] });
        }

        // Runs i from 0 through ALL_NUM inclusive, which is 12 entries. For example, a 7-entry
        // array covers WALK to RUN_ATTACK, then logs and stops, leaving NUM and the three special
        // attacks without a cooldown.
        for (int i = 0; i <= (int)ID_ACTION.ALL_NUM; i++)
        {
            if (TIME_RECAST.Length <= i)
            {
                Debug.Log("error: リキャスト時間設定していないのがある。その敵が使わない奴なら問題ない");
                break;
            }

            ACTION_INTERVAL.Add((ID_ACTION)i, TIME_RECAST[i]);
        }

        m_weapon.SetColliderDeactive();
        m_enemySpecial = this.gameObject.GetComponent<EnemySpecial>();

        //経過日数に応じて強化する
        int passDay = GameCommonManager.GetInstance().m_passDay - 1;
        
        // passDay is the day count minus 1, so on day 1 there is no bonus; power gains 0.3 per
        // passed day.
        CharaStatus _enemyStatus = m_myCharaBase.GetCharaStatus();
        _enemyStatus.Power += (passDay * 0.3f);

        // The band's multiplier applies to the whole passDay, not only to the days inside the
        // band. passDay 4 adds 20 HP, 5 adds 50, 10 adds 150 and 20 adds 400, so the bonus jumps
        // at each band edge.
        float maxHP = 0;
        if(passDay < 5)
        {
            maxHP = _enemyStatus.MaxHP + passDay * 5f;
        }
        else if(passDay < 10)
        {
            maxHP = _enemyStatus.MaxHP + passDay * 10f;
        }
        else if(passDay < 20)
        {
            maxHP = _enemyStatus.MaxHP + passDay * 15f;
        }
        else
        {
            maxHP = _enemyStatus.MaxHP + passDay * 20f;
        }

        // HP is set to the new maximum, so the enemy starts at full health.
        _enemyStatus.MaxHP = maxHP;
        _enemyStatus.HP = maxHP;

        // Truncated to int; for example, power 10 and max HP 100 give 3 + 30 = 33.
        m_totalScore = (int)(_enemyStatus.Power * 0.3f + maxHP * 0.3f);

        m_myCharaBase.SetTotalScoreText(m_totalScore);
    }

    /// <summary>
    /// Removes the gauge created in Awake, since it sits under the shared gauge parent.
    /// </summary>
    void OnDestroy()
    {
        if(m_gageCtrl)
        {
            Destroy(m_gageCtrl.gameObject);
        }
    }

    /// <summary>
    /// Returns true only on frames that reach the state logic; every early exit returns false.
    /// Checks run in this order: pause, pitfall, other island, game over, death, knockback, action
    /// timeout, nearby items, then state and action.
    /// </summary>
    public virtual bool Update()
    {
        if(m_debug_show)
        {
            GameCommonManager.GetInstance().GetDebugManager().m_enemyAI.text = "bigSta =" + m_nowState + "; action =" + m_nowAction + "\nanim =" + m_nowAnim;
        }

        if (m_isPause)
        {
            return false;
        }

        //落とし穴に落下中の場合.
        if(m_isPitfalls == true)
        {
            if (m_followUI) m_followUI.SetDeactive();
            return false;
        }

        //プレイヤーが別の島に居る場合行動しません
        if (GameCommonManager.GetInstance().GetPlayer().status.IslandID != m_myCharaBase.status.IslandID)
        {
            // On another island the enemy ignores the player. A wanderer keeps wandering; any
            // other state is reset to WALK_AROUND, so it wanders on the following frames.
            if (m_followUI) m_followUI.SetDeactive();

            if (m_nowState == STATE_ENEMY.WALK_AROUND)
            {
                UpdatePosRandom();
            }
            else
            {
                PlayAroundMode();
            }

            return false;
        }

        if (GameCommonManager.GetInstance().IsGameOver())
        {
            return false;
        }

        // A dead enemy hides its gauge; a living one updates the gauge position before any further
        // checks.
        if (m_myCharaBase.m_isDeath)
        {
            if (m_followUI) m_followUI.SetDeactive();
            return false;
        }
        else
        {
            if (m_followUI) m_followUI.UpdateLocal(false);
        }
         
        // This advances before the knockback check, so cooldowns keep running during knockback
        // while m_nowActionTIme does not.
        m_animIntervalCnt += Time.deltaTime;

        // Knockback freezes the AI for the frame unless hyper armor is set.
        if(m_myCharaBase.m_isKnockBacking && !m_isHiperArmor)
        {
            return false;
        }

        //逃走は2秒、それ以外のアクションは10秒を超えたら徘徊に戻る
        bool isNeedChangeAction = false;
        // Runs away for just over 2 seconds, any other action for just over 10. PlayAroundMode
        // then resets to WALK_AROUND whatever the distance, and the next frame can switch to FIND
        // again if the player is close.
        if (2 < m_nowActionTIme && m_nowAction == ID_ACTION.RUN_AWAY)
        {
            isNeedChangeAction = true;
        }

        if (isNeedChangeAction || 10 < m_nowActionTIme)
        {
            isNeedChangeAction = false;
            PlayAroundMode();
            return false;
        }

        // IsNotLikeItemNear scans only about every half second and returns null on the frames in
        // between.
        Item currentItem = IsNotLikeItemNear();
        if (currentItem)
        {
            // Near a fire place: clear the hitbox and animation, then flee. Resetting the action
            // time gives a fresh 2-second flee window. The state is left unchanged, so the table
            // for the current state decides what follows RUN_AWAY.
            if (currentItem.GetItemType() == Item.TYPE_ITEM.FIRE_PLACE)
            {
                WepColliderDeactive();
                StartAnim(ID_ANIM.RUN);
                m_nowAction = ID_ACTION.RUN_AWAY;
                m_nowActionTIme = 0;
                return false;
            }
            else if (currentItem.GetItemType() == Item.TYPE_ITEM.PITFALLS)
            {
                // If the pit's potential is below this enemy's total score, the enemy is too
                // strong to fall in. The popup shows on each scan while it stays within range, and
                // the enemy carries on normally.
                if (MushroomManager.GetPotential(currentItem) < m_totalScore)
                {
                    GameUtility.ShowPopupNoneBtnAtConstPos(3, GameUtility.SearchNormalText(75), 3f, 0, 1);
                }
                else
                {
                    // Falling in: stop the attack, replace the pit with its broken prefab plus a
                    // hit effect and sound, and remove the world item.
                    WepColliderDeactive();
                    m_enemyAtcSequence.Kill();
                    m_enemyAtcSequence = null;
                    GameObject resource = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/OtherItem/Pitfalls_broken");
                    GameObject broken = Instantiate(resource, currentItem.transform.position, Quaternion.identity);
                    broken.transform.localEulerAngles = currentItem.transform.localEulerAngles;
                    broken.transform.localScale = currentItem.transform.localScale;
                    EffectManager.PlayEffectNew(broken, EffectManager.PARTICLE.WHITE_HIT, new Vector3(0, 1, 0), null, false, new Vector3(1, 1, 1), 0.5f, true);
                    GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.PAAAAN, 1, 0.5f);
                    GameCommonManager.GetInstance().m_itemManager.DeleteWorldItem(currentItem, false);
                    // Removing the Rigidbody and Collider keeps physics from fighting the tween
                    // below and stops further collisions.
                    Destroy(GetComponent<Rigidbody>());
                    Destroy(GetComponent<Collider>());
                    StartAnim(ID_ANIM.STAY);
                    // Hops up 0.5 in 0.1 s, then drops in 0.1 s to the pit's x/z at 1 unit below
                    // the starting height.
                    Sequence sequence = DOTween.Sequence();
                    Vector3 currentPos = transform.position;
                    sequence.Append(transform.DOMoveY(currentPos.y + 0.5f, 0.1f));
                    sequence.Append(transform.DOMove(new Vector3(currentItem.transform.position.x, currentPos.y - 1.0f, currentItem.transform.position.z), 0.1f));
                    m_isPitfalls = true;
                    m_myCharaBase.SetSetti(false);
                    // Doubles this enemy's MeatsNum status value.
                    m_myCharaBase.status.MeatsNum *= 2;
                    // Hands the broken pit and this enemy to the pitfall manager.
                    GameCommonManager.GetInstance().m_pitfallsManager.AddFallInfo(broken, new List<EnemyAI> { this });
                    return false;
                }
            }
        }

        // Squared distance, matching the squared DIR_FAR and DIR_NEAR.
        Vector3 subVec = this.transform.position - m_targetPlayerCharaBase.transform.position;
        float dir = subVec.sqrMagnitude;

        bool isAiActionSkip = false;
        // A state change skips the action step for that frame. With DIR_FAR 100 and DIR_NEAR 16, a
        // player 8 units away (64) turns WALK_AROUND into FIND. FIND then persists, running the
        // find table, until the distance drops below 4 units or reaches 10.
        if (m_nowState == STATE_ENEMY.WALK_AROUND)
        {
            if (dir < DIR_FAR)
            {
                m_nowState = STATE_ENEMY.FIND;
                isAiActionSkip = true;
                m_randomRotateSequence.Kill();
            }
            else
            {
                // While wandering, the random walk runs every frame and AI_actionByState below
                // also runs with the wander table.
                UpdatePosRandom();
            }
        }
        else if (m_nowState == STATE_ENEMY.FIND)
        {
            //発見処理を一回だけやる
            if (!m_findFlg)
            {
                // Records the first sighting of each enemy type in the save data.
                int id = (int)m_enemyType;
                //発見情報リストが更新されていない時だけ新しくする
                if (!SaveLoad.m_saveInfo_enemyFind.Contains(id))
                {
                    m_findFlg = true;
                    SaveLoad.m_saveInfo_enemyFind.Add(id);
                }
            }

            if (dir < DIR_NEAR)
            {
                m_nowState = STATE_ENEMY.BATTLE;
                isAiActionSkip = true;
            }
            else if (DIR_FAR <= dir)
            {
                m_nowState = STATE_ENEMY.WALK_AROUND;
                isAiActionSkip = true;
            }
        }
        else if (m_nowState == STATE_ENEMY.BATTLE)
        {
            if (DIR_NEAR <= dir)
            {
                m_nowState = STATE_ENEMY.FIND;
                isAiActionSkip = true;
            }
        }

        if (!isAiActionSkip)
        {
            AI_actionByState(m_nowState, dir);
        }

        // Only frames that reach this point count toward the action timeout and the table times.
        m_nowActionTIme += Time.deltaTime;
        return true;
    }

    /// <summary>
    /// アクション時間が一定を超えたら次のアクションへ以降.
    /// スプライトと攻撃判定も管理.
    /// </summary>
    private bool AI_actionByState(STATE_ENEMY _state, float _distance2)
    {
        // A missing cooldown logs a warning on every call and falls through with no cooldown.
        if (!ACTION_INTERVAL.ContainsKey(m_nowAction))
        {
            Debug.LogWarning("必要なアクションリキャストタイムの設定が無いので0として処理" + m_nowAction);
        }
        //リキャストしてる時は何もしない
        else if (m_animIntervalCnt < ACTION_INTERVAL[m_nowAction])
        {
            return false;
        }

        //現在のステートによっていく最終的な判定が変わる
        AI_NEXT_INFO select_ai_info = null;
        // Picks the first row for the current action in the current state's table. When there is
        // none, select_ai_info is null: the action does not change and no animation is started
        // below.
        if (_state == STATE_ENEMY.BATTLE)
        {
            select_ai_info = m_next_ai_info_battle.Find(n => n.action == m_nowAction);
        }
        else if (_state == STATE_ENEMY.FIND)
        {
            select_ai_info = m_next_ai_info_find.Find(n => n.action == m_nowAction);
        }
        else if (_state == STATE_ENEMY.WALK_AROUND)
        {
            select_ai_info = m_next_ai_info_WALK_AROUND.Find(n => n.action == m_nowAction);
        }
        else
        {
            return false;
        }

        // Strictly greater; for example, a row (RUN, 1.5, ATTACK) switches to ATTACK on the first
        // cooldown pass after 1.5 s of running.
        if (select_ai_info != null && select_ai_info.time < m_nowActionTIme)
        {
            // Clears the hitbox and animation flags of the old action before the switch.
            WepColliderDeactive();

            //選択した時間が過ぎていたら新しい行動
            m_nowAction = select_ai_info.nextAction;
            m_nowActionTIme = 0;
        }

        // Dispatch runs on every cooldown pass, not only on a switch, so attack actions fire again
        // each time their ACTION_INTERVAL elapses. With an interval of 2, an ATTACK action strikes
        // about every 2 seconds while it stays current.
        if (m_nowAction == ID_ACTION.ATTACK)
        {
            if (m_isAttackMotByScript)
            {
                AIact_attack(0);
            }
            else
            {
                AIact_attackNoMotion();
            }
        }
        else if (m_nowAction == ID_ACTION.WALK)
        {
            // Walking uses 2 × Speed, running uses m_runSpeed and fleeing uses 4 × Speed.
            AIact_walkToPlayer(2 * m_myCharaBase.status.Speed, _distance2);
        }
        else if (m_nowAction == ID_ACTION.RUN)
        {
            AIact_walkToPlayer(m_runSpeed, _distance2);
        }
        else if (m_nowAction == ID_ACTION.DIVE)
        {
            AIact_diveAttack();
        }
        else if (m_nowAction == ID_ACTION.TRIANGLE_ATTACK)
        {
            AIact_triangleAttack();
        }
        else if (m_nowAction == ID_ACTION.RUN_AWAY)
        {
            AIact_runaway(4 * m_myCharaBase.status.Speed);
        }
        else if (m_nowAction == ID_ACTION.RUN_ATTACK)
        {
            AIact_runAttack();
        }
        else if (m_nowAction == ID_ACTION.BACK_STEP_ATTACK)
        {
            AIact_backAttack();
        }
        else if (m_nowAction == ID_ACTION.FLY_ATTACK)
        {
            AIact_flyAttack();
        }
        else if (m_nowAction == ID_ACTION.STAY)
        {
        }

        // Restarts the cooldown after every call that gets past the interval check.
        m_animIntervalCnt = 0;

        // Animation changes only when a table row matched; StartAnim skips the change if the same
        // animation is already recorded.
        if (select_ai_info != null && STATE_ANIM_MAP.ContainsKey(m_nowAction))
        {
            StartAnim(STATE_ANIM_MAP[m_nowAction]);
        }

        return true;
    }

    /// <summary>
    /// Turns only while farther than 1 unit (squared distance 1), so the enemy does not spin when
    /// it is on top of the player.
    /// </summary>
    private void AIact_walkToPlayer(float _comeSpeed, float _distance2)
    {
        AIact_walkTo(_comeSpeed, m_targetPlayerCharaBase.transform.position, 1 < _distance2);
    }


    private void AIact_walkTo(float _comeSpeed, Vector3 _targetPos,bool _isRotate)
    {
        Vector3 toVec = _targetPos - this.transform.position;

        if (_isRotate == true)
        {
            // Converts the direction to a yaw: the angle from -x, signed by z, minus 90. For +z:
            // 90 - 90 = 0; for +x: 180 - 90 = 90; for -x: 0 - 90 = -90.
            float angle = Vector3.Angle(Vector3.left, toVec);
            angle = (toVec.z < 0) ? -angle : angle;
            var from = this.transform.rotation;
            var to = Quaternion.AngleAxis(angle - 90, Vector3.up);
            // The Slerp factor is RotateSpeed × deltaTime, so a higher RotateSpeed turns faster,
            // and a factor of 1 or more snaps straight to the target rotation.
            this.transform.rotation = Quaternion.Slerp(from, to, m_myCharaBase.status.RotateSpeed * Time.deltaTime);
        }

        // toVec keeps its y part, so the step also moves vertically toward the target; its length
        // is speed × deltaTime.
        Vector3 atcDirVec = toVec.normalized * _comeSpeed * Time.deltaTime;
        Vector3 newPos = this.transform.position + atcDirVec;


        this.transform.localPosition = newPos;
    }

    /// <summary>
    /// プレイヤーの方を向いて突進攻撃する
    /// </summary>
    private void AIact_attack(float _comeSpeed)
    {
        //プレイヤーへの方向
        Vector3 toVec = m_targetPlayerCharaBase.transform.position - this.transform.position;
        //プレイヤーの方を向く
        float angle = Vector3.Angle(Vector3.left, toVec);
        // toVec is taken once, so the lunge aims at where the player was when the attack started;
        // the 0.3 s turn runs alongside the shake.
        angle = (toVec.z < 0) ? -angle : angle;
        this.transform.DORotate(new Vector3(0, angle - 90, 0), 0.3f);

        m_enemyAtcSequence = DOTween.Sequence();
        // Three ±0.1 world-x shakes of 0.05 s each take 0.3 s before the lunge.
        for (int i = 0; i < 3; ++i) //プルプルさせる
        {
            m_enemyAtcSequence.Append(this.transform.DOMoveX(0.1f, 0.05f).SetRelative());
            m_enemyAtcSequence.Append(this.transform.DOMoveX(-0.1f, 0.05f).SetRelative());
        }

        //一定間隔たったら突進する.
        m_enemyAtcSequence.AppendCallback(() =>
        {
            // The lunge is a separate 0.6-unit relative tween of 0.1 s; it turns the hitbox on and
            // plays the attack sound.
            this.transform.DOMove(toVec.normalized * 0.6f, 0.1f).SetRelative();
            m_weapon.SetColliderActive();
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, m_enemySpecial.m_atkSE, 1, 0.5f);
        });

        // After 0.05 s the sequence moves back 0.6 over 0.2 s, then clears the hitbox and
        // animation flags.
        m_enemyAtcSequence.AppendInterval(0.05f);

        //元の位置に戻る.
        m_enemyAtcSequence.Append(this.transform.DOMove(toVec.normalized * -0.6f, 0.2f).SetRelative());

        //突進終了したら当たり判定を消す.
        m_enemyAtcSequence.AppendCallback(() => {
            WepColliderDeactive();
        });
    }

    /// <summary>
    /// Handle of the latest no-motion attack coroutine, kept so StopAtcAction can stop it.
    /// </summary>
    System.Collections.IEnumerator col;

    /// <summary>
    /// 巨大モーションを作りたくない専用AIメソッド
    /// </summary>
    private void AIact_attackNoMotion()
    {
        // Used when m_isAttackMotByScript is false; the timing comes from m_atkTiming rather than
        // from a scripted tween.
        col = AIact_attackNoMotionCol();
        StartCoroutine(col);
    }
    /// <summary>
    /// Turns toward the player, waits m_atkTiming[0], plays the effect, shake and sound, switches
    /// the hitbox on, waits m_atkTiming[1] and switches it off. With timings 0.4 and 0.3, the
    /// hitbox is live from 0.4 s to 0.7 s.
    /// </summary>
    private IEnumerator AIact_attackNoMotionCol()
    {
        //プレイヤーへの方向
        Vector3 toVec = m_targetPlayerCharaBase.transform.position - this.transform.position;
        //プレイヤーの方を向く
        float angle = Vector3.Angle(Vector3.left, toVec);
        angle = (toVec.z < 0) ? -angle : angle;
        angle -= 90;
        this.transform.DORotate(new Vector3(0, angle, 0), 0.3f);

        yield return new WaitForSeconds(m_atkTiming[0]);

        if(m_enemySpecial)
        {
            // PARTICLE.NUM works as "no attack particle" for this enemy.
            if (EffectManager.PARTICLE.NUM != m_enemySpecial.m_attackParticleID)
            {
                // The position offset is rotated by the facing yaw, so the effect appears on the
                // side the enemy faces.
                m_atkEffectSequence = EffectManager.PlayEffectNew(this.gameObject, m_enemySpecial.m_attackParticleID,
                                                                 Quaternion.Euler(0, angle, 0) * m_enemySpecial.m_posOffset,
                                                                 m_enemySpecial.m_rotateOffset + new Vector3(0, angle, 0));
                GameUtility.ShakeCamera(0.3f, m_enemySpecial.m_shakeLevel);
            }

            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, m_enemySpecial.m_atkSE, 1, 0.5f);
        }

        Debug.Log("攻撃コリジョン有効化登録" + Time.deltaTime);
        m_weapon.SetColliderActive();

        yield return new WaitForSeconds(m_atkTiming[1]);
        WepColliderDeactive();
        yield break;
    }

    /// <summary>
    /// 攻撃アクションを中断する
    /// </summary>
    public void StopAtcAction()
    {
        // Can be called from outside to cancel an attack: it stops the stored coroutine, kills the
        // attack and effect sequences, then clears the hitbox and animation flags.
        if (null != col)
        {
            StopCoroutine(col);
            col = null;
        }

        m_enemyAtcSequence.Kill();
        m_enemyAtcSequence = null;

        m_atkEffectSequence.Kill();
        m_atkEffectSequence = null;
        WepColliderDeactive();
    }
    /// <summary>
    /// After m_atkTiming[0], turns the hitbox on. With an EnemySpecial it also shakes, plays the
    /// sound, spins a full 360° over 0.6 s and spawns the particle 0.2 s in, so the hitbox stays on
    /// for 0.2 + m_atkTiming[1] s; without one, just m_atkTiming[1].
    /// </summary>
    private IEnumerator AIact_rotateAtkNoMotionCol()
    {
        yield return new WaitForSeconds(m_atkTiming[0]);
        Debug.Log("攻撃コリジョン有効化登録" + Time.deltaTime);
        m_weapon.SetColliderActive();
        if (m_enemySpecial)
        {
            GameUtility.ShakeCamera(0.3f, m_enemySpecial.m_shakeLevel);
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, m_enemySpecial.m_atkSE, 1, 0.5f);
            transform.DORotate(new Vector3(0, -360, 0), 0.6f, RotateMode.FastBeyond360).SetRelative();
            yield return new WaitForSeconds(0.2f);

            if (EffectManager.PARTICLE.NUM != m_enemySpecial.m_attackParticleID)
            {
                EffectManager.PlayEffectNew(this.gameObject, m_enemySpecial.m_attackParticleID,
                                                                 m_enemySpecial.m_posOffset,
                                                                 m_enemySpecial.m_rotateOffset + transform.forward);
            }
        }
        yield return new WaitForSeconds(m_atkTiming[1]);
        WepColliderDeactive();
        yield break;
    }

    /// <summary>
    /// 急降下して攻撃してくる.
    /// </summary>
    private void AIact_diveAttack()
    {
        // The hitbox is on from the first shake, not only during the leap.
        Debug.Log("Dive!" + Time.deltaTime);
        m_weapon.SetColliderActive();
        m_enemyAtcSequence = DOTween.Sequence();
        for (int i = 0; i < 3; ++i) //プルプルさせる
        {
            m_enemyAtcSequence.Append(this.transform.DOMoveX(0.1f, 0.05f).SetRelative());
            m_enemyAtcSequence.Append(this.transform.DOMoveX(-0.1f, 0.05f).SetRelative());
        }

        // forward is read when the sequence is built, so the step back and the leap follow the
        // facing at that moment.
        m_enemyAtcSequence.Append(this.transform.DOMove(this.transform.forward * -0.5f, 0.1f).SetRelative().SetEase(Ease.Linear));

        //一定間隔たったら突進する.
        m_enemyAtcSequence.AppendCallback(() => {
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, m_enemySpecial.m_atkSE, 1, 0.5f);
        });

        // Leaps 6 units forward with a jump height of 2 over 0.3 s. The whole sequence lasts about
        // 0.3 + 0.1 + 0.3 + 0.1 = 0.8 s.
        m_enemyAtcSequence.Append(this.transform.DOLocalJump(this.transform.forward * 6, 2f, 1, 0.3f).SetRelative().SetEase(Ease.Linear));

        //突進終了したら当たり判定を消す.
        m_enemyAtcSequence.AppendCallback(() => {
            m_weapon.SetColliderDeactive();
        });

        m_enemyAtcSequence.AppendInterval(0.1f);

        m_enemyAtcSequence.AppendCallback(() =>
        {
            WepColliderDeactive();
        });
    }

    /// <summary>
    /// 3角数に走ってくるAI
    /// </summary>
    private void AIact_triangleAttack()
    {
        // Turns to the player, shakes, becomes invincible, then makes two 4-unit jumps that each
        // land at ground height, and finally stands still.
        Debug.Log("AIact_triangleAttack!" + Time.deltaTime);
        m_enemyAtcSequence = DOTween.Sequence();

        // The turning callback writes this shared local when it runs; the jump loop below reads it
        // while the sequence is being built.
        float angle = 0.0f;
        //方向修正
        m_enemyAtcSequence.AppendCallback(() =>
        {
            Vector3 toVec = m_targetPlayerCharaBase.transform.position - this.transform.position;
            //プレイヤーの方を向く
            angle = Vector3.Angle(Vector3.left, toVec);
            angle = (toVec.z < 0) ? -angle : angle;
            angle -= 90;
            this.transform.DORotate(new Vector3(0, angle, 0), 0.1f);
        });

        m_enemyAtcSequence.AppendInterval(0.1f);
        for (int i = 0; i < 3; ++i) //プルプルさせる
        {
            m_enemyAtcSequence.Append(this.transform.DOMoveX(0.1f, 0.05f).SetRelative());
            m_enemyAtcSequence.Append(this.transform.DOMoveX(-0.1f, 0.05f).SetRelative());
        }

        m_enemyAtcSequence.AppendInterval(0.05f);
        // Invincibility lasts 1.8 s. The two jumps take 2 × (0.1 + 0.5) = 1.2 s, so it outlasts
        // them.
        m_enemyAtcSequence.AppendCallback(() =>
        {
            m_myCharaBase.SetMutekiState(1.8f);
        });

        for (int i = 0; i < 2; ++i) //2回跳ぶ
        {
            // The loop runs while building, before the turning callback sets angle, so newAngle is
            // 0 for the first jump and 60 for the second; Rotate applies each relative to the
            // current facing.
            float newAngle = angle + 60 * i * ((i % 2) * 2 - 1);
            float oneTime = 0.5f;

            //ジャンプのアニメーションを開始する
            m_enemyAtcSequence.AppendCallback(() =>
            {
                // StopAndStartAnimCol has no same-animation check, so the dive animation restarts
                // for each jump.
                StartCoroutine(StopAndStartAnimCol(ID_ANIM.DIVE));
            });

            m_enemyAtcSequence.AppendInterval(0.1f);
            //一定間隔たったら突進する.
            m_enemyAtcSequence.AppendCallback(() =>
            {
                this.transform.Rotate(new Vector3(0, newAngle, 0));
                m_weapon.SetColliderActive();
                Vector3 newPos = this.transform.position + this.transform.forward * 4f;
                // The landing height comes from GameUtility.GetUptoDownPos at the point 4 units
                // ahead.
                float altitude = GameUtility.GetUptoDownPos(newPos);
                this.transform.DOJump(new Vector3(newPos.x, altitude, newPos.z), 1f, 1, oneTime);
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.ENEMY_SHUN, 1, 0.5f);
            });
            m_enemyAtcSequence.AppendInterval(oneTime);
        }

        //突進終了したら当たり判定を消す.
        m_enemyAtcSequence.AppendCallback(() =>
        {
            m_weapon.SetColliderDeactive();
            StartAnim(ID_ANIM.STAY);
        });
    }

    /// <summary>
    /// 突っ込んでくるタイプ
    /// </summary>
    private void AIact_runAttack()
    {
        // Turns to the player, shakes and steps back, charges 15 units over 1 s with a fire wave
        // and camera shake, stands still, then clears the animation flags 2 s later.
        Debug.Log("突進!" + Time.deltaTime);
        m_enemyAtcSequence = DOTween.Sequence();
        //方向修正
        m_enemyAtcSequence.AppendCallback(() =>
        {
            Vector3 toVec = m_targetPlayerCharaBase.transform.position - this.transform.position;
            //プレイヤーの方を向く
            float angle = Vector3.Angle(Vector3.left, toVec);
            angle = (toVec.z < 0) ? -angle : angle;
            angle -= 90;
            this.transform.DORotate(new Vector3(0, angle, 0), 0.1f);
        });

        // Waits for the 0.1 s turn to finish, so the shake and charge use the new facing.
        m_enemyAtcSequence.AppendInterval(0.1f);

        for (int i = 0; i < 3; ++i) //プルプルさせる
        {
            m_enemyAtcSequence.Append(this.transform.DOMoveX(0.1f, 0.05f).SetRelative());
            m_enemyAtcSequence.Append(this.transform.DOMoveX(-0.1f, 0.05f).SetRelative());
        }

        m_enemyAtcSequence.Append(this.transform.DOMove(this.transform.forward * -0.5f, 0.1f).SetRelative().SetEase(Ease.Linear));

        float oneTime = 1.0f;
        //一定間隔たったら突進する.
        m_enemyAtcSequence.AppendCallback(() =>
        {
            // The angle is recomputed from the current forward only to orient the fire wave
            // effect.
            Vector3 angleVec = this.transform.forward;
            float angle = Vector3.Angle(Vector3.left, angleVec);
            angle = (angleVec.z < 0) ? -angle : angle;
            angle -= 90;

            // Charges 15 units ahead to 1 above the ground there. The move runs on its own tween;
            // the interval after this callback keeps the hitbox on until the charge ends.
            Vector3 newPos = this.transform.forward * 15f + this.transform.position;
            float altitude = GameUtility.GetUptoDownPos(newPos);
            newPos = new Vector3(newPos.x, altitude + 1f, newPos.z);
            m_weapon.SetColliderActive();
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, m_enemySpecial.m_atkSE, 1, 0.5f);
            EffectManager.PlayEffectNew(this.gameObject, EffectManager.PARTICLE.FIRE_WAVE, this.transform.forward, new Vector3(0, angle, 0), false, null, 5f);
            GameUtility.ShakeCamera(oneTime, 1.0f);
            this.transform.DOMove(newPos, oneTime).SetEase(Ease.Linear);
        });
        m_enemyAtcSequence.AppendInterval(oneTime);

        //突進終了したら当たり判定を消す.
        m_enemyAtcSequence.AppendCallback(() =>
        {
            // Ends the hitbox at the close of the 1-second charge and switches to the standing
            // animation.
            m_weapon.SetColliderDeactive();
            StartAnim(ID_ANIM.STAY);
        });

        // After the charge ends, 2 s pass before the animation flags are cleared.
        m_enemyAtcSequence.AppendInterval(2f);

        //突進終了したら当たり判定を消す.
        m_enemyAtcSequence.AppendCallback(() => {
            WepColliderDeactive();
        });
    }

    /// <summary>
    /// 空中からの攻撃
    /// </summary>
    private void AIact_flyAttack()
    {
        // This is the only attack action here that kills an unfinished previous sequence before
        // building its own.
        Debug.Log("空中攻撃!" + Time.deltaTime);

        if(null != m_enemyAtcSequence)
        {
            m_enemyAtcSequence.Kill();
            m_enemyAtcSequence = null;
        }

        m_enemyAtcSequence = DOTween.Sequence();

        for (int i = 0; i < 3; ++i) //プルプルさせる
        {
            m_enemyAtcSequence.Append(this.transform.DOMoveX(0.3f, 0.05f).SetRelative());
            m_enemyAtcSequence.Append(this.transform.DOMoveX(-0.3f, 0.05f).SetRelative());
        }

        // Three ±0.3 shakes take 0.3 s, then a 0.15 s pause comes before the turn and hitbox.
        m_enemyAtcSequence.AppendInterval(0.15f);

        m_enemyAtcSequence.AppendCallback(() =>
        {
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.BIRD, 1, 0.5f);

            //方向修正
            Vector3 toVec = m_targetPlayerCharaBase.transform.position - this.transform.position;
            //プレイヤーの方を向く.
            float angle = Vector3.Angle(Vector3.left, toVec);
            angle = (toVec.z < 0) ? -angle : angle;
            angle -= 90;
            this.transform.DORotate(new Vector3(0, angle, 0), 0.1f);

            //一定間隔たったら突進する.
            m_weapon.SetColliderActive();
            StartAnim(ID_ANIM.ATTACK);
        });

        m_enemyAtcSequence.AppendInterval(0.1f);

        // Flies 10 units along the facing at callback time over 0.7 s, easing out; the matching
        // interval keeps the hitbox on for that long.
        float time = 0.7f;
        m_enemyAtcSequence.AppendCallback(() =>
        {
            Vector3 newPos = this.transform.forward * 10f;
            this.transform.DOMove(newPos, time).SetRelative().SetEase(Ease.OutQuad);
        });

        m_enemyAtcSequence.AppendInterval(time);

        //突進終了したら当たり判定を消す.
        m_enemyAtcSequence.AppendCallback(() =>
        {
            m_weapon.SetColliderDeactive();
            StartAnim(ID_ANIM.STAY);
        });

        // Runs straight after the previous callback, so the standing animation just set is cleared
        // again.
        m_enemyAtcSequence.AppendCallback(() =>
        {
            //突進終了したら当たり判定を消す.
            WepColliderDeactive();
        });
    }

    private void AIact_backAttack()
    {
        Debug.Log("回転アタック" + Time.deltaTime);

        // StopAtcAction only stops the coroutine held in col, which this call does not set.
        StartCoroutine(AIact_rotateAtkNoMotionCol());
    }

    /// <summary>
    /// While true, the next AIact_runaway call picks a new flee direction.
    /// </summary>
    bool m_changeVecFlg = true;
    /// <summary>
    /// Current flee direction; its y part is kept, so fleeing can also move vertically.
    /// </summary>
    Vector3 m_runAwayVec = Vector3.zero;

    /// <summary>
    /// By default the enemy flees straight away from the player, with a direction chosen fresh each
    /// call. Past the island edge it takes a turned outward direction and holds it for 1 s before
    /// choosing again.
    /// </summary>
    private void AIact_runaway(float _runSpeed)
    {
        if(m_changeVecFlg)
        {
            m_changeVecFlg = false;
            m_runAwayVec = this.transform.position - m_targetPlayerCharaBase.transform.position;
            Vector3 islandPos = GameCommonManager.GetInstance().m_islandManager.GetIsland(m_myCharaBase.status.IslandID).GetPosition();
            Vector3 toIslandLengthVec = this.transform.position - islandPos;
            float toIsllandLength = Vector3.SqrMagnitude(toIslandLengthVec);
            float islandSize = GameCommonManager.GetInstance().m_islandManager.GetIsland(GetIslandID()).m_innterDistance;

            // Compares the squared distance from the island centre with m_innterDistance, so that
            // value acts as a squared radius.
            if (islandSize < toIsllandLength)
            {
                // Rotates the centre-to-enemy vector about Y by 100 times
                // GameUtility.GetRandMinus().
                m_runAwayVec = Quaternion.Euler(0, 100*GameUtility.GetRandMinus(), 0) * toIslandLengthVec;

                // Keeps this direction until the delayed action sets the flag again after 1 s.
                GameUtility.SetAction(() =>
                {
                    m_changeVecFlg = true;
                }, 1.0f);
            }
            else
            {
                // Inside the island the flag is restored at once, so the next call aims away from
                // the player again.
                m_changeVecFlg = true;
            }

            

        }
        

        float angle = Vector3.Angle(Vector3.left, m_runAwayVec);
        angle = (m_runAwayVec.z < 0) ? -angle : angle;
        var from = this.transform.rotation;
        var to = Quaternion.AngleAxis(angle - 90, Vector3.up);
        // A fixed factor of 0.1 per frame, so the turn rate depends on the frame rate.
        this.transform.rotation = Quaternion.Slerp(from, to, 0.1f);

        Vector3 atcDirVec = m_runAwayVec.normalized * _runSpeed * Time.deltaTime;
        Vector3 newPos = this.transform.position + atcDirVec;


        this.transform.localPosition = newPos;
    }

    /// <summary>
    /// Animation flags are cleared only when an animation is recorded, so it is cheap to call
    /// repeatedly.
    /// </summary>
    public void WepColliderDeactive()
    {
        m_weapon.SetColliderDeactive();

        if(m_nowAnim != ID_ANIM.NUM)
        {
            EndAnim();
        }
    }

    public void EndAnim()
    {
        // Walks all six entries; DIVE and ATTACK share isAttacking, so clearing one clears the
        // other.
        for (int i = 0; i < (int)ID_ANIM.ALL_NUM; ++i)
        {
            if (string.Empty != m_enemyAnimInfoList[i].animFlgName)
            {
                m_animator.SetBool(m_enemyAnimInfoList[i].animFlgName, false);
            }
        }

        // NUM means no flag is set, so the next StartAnim for any animation goes ahead.
        m_nowAnim = ID_ANIM.NUM;
    }

    /// <summary>
    /// Throttle timer: a scan happens only once this exceeds 0.5 s, and it is reset to 0 then.
    /// </summary>
    float notLikeTimeCnt;
    /// <summary>
    /// 焚き火や落とし穴などの好まない道具が近くにあるか
    /// </summary>
    /// <returns></returns>
    private Item IsNotLikeItemNear()
    {
        // At 60 frames per second this returns null for about 31 frames between scans.
        if(notLikeTimeCnt <= 0.5f)
        {
            notLikeTimeCnt += Time.deltaTime;
            return null;
        }

        notLikeTimeCnt = 0f;


        //アイテムの方が圧倒的に数が少ないって事を信じて全リストを回す。
        foreach (Item item in GameCommonManager.GetInstance().m_itemManager.GetWorldItemList())
        {
            // Only active fire places and pitfalls on this enemy's island count.
            if (item.GetItemType() != Item.TYPE_ITEM.PITFALLS && item.GetItemType() != Item.TYPE_ITEM.FIRE_PLACE)
            {
                continue;
            }

            if (item.m_activePotential == false)
            {
                continue;
            }

            if (GetIslandID() != item.m_islandID)
            {
                continue;
            }

            // Squared distance against squared radii: 5 units (25) for a fire place, 1.5 units
            // (2.25) for a pitfall. The first item in the world list that is in range is returned,
            // not the nearest.
            float toItemLength = (item.transform.position - this.transform.position).sqrMagnitude;
            float maxLength = 0;

            switch (item.GetItemType())
            {
                case Item.TYPE_ITEM.FIRE_PLACE:
                    maxLength = 5.0f;
                    break;
                case Item.TYPE_ITEM.PITFALLS:
                    maxLength = 1.5f;
                    break;
            }


            if (toItemLength < maxLength* maxLength)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Holds only the latest StartAnim coroutine; SetAnimFlgDirect stops it.
    /// </summary>
    protected Coroutine m_animCoroutine;
    /// <summary>
    /// Starts a coroutine on every call, even when the animation is unchanged; StartAnimCol then
    /// exits at once.
    /// </summary>
    private void StartAnim(ID_ANIM _anim)
    {
        m_animCoroutine = StartCoroutine(StartAnimCol(_anim));
    }

    /// <summary>
    /// Clears all flags, then records the animation a frame later and sets its flag a frame after
    /// that, so the flag stays false for frames in between even when the same animation is
    /// requested.
    /// </summary>
    private IEnumerator StopAndStartAnimCol(ID_ANIM _anim)
    {
        yield return null;
        EndAnim();
        yield return null;
        m_nowAnim = _anim;
        yield return null;

        // Indexes the list by the enum value, which relies on the list order matching ID_ANIM.
        string flgName = m_enemyAnimInfoList[(int)_anim].animFlgName;
        if (!string.IsNullOrEmpty(flgName))
        {
            m_animator.SetBool(flgName, true);
            yield return null;
        }

        yield break;
    }

    private IEnumerator StartAnimCol(ID_ANIM _anim)
    {
        // m_nowAnim is set before the one-frame wait, so a second request for the same animation
        // in that frame also exits here.
        if (m_nowAnim == _anim)
        {
            //同じアニメーションだったら再度行わない
            yield break;
        }

        //全部のフラグを一回falseにする
        EndAnim();

        m_nowAnim = _anim;
        yield return null;

        string flgName = m_enemyAnimInfoList[(int)_anim].animFlgName;
        if (!string.IsNullOrEmpty(flgName))
        {
            m_animator.SetBool(flgName, true);
            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// randCnt counts up to TIME_RAND_CYCLE (3 s), when a new random heading is chosen.
    /// </summary>
    float randCnt;
    float TIME_RAND_CYCLE = 3;
    private void UpdatePosRandom()
    {
        float speed = m_myCharaBase.status.Speed;
        // Lerp(p, p + forward × speed, deltaTime) equals p + forward × speed × deltaTime for steps
        // under 1 s, so Speed 2 moves 2 units per second.
        this.transform.position = Vector3.Lerp(this.transform.position, this.transform.position + this.transform.forward * speed, Time.deltaTime);

        randCnt += Time.deltaTime;
        // Picks a yaw from 0 to 359 and turns to it over 2 s; Update kills this turn when the
        // player is noticed.
        if(TIME_RAND_CYCLE <= randCnt)
        {
            int rand = UnityEngine.Random.Range(0, 360);
            m_randomRotateSequence = DOTween.Sequence();
            m_randomRotateSequence.Append(this.transform.DORotate(new Vector3(0, rand, 0), 2f));
            randCnt = 0;
        }
        // Called every wandering frame; StartAnimCol ignores it while WALK is already recorded.
        StartAnim(ID_ANIM.WALK);
    }

    /// <summary>
    /// 徘徊状態に変化.
    /// </summary>
    private void PlayAroundMode()
    {
        // WepColliderDeactive clears flags only when an animation is recorded; EndAnim here clears
        // them in any case. WALK is then the row looked up in the wander table.
        WepColliderDeactive();
        m_nowState = STATE_ENEMY.WALK_AROUND;
        EndAnim();
        m_nowAction = ID_ACTION.WALK;
        m_nowActionTIme = 0;
        
    }

    /// <summary>
    /// アニメーションフラグを強引に変えるメソッド
    /// </summary>
    /// <param name="_flgName"></param>
    /// <param name="_flg"></param>
    protected void SetAnimFlgDirect(string _flgName, bool _flg)
    {
        // For use by derived classes: stops any pending StartAnim coroutine so it cannot overwrite
        // the flag, and resets action and animation to NUM so later StartAnim calls are not
        // skipped.
        if (m_animCoroutine != null)
        {
            StopCoroutine(m_animCoroutine);
        }
        m_animCoroutine = null;

        m_nowActionTIme = 0;
        // Until a table row for NUM exists or the 10-second timeout in Update fires, no action
        // runs after this.
        this.m_nowAction = ID_ACTION.NUM;
        this.m_nowAnim = ID_ANIM.NUM;
        m_animator.SetBool(_flgName, _flg);
    }

    /// <summary>
    /// 武器のコリジョンをbool値でactiveタイプを決める
    /// </summary>
    /// <param name="_flg"></param>
    protected void SetWeaponCollision(bool _flg)
    {
        // Switches only the weapon collider; unlike WepColliderDeactive, it leaves the animation
        // flags alone.
        if (_flg)
        {
            m_weapon.SetColliderActive();
        }
        else
        {
            m_weapon.SetColliderDeactive();
        }
    }

    /// <summary>
    /// 立ち止まる
    /// </summary>
    protected void ResetActionToStay()
    {
        // Clears the hitbox and flags first, then the current state's STAY row decides what
        // follows.
        WepColliderDeactive();

        StartAnim(ID_ANIM.STAY);
        m_nowAction = ID_ACTION.STAY;
        m_nowActionTIme = 0;
    }
}
