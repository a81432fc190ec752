/*
 * Drives the player each frame. It halts while paused, after game over, after death or during an
 * event scene; otherwise it tracks the current island, drains stamina and tiredness, pulses the
 * heart icon, swaps danger music, and kills the character when stamina runs out. It then moves and
 * turns the character from arrow keys or the joystick, and when there was no movement it
 * auto-attacks the nearest enemy in range. A roll check runs last. SubTRD's throttled rate feeds
 * the heart pulse speed.
 */
using UnityEngine;
using static GameCommonManager;
using DG.Tweening;
using static CharaBase;
using UnityEngine.UI;
public class PlayerController : ObjectBase
{

    [SerializeField] private Joystick _joystick = default;   //取得するためのコンポーネント

    [SerializeField] private FollowUI m_followGage = default;

    private CharaBase m_charaBase = null;
    private CharaStatus m_charaStatusRef = null;
    /// <summary>
    /// Dead-zone threshold: an input axis must exceed it in magnitude before CheckMove runs the
    /// character.
    /// </summary>
    public float minMove;
    private GageManager m_gageManager = null;

    /// <summary>
    /// Set by SubSTA when no stamina remains; Update reads it after the gauge step and kills the
    /// character.
    /// </summary>
    private bool m_isStaZero = false;

    /// <summary>
    /// -1 never matches a real island, so the first update after Init treats the current island as
    /// a change.
    /// </summary>
    private int islandID_old = -1;
    private int islandID_now;
    private IslandManager m_islandManager = null;

    /// <summary>
    /// Last positive rate returned by SubTRD; it sets the heart pulse speed and keeps its value on
    /// frames where SubTRD returns 0.
    /// </summary>
    private float subTRDrate = 0.0f;
    /// <summary>
    /// Seconds accumulated since SubTRD last refreshed the rate text; the refresh happens once it
    /// exceeds oneTime (0.5).
    /// </summary>
    private float subRateCnt = 0.0f;
    /// <summary>
    /// Color tier currently applied to the rate text (0 white, 1 yellow, 2 red); set to -1 on death
    /// so the next refresh reapplies a color.
    /// </summary>
    private int colorIdx = 0;
    /// <summary>
    /// Heart icon scale, swung between about 1.0 and 1.8; isPlus gives the direction.
    /// </summary>
    private float heartSize = 1.0f;
    private float oneTime = 0.5f;
    private bool isPlus = true;

    public void SetFollowUI()
    {

        m_followGage.UpdateLocal(false);    //UI位置更新


    }

    public void ShowFollowUI()
    {

        // DOFade animates the CanvasGroup alpha, fading the gauge in over one second.
        this.m_followGage.GetComponent<CanvasGroup>().DOFade(1f, 1.0f);
    }

    public void HideFollowUI()
    {
        // A zero duration hides the gauge at once.
        this.m_followGage.GetComponent<CanvasGroup>().DOFade(0f, 0.0f);
    }


    private void Start()
    {
        Init();

        m_charaBase = transform.GetComponent<CharaBase>();
        m_charaStatusRef = transform.GetComponent<CharaStatus>();
        m_gageManager = GameCommonManager.GetInstance().m_gageManager;
        m_islandManager = GameCommonManager.GetInstance().m_islandManager;

    }
    public void Init()
    {
        m_isStaZero = false;
        islandID_old = -1;
        islandID_now = 0;

        // DOKill stops any DOTween tweens still running on this transform.
        this.transform.DOKill();
    }

    void Update()
    {
        if (m_isPause)
        {
            return;
        }

        if (GetInstance().IsGameOver())
        {
            return;
        }

        if (m_charaBase.m_isDeath)
        {
            return;
        }

        if (GetInstance().m_nowScene == NOW_SCENE.EVENT)
        {
            return;
        }

        m_followGage.UpdateLocal(true);

        //島ごとの情報UIの処理
        {
            // The island handling below runs only on frames where this ID differs from the last
            // one.
            islandID_now = m_islandManager.SearchInIslandID(transform.position);   //どの島にいるか


            if (islandID_old != islandID_now)               //違ったら変更
            {
                m_charaStatusRef.IslandID = islandID_now;
                islandID_old = islandID_now;

                //UI更新

                Island info = GetInstance().m_islandManager.GetPlayerIsland();
                GetInstance().m_islandManager.UpdateIslandUIInfo(info);
                GameCommonManager.GetInstance().m_miniWorldMap.UpdateIslandInfoSymple(islandID_now);

                GameCommonManager.GetInstance().m_miniWorldMap.UpdateIslandArrowIcon(islandID_now);

                //エンディング開始のチェック
                EndingFlgManager.ENDING_PATTERN endPattern = EndingFlgManager.JudgeEnding(Achieve.CONDITION_TYPE.GO_AREA);

                if (endPattern != EndingFlgManager.ENDING_PATTERN.NONE)
                {
                    GetInstance().m_endingManager.StartEnding(endPattern);

                }

                //アイテム牛尾アニメーション
                GetInstance().m_itemManager.PlayAllItemEffect(islandID_now);

            }

        };


        ////////////////
        //ゲージ減少//
        ////////////////
        {
            // Stamina drain scales with frame time, so the loss per second does not depend on
            // frame rate.
            float subSTAper = Time.deltaTime * m_gageManager.GetSubSTARate();
            SubSTA(-subSTAper);

            float rate = 0.0f;

            //熱さ（体力）を消費
            if (!GetInstance().m_isNight)
            {

                float tr = GetInstance().m_gageManager.RATE_BASE_TIRED_SUB * Time.deltaTime;
                // Divides the daytime drain by sqrt(days passed + 1); e.g. on day 3, sqrt(4) = 2
                // halves it.
                tr = tr * 1 / Mathf.Sqrt(GetInstance().m_passDay + 1);   //１日に１回復れようにする

                rate = SubTRD(tr);



            }
            else
            {
                // At night the sign flips: SubTRD hands AddTired +2 per second instead of a
                // negative amount.
                rate = SubTRD(-2.0f * Time.deltaTime);
            }

            subTRDrate = rate <= 0.0f ? subTRDrate : rate;

            // Example: subTRDrate 1.2 at 60 fps gives 1.2 * (1/60) * 5 = 0.1 per frame, so the
            // heart grows from 1.0 to 1.8 in about 8 frames.
            float sizeAdd = subTRDrate * Time.deltaTime * 5.0f;
            heartSize = isPlus ? heartSize + sizeAdd : heartSize - sizeAdd;

            m_followGage.m_heartObj.transform.localScale = new Vector3(heartSize, heartSize, heartSize);

            // Direction flips only after a bound is crossed, so the scale can overshoot 1.8 or 1.0
            // by one step.
            if (heartSize >= 1.8f)
            {
                isPlus = false;
            }
            else if (heartSize <= 1.0f)
            {
                isPlus = true;
            }

            //赤点滅のゲージがいるなら
            if (m_gageManager.IsNeedRedFlash())
            {

                // The check against the current BGM makes the flavor text and red flash fire once
                // per entry into danger, not every frame.
                if (GetInstance().m_audioManager.GetPlayBGMID() != (int)AudioManager.ID_BGM.BGM4)
                {
                    //熱がやばいならその音楽を再生
                    GetInstance().m_audioManager.PlayBGMwithFadeOut(AudioManager.ID_BGM.BGM4,1.0f,0.3f);

                    {
                        GameUtility.ShowFlavorText(GameUtility.SearchNormalText(118), 2);
                        m_gageManager.GetTiredGage().FlashRedImage();
                    };
                }

            }
            else
            {
                if (GetInstance().m_audioManager.GetPlayBGMID() == (int)AudioManager.ID_BGM.BGM4)
                {
                    // Leaving danger restores the time-of-day BGM and stops the flash only if BGM4
                    // is still playing.
                    GetInstance().PlayBGMbyDay(AudioManager.ID_BGM.NUM);     //その日の時間帯に合わせたBGM

                    {
                        m_gageManager.GetTiredGage().StopRedImageFlash();              //赤点滅を止める
                    }
                }
            }



            // Death ends the frame before movement, attack and rolling are processed.
            if (m_isStaZero)
            {
                GetInstance().m_deathReason = GameCommonManager.DEATH_REASON.GASHI;
                m_charaBase.Die();
                colorIdx = -1;
                return;
            }
        }



        // Auto-attack is considered only on frames where CheckMove reports no movement.
        bool isMove = CheckMove();


        if (!isMove)
        {
            float _distance = float.MaxValue;
            // _distance starts at float.MaxValue and is filled by reference with the distance to
            // the returned enemy.
            EnemyAI nearEnemy = GameCommonManager.GetInstance().m_enemyManager.GetMostNearEnemy(this.transform.position, ref _distance);       //最も近い敵を取得



            if (nearEnemy != null)
            {
                // Enemies flagged m_isPitfalls are never auto-attacked.
                if (!nearEnemy.m_isPitfalls)
                {
                    Item item = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();  //装備中のアイテム
                    if (!object.ReferenceEquals(null, item))
                    {
                        //認識距離算出

                        GameCommonManager.CWeaponSizeMap weaponParam = WEAPON_PARAM_MAP.Find(a => a.itemType == item.m_weaponType);
                        int idxRange = (int)item.pote_attackRange;              //攻撃範囲のパラメータ、

                        float iteam_range = ItemManager.GetRange(weaponParam, idxRange);//実際の距離
                        float detectionRadius = 12;                             //基礎範囲
                        if (null != item)
                        {
                            // Example: a weapon range of 2 gives 12 + 2 * 4 = 20 units of
                            // detection radius.
                            detectionRadius = detectionRadius + (iteam_range * 4.0f); //アイテムによって補正
                        }


                        if (_distance < detectionRadius)
                        {
                            Attack();
                        }

                    }
                }

            }

        }

        //回避
        CheckRolling();

    }

    public void Attack()
    {
        if (!m_charaBase.IsEquipWeapon())       //武器を持ってないなら攻撃しない
        {
            return;
        }
        Item item = GetInstance().m_itemManager.GetPlayerEquipItem();
        // Weapon types outside these cases start no attack animation.
        switch (item.m_weaponType)
        {
            case Item.TYPE_WEAPON.SPEAR_001:
                {
                    m_charaBase.AttackAnim(CharaBase.STATE_PLAYER.ATTACK_SPEAR_VERY_SHORT);
                    break;
                }
            case Item.TYPE_WEAPON.SWORD_001:
            case Item.TYPE_WEAPON.SWORD_HOLY_001:
                {
                    m_charaBase.AttackAnim(CharaBase.STATE_PLAYER.ATTACK_SWORD);
                    break;
                }
        }
    }

    //移動
    public bool CheckMove(bool notStateCheck = false)
    {
        // Each early false return also skips the Idle call at the end, so the character's state is
        // left unchanged.
        if (GetInstance().IsGameOver())
        {
            return false;
        }

        if (m_charaBase.IsTweenMove())          //移動中は操作できない
        {
            return false;
        }

        {
            if (GetInstance().m_homeManager.m_isInHouse)   //家の中にいるなら何もできない
            {
                return false;
            }
        }

        bool isMoveFlg = false;

        // Passing true skips the run-or-idle state check; the other guards above still apply.
        if (!notStateCheck)
        {
            if (!m_charaBase.IsRunOrIdle())                        //移動待機状態でなければ操作できない
            {
                return false;
            }
        }

        Vector3 _moveDirection = Vector3.zero;
        CharaStatus status = m_charaBase.GetCharaStatus();          //ステータス呼び出し

        float _speed = status.Speed;                 //スピード

        float _horizontalInput = 0f;
        float _verticalInput = 0f;

        {
            // Keys give 1 + minMove, which always exceeds the minMove threshold, so a held arrow
            // always counts as movement; left wins over right and up over down.
            float addMove = 1.0f + minMove;    //最低移動量加算

            if (Input.GetKey(KeyCode.LeftArrow))
            {
                _horizontalInput = -addMove;        //最低移動量補正を入れるがマイナス値
            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                _horizontalInput = addMove;         //最低移動量補正を入れる
            }

            if (Input.GetKey(KeyCode.UpArrow))
            {
                _verticalInput = addMove;           //最低移動量補正を入れる
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                _verticalInput = -addMove;          //最低移動量補正を入れるがマイナス値
            }

            //keybord

            if (0 == _horizontalInput && 0 == _verticalInput)
            {
                _horizontalInput = _joystick.Position.x;
                _verticalInput = _joystick.Position.y;

            }
        }





        //移動待機中は回転できる
        if (m_charaBase.CanAttackState())
        {

            // Direction and rotation are computed only in the attack-capable state; otherwise
            // _moveDirection stays zero, and Run below moves nothing but still reports movement.
            if (0f < System.Math.Abs(_horizontalInput) || 0 < System.Math.Abs(_verticalInput))
            {
                _moveDirection = new Vector3(_horizontalInput, 0f, _verticalInput);  //移動値を格納
                _moveDirection = _moveDirection.normalized;

                float angle = Vector3.Angle(Vector3.left, _moveDirection);
                // Vector3.Angle is unsigned, so the sign is taken from z. Example: right input
                // (1,0,0) gives 180, yawing to 90; up input (0,0,1) gives 90, yawing to 0.
                angle = (_moveDirection.z < 0) ? -angle : angle;

                Quaternion baseRotation = this.transform.rotation;                                                                  //自身の回転

                Quaternion targetRotation = Quaternion.AngleAxis(angle - 90.0f, Vector3.up);                                                  //目標回転角度
                // Slerp with 0.5 closes half of the remaining turn each frame rather than
                // snapping.
                this.transform.rotation = Quaternion.Slerp(baseRotation, targetRotation, 0.5f);                                                //回転させる
            }

        }

        //上下左右移動可能
        if ((minMove < System.Math.Abs(_horizontalInput)) || (minMove < System.Math.Abs(_verticalInput)))
        {


            if (m_charaBase.Run())
            {
                // Lerp with t = deltaTime moves direction * speed * deltaTime, i.e. speed units
                // per second, while t stays below 1.
                transform.position = Vector3.Lerp(transform.position, transform.position + (_moveDirection * _speed), Time.deltaTime);//動かす
            }

            isMoveFlg = true;

        }
        else
        {
            // Input at or under the dead zone, including a released joystick, puts the character
            // back to idle.
            m_charaBase.Idle();
            isMoveFlg = false;
        }

        return isMoveFlg;
    }

    //回避移動
    public void CheckRolling()
    {
        // No new roll starts while a roll, including its margin time, is still active.
        if (m_charaBase.IsRollingWithMargin())
        {
            return;
        }
        Vector3 _moveDirection = Vector3.zero;
        CharaStatus status = m_charaBase.GetCharaStatus();          //ステータス呼び出し

        float _speed = status.Speed;                 //スピード

        float _horizontalInput = 0f;
        float _verticalInput = 0f;

        {
            float addMove = 1.0f + minMove;    //最低移動量加算

            if (Input.GetKey(KeyCode.LeftArrow))
            {
                _horizontalInput = -addMove;        //最低移動量補正を入れるがマイナス値
            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                _horizontalInput = addMove;         //最低移動量補正を入れる
            }

            if (Input.GetKey(KeyCode.UpArrow))
            {
                _verticalInput = addMove;           //最低移動量補正を入れる
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                _verticalInput = -addMove;          //最低移動量補正を入れるがマイナス値
            }

            //keybord
            if (0 == _horizontalInput && 0 == _verticalInput)
            {
                _horizontalInput = _joystick.Position.x;
                _verticalInput = _joystick.Position.y;

            }

        }


        // A roll needs directional input; the same key-over-joystick rule as CheckMove is used.
        if (System.Math.Abs(_horizontalInput) <= 0f && System.Math.Abs(_verticalInput) <= 0f)
        {
            return;
        }

        if (!m_charaBase.IsAttacking())     //攻撃のステート中でなければ何もしない
        {
            return;
        }

        if (!m_charaBase.IsAttackingMargin())     //攻撃のステート中でなければ何もしない
        {
            return;
        }

        _moveDirection = new Vector3(_horizontalInput, 0f, _verticalInput);  //移動値を格納
        _moveDirection = _moveDirection.normalized;

        float angle = Vector3.Angle(Vector3.left, _moveDirection);
        angle = (_moveDirection.z < 0) ? -angle : angle;

        Quaternion targetRotation = Quaternion.AngleAxis(angle - 90.0f, Vector3.up);                                                  //目標回転角度
        // Unlike CheckMove, the roll snaps straight to the input direction.
        this.transform.rotation = targetRotation;                                                                 //回転させる


        m_charaBase.Rolling();


    }



    //スタミナのみ減少
    public void SubSTA(float _per)
    {
        // _per is negative for a drain, so the food stock is charged the positive amount; if the
        // stock covers it, the gauge and stamina are left alone.
        bool isStock = GetInstance().m_foodManager.SubStockPer(-_per);

        if (isStock)  //在庫があるなら
        {
            return;
        }


        m_gageManager.GetSTAGage().AddGageRate(_per);

        float remainingSta = m_charaStatusRef.StaHealPer(_per);
        // Stamina counts as zero when StaHealPer returns a value of 0 or less.
        m_isStaZero = (0.0f < remainingSta) ? false : true;
    }

    //疲労を変更させる
    float SubTRD(float _per)
    {
        // The sign is inverted, so a positive _per lowers the tired value and a negative one
        // raises it.
        float rate = m_charaStatusRef.AddTired(-_per);

        m_gageManager.GetTiredGage().SetGageRate(rate);


        if (oneTime < subRateCnt)
        {
            subRateCnt = 0;

            // Example: a drain rate of 0.06 gives 1.2, which is tier 1 (yellow), and the text
            // shows 1.04 after the 0.16 offset.
            float timeDecreasePer = m_gageManager.GetSubSTARate() * 20;
            //大体の減少割合を表示

            int colorIdxNew = 0;

            if (2 < timeDecreasePer)
            {
                colorIdxNew = 2;
            }
            else if (1 < timeDecreasePer)
            {
                colorIdxNew = 1;
            }
            else
            {
                colorIdxNew = 0;
            }

            //色を決める
            if (colorIdx != colorIdxNew)
            {
                switch (colorIdxNew)
                {
                    case 0:
                        m_followGage.m_subRateText.color = new Color(1, 1, 1);
                        break;
                    case 1:
                        m_followGage.m_subRateText.color = new Color(1, 0.9f, 0);
                        break;
                    case 2:
                        m_followGage.m_subRateText.color = new Color(1, 0, 0);
                        break;
                }
                colorIdx = colorIdxNew;
            }

            float displayPer = timeDecreasePer - 0.16f;   //キャラ考慮UIから足す値

            m_followGage.m_subRateText.text = displayPer.ToString("f2");   //小数点2桁まで表示


            return timeDecreasePer;
        }
        else
        {
            subRateCnt += Time.deltaTime;
            // Between refreshes it returns 0, so Update keeps the previous subTRDrate.
            return 0.0f;

        }
    }

}
