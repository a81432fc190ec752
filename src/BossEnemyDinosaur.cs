/*
 * Drives a boss enemy that, while the base update allows it, runs a repeating seven-second cycle
 * in which it picks one of four attacks at random and plays it. Update accumulates m_time and, in
 * phase 0, starts an attack coroutine. That coroutine sets an animator flag around single-frame
 * waits, then builds a DOTween timeline in m_atkSeq that schedules movement, effects, sound,
 * camera shake and the flag's release before ResetActionToStay. m_atkSeq is shared by all four
 * attacks and is killed whenever the base update returns false. An optional entrance roar, enabled
 * through SetAnim before Start, pauses the enemy while it lands and cries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;


/// <summary>
/// Bossエネミーの制御
/// </summary>
public class BossEnemyDinosaur : EnemyAI
{
    /// <summary>
    /// Seconds since the current attack cycle began; set back to zero once it passes 7.
    /// </summary>
    float m_time;

    // 攻撃状態遷移
    int m_attackFase;

    /// <summary>
    /// Timeline of the attack currently playing; each attack coroutine replaces it, and Update
    /// kills it when the base update fails.
    /// </summary>
    Sequence m_atkSeq;
    bool m_isAnim;
    /// <summary>
    /// Extra seconds added to the two-second wait before the next attack, set by the attack just
    /// chosen; after a stamp (3) the next cycle waits until m_time passes 5.
    /// </summary>
    int attackMargine; // 攻撃までの余裕


    /// <summary>
    /// Only read in Start, so it must be set before Start runs for the entrance roar to play.
    /// </summary>
    public void SetAnim(bool _var)
    {
        m_isAnim = _var;
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        if (m_isAnim)
        {
            StartCoroutine(StartCry()); // 鳴き声
        }
    }

    // Update is called once per frame
    public override bool Update()
    {
        // Kill(false) stops the attack without completing it, so its remaining callbacks,
        // including ResetActionToStay, do not run.
        if (!base.Update())
        {
            m_atkSeq.Kill(false);
            return false;
        }

        m_time += Time.deltaTime;

        switch (m_attackFase)
        {
            case 0:

                // Phase 0 waits 2 + attackMargine seconds; with the initial margin of 0 the first
                // attack starts after 2 seconds.
                if (2 + attackMargine < m_time)
                {
                    // The int overload of Random.Range excludes the upper bound, so no is 0 to 3,
                    // one case per attack.
                    int no = UnityEngine.Random.Range(0, 4);

                    switch (no)
                    {
                        case 0:
                            StartCoroutine(RollingAttack());
                            attackMargine = 1;
                            break;
                        case 1:
                            StartCoroutine(StampAttack());
                            attackMargine = 3;
                            break;
                        case 2:
                            StartCoroutine(Tossin());
                            attackMargine = 3;
                            break;
                        case 3:
                            StartCoroutine(FireBird());
                            attackMargine = 2;
                            break;
                    }

                    // Phase 1 has no case, so no further attack starts until the 7-second reset
                    // returns the cycle to phase 0.
                    m_attackFase = 1;
                }

                break;
        }

        // The reset depends only on elapsed time, not on whether the attack timeline has finished.
        if (7f < m_time) // 攻撃モード終了
        {
            m_time = 0;
            m_attackFase = 0;
        }

        return true;
    }

    IEnumerator Tossin()
    {
        // Each attack calls EndAnim and lets a frame pass before setting its own flag, then waits
        // one more frame before building the timeline.
        EndAnim();
        yield return null;
        SetAnimFlgDirect("Tossin", true);
        yield return null;

        m_atkSeq = DOTween.Sequence();
        // Three 0.3-unit jolts out and back along world X, 0.05 s each: 0.3 s in total with no net
        // displacement.
        for (int i = 0; i < 3; i++)
        {
            m_atkSeq.Append(transform.DOMoveX(0.3f, 0.05f).SetRelative());
            m_atkSeq.Append(transform.DOMoveX(-0.3f, 0.05f).SetRelative());
        }


        m_atkSeq.AppendInterval(0.15f); // 立ち上がって火吐くモーションに入る前の待機

        float rotateTime = 0.3f;
        m_atkSeq.AppendCallback(() =>
            {
                // Yaw toward the player: the unsigned angle from -X gets its sign from z, then 90
                // is subtracted; a player straight at -X gives 0 - 90 = -90, at +Z gives 90 - 90 =
                // 0, and at -Z gives -90 - 90 = -180.
                Vector3 distanceVec = m_targetPlayerCharaBase.transform.position - transform.position;
                var rot = Vector3.Angle(Vector3.left, distanceVec);
                rot = distanceVec.z < 0 ? -rot : rot;
                rot -= 90;

                transform.DORotate(new Vector3(0, rot, 0), rotateTime);
            }
        );

        // The rotation is a separate tween started by the callback, not nested in m_atkSeq, so
        // this interval holds the timeline until it ends, and killing m_atkSeq does not stop it.
        m_atkSeq.AppendInterval(rotateTime);

        float time = 1.0f;
        m_atkSeq.AppendCallback(() =>
            {
                Vector3 vec = transform.forward;
                // The same yaw formula, applied to the current facing, orients the fire-wave
                // effect.
                var rot = Vector3.Angle(Vector3.left, vec);
                rot = vec.z < 0 ? -rot : rot;
                rot -= 90;
                // The charge target is 15 units along the facing direction, with its height taken
                // from GameUtility.GetUptoDownPos plus 1.
                Vector3 endPos = transform.forward * 15 + transform.position;
                float downY = GameUtility.GetUptoDownPos(endPos, null, -10.0f);
                endPos = new Vector3(endPos.x, downY + 1, endPos.z);

                SetWeaponCollision(true);

                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.LION2, 1.0f, 0.5f);
                EffectManager.PlayEffectNew(this.gameObject, EffectManager.PARTICLE.FIRE_WAVE, this.transform.forward, new Vector3(0, rot, 0), false, null, 5f);
                GameUtility.ShakeCamera(time, 1);
                // A linear move over time (1 s), matching the following interval and the camera
                // shake.
                transform.DOMove(endPos, time).SetEase(Ease.Linear);
            }
        );

        m_atkSeq.AppendInterval(time);

        m_atkSeq.AppendCallback(() =>
            {
                SetAnimFlgDirect("Tossin", false);  // 終了モーション暗黙的に開始
            }
        );



        // Allows 0.2 s for the end motion before ResetActionToStay; the whole charge runs about
        // 0.3 + 0.15 + 0.3 + 1 + 0.2 = 1.95 s.
        m_atkSeq.AppendInterval(0.2f);

        m_atkSeq.AppendCallback(() =>
            {
                ResetActionToStay();
            }
        );

    }

    /// <summary>
    /// Same opening as the charge, but after turning it waits a further 0.5 s and spawns the
    /// fire-bird effect 5 units up without moving, for about 2.45 s in total.
    /// </summary>
    IEnumerator FireBird()
    {
        EndAnim();
        yield return null;
        SetAnimFlgDirect("FireBird", true);
        yield return null;
        m_atkSeq = DOTween.Sequence();
        for (int i = 0; i < 3; i++)
        {
            m_atkSeq.Append(transform.DOMoveX(0.3f, 0.05f).SetRelative());
            m_atkSeq.Append(transform.DOMoveX(-0.3f, 0.05f).SetRelative());
        }

        m_atkSeq.AppendInterval(0.15f); // 立ち上がって火吐くモーションに入る前の待機

        float rotateTime = 0.3f;
        m_atkSeq.AppendCallback(()=>
            {
                Vector3 distanceVec = m_targetPlayerCharaBase.transform.position - transform.position;
                var rot = Vector3.Angle(Vector3.left, distanceVec);
                rot = distanceVec.z < 0 ? -rot : rot;
                rot -= 90;

                transform.DORotate(new Vector3(0, rot, 0), rotateTime);
            }
        );

        m_atkSeq.AppendInterval(rotateTime);
        m_atkSeq.AppendInterval(0.5f);
        float time = 1.0f;
        m_atkSeq.AppendCallback(() =>
            {

                Vector3 vec = transform.forward;
                var rot = Vector3.Angle(Vector3.left, vec);
                rot = vec.z < 0 ? -rot : rot;
                rot -= 90;
                
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.HEAVY_ENEMY_ATK, 1.0f, 0.5f);
                EffectManager.PlayEffectNew(this.gameObject, EffectManager.PARTICLE.FIRE_BIRD, new Vector3(0, 5, 0), new Vector3(0, rot, 0), false, null, 0.8f);
                GameUtility.ShakeCamera(time, 1);
            }
        );

        m_atkSeq.AppendInterval(time);

        m_atkSeq.AppendCallback(() =>
            {
                SetAnimFlgDirect("FireBird", false);  // 終了モーション暗黙的に開始
            }
        );



        m_atkSeq.AppendInterval(0.2f);

        m_atkSeq.AppendCallback(() =>
            {
                ResetActionToStay();
            }
        );
    }

    IEnumerator StampAttack()
    {
        EndAnim();
        yield return null;
        SetAnimFlgDirect("Stamp", true);
        yield return null;
        // Unlike the other attacks, this one turns first, then holds 0.5 s before jolting.
        m_atkSeq = DOTween.Sequence();

        float rotateTime = 0.3f;
        m_atkSeq.AppendCallback(() =>
            {
                Vector3 distanceVec = m_targetPlayerCharaBase.transform.position - transform.position;
                var rot = Vector3.Angle(Vector3.left, distanceVec);
                rot = distanceVec.z < 0 ? -rot : rot;
                rot -= 90;

                transform.DORotate(new Vector3(0, rot, 0), rotateTime);
            }
        );


        m_atkSeq.AppendInterval(rotateTime);



        m_atkSeq.AppendInterval(0.5f); // キレて叫ぶところ

        for (int i = 0; i < 3; i++)
        {
            m_atkSeq.Append(transform.DOMoveX(0.3f, 0.05f).SetRelative());
            m_atkSeq.Append(transform.DOMoveX(-0.3f, 0.05f).SetRelative());
        }


        m_atkSeq.AppendInterval(0.15f);
        // Without SetRelative, DOMoveY moves the boss to world height -1 over 0.2 s before the
        // jump.
        m_atkSeq.Append(transform.DOMoveY(-1, 0.2f));



        float time = 0.9f;
        m_atkSeq.AppendCallback(()=>
            {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.LION2, 1.0f, 0.5f);

                // The landing point is the player position read when the callback runs, through
                // GetPlayer rather than m_targetPlayerCharaBase; one jump of height 10 over 0.9 s.
                Vector3 pos = GameCommonManager.GetInstance().GetPlayer().transform.position;
                transform.DOJump(pos, 10, 1, time).SetEase(Ease.Linear); // ジャンプして攻撃
            }
        );

        m_atkSeq.AppendInterval(time);

        // Runs on landing: camera shake, flag release, a ground effect 1 unit below the boss, and
        // the impact sound.
        m_atkSeq.AppendCallback(() =>
            {
                GameUtility.ShakeCamera(time, 0.6f);
                SetAnimFlgDirect("Stamp", false);  // 終了モーション暗黙的に開始

                EffectManager.PlayEffectNew(this.gameObject, EffectManager.PARTICLE.STAMP_EFFECT, new Vector3(0, -1, 0), new Vector3(0, 0, 0), false, null, 0.8f);
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.JIWARE, 1.0f, 0.7f);

            }
        );


        m_atkSeq.AppendInterval(0.2f);

        m_atkSeq.AppendCallback(() =>
            {
                ResetActionToStay();
            }
        );

    }

    /// <summary>
    /// Timeline: a 0.9 s wait, then a relative 360° spin over 1.2 s with InBack easing; the sound
    /// and weapon collision start 0.7 s into the spin, and the flag drops at 0.9 + 0.7 + 0.5 = 2.1
    /// s, when the spin ends.
    /// </summary>
    IEnumerator RollingAttack()
    {
        EndAnim();
        yield return null;

        SetAnimFlgDirect("RotateAttack", true);

        yield return null;

        m_atkSeq = DOTween.Sequence();

        m_atkSeq.AppendInterval(0.9f);


        float rotateTime = 1.2f;
        m_atkSeq.AppendCallback(()=>
            {
                transform.DOLocalRotate(new Vector3(0, 360, 0), rotateTime).SetRelative().SetEase(Ease.InBack); // 素振りしてぶん回す二種類

            }
        );

        m_atkSeq.AppendInterval(0.7f);

        m_atkSeq.AppendCallback(()=>
            {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.SWING, 1.0f, 0.5f);
                SetWeaponCollision(true);
            }
        );
 

        // rotateTime - 0.7 keeps the flag release aligned with the end of the spin if rotateTime
        // changes.
        m_atkSeq.AppendInterval(rotateTime - 0.7f);

        m_atkSeq.AppendCallback(() =>
            {
                SetAnimFlgDirect("RotateAttack", false);
            }
        );


        m_atkSeq.AppendInterval(0.2f);

        m_atkSeq.AppendCallback(() =>
            {
                ResetActionToStay();
            }
        );
    }


    IEnumerator StartCry()
    {
        // m_isPause stays true for the whole 3 s roar and is cleared at the end.
        m_isPause = true;
        SetAnimFlgDirect("isRoaring", true); // 叫びモーションに入る
        // Faces yaw 180, then drops to world height 0 over 0.8 s; the landing callback plays the
        // shake, the ground effect and the sound.
        transform.localEulerAngles = new Vector3(0, 180, 0);

        {
            // This sequence is local and not stored in m_atkSeq, so the kill in Update does not
            // reach it.
            Sequence seq = DOTween.Sequence();
            seq.Append(transform.DOMoveY(0, 0.8f).SetEase(Ease.Linear));
            seq.AppendCallback(() =>
                {
                    GameUtility.ShakeCamera(0.4f, 0.6f);
                    EffectManager.PlayEffectNew(this.gameObject, EffectManager.PARTICLE.STAMP_EFFECT, new Vector3(0, -1, 0), new Vector3(0, 0, 0), false, null, 0.8f);
                    GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.JIWARE, 1.0f, 0.7f);
                }
            );
        }

        // Two seconds after the drop begins, the cry and a 2 s shake start; the flag is released
        // one second later.
        yield return new WaitForSeconds(2.0f);

        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position,AudioManager.ID_SE.MONSTER_CRY,1.0f,0.5f);
        GameUtility.ShakeCamera(2,0.5f);
        yield return new WaitForSeconds(1.0f);
        SetAnimFlgDirect("isRoaring", false);  // 鳴きモーション終了

        m_isPause = false;
    }

}
