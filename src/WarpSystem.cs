using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class WarpSystem : MonoBehaviour
{
    /// <summary>
    /// ワープ先の方向
    /// </summary>
    private enum DIR_WARP_SYSTEM
    {
        UP = 0,
        LEFT,
        RIGHT,
        DOWN
    }

    /// <summary>
    /// Shared by all pads, so only one super dash or return trip runs at a time.
    /// </summary>
    public static bool s_isMoving = false;

    /// <summary>
    /// ワープ装置が隣接しているかどうか
    /// </summary>
    [SerializeField]
    private bool m_isNear = false;

    [SerializeField]
    private DIR_WARP_SYSTEM m_dir = DIR_WARP_SYSTEM.LEFT;

    /// <summary>
    /// この装置がある島のID
    /// </summary>
    public int m_islandID = -1;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// ワープ装置に乗ったら
    /// </summary>
    /// <param name="other"></param>
    public void OnTriggerEnter(Collider other)
    {
        // プレイヤー意外は無視
        if (other.tag != TagNameManager.TAG.PLAYER)
        {
            return;
        }

        // このパネルを現在のワープパネルに登録
        GameCommonManager.GetInstance().m_nowWarpSystem = this;

        // 繋がる島が存在するなら
        if (GameCommonManager.GetInstance().m_nowWarpSystem.IsConnectIsland())
        {
            // ボスフィールドはスーパーダッシュ出来ない
            if (GameCommonManager.GetInstance().m_nowScene == GameCommonManager.NOW_SCENE.BOSS)
            {
                // On the boss field no button is shown at all, although this pad is still
                // registered as the current one.
                return;
            }

            // スーパーダッシュボタンを起動
            GameCommonManager.GetInstance().GetButtonManager().ActiveDashBtn((int)ButtonManager.DASH_BTN_STATE.SUPER);
        }
        else // 島が無いなら
        {
            // 帰還ボタンを起動
            GameCommonManager.GetInstance().GetButtonManager().ActiveDashBtn((int)ButtonManager.DASH_BTN_STATE.HOME);
        }
    }

    /// <summary>
    /// ワープ装置から降りたら
    /// </summary>
    /// <param name="other"></param>
    public void OnTriggerExit(Collider other)
    {
        // プレイヤー意外は無視
        if (other.tag != TagNameManager.TAG.PLAYER)
        {
            return;
        }

        // ワープ装置情報を解除
        GameCommonManager.GetInstance().m_nowWarpSystem = null;

        // スーパーダッシュボタンを停止
        GameCommonManager.GetInstance().GetButtonManager().DeactiveDashBtn((int)ButtonManager.DASH_BTN_STATE.SUPER);
        // Both buttons are hidden because either may have been shown on entry.
        GameCommonManager.GetInstance().GetButtonManager().DeactiveDashBtn((int)ButtonManager.DASH_BTN_STATE.HOME);
    }

    /// <summary>
    /// 移動開始
    /// </summary>
    public void Move()
    {
        // The coroutine runs on this pad's component, so disabling the pad stops the dash partway.
        StartCoroutine(MoveCol());
    }

    /// <summary>
    /// 移動コルーチン
    /// </summary>
    /// <returns></returns>
    private IEnumerator MoveCol()
    {
        // 移動中なら無視
        if (s_isMoving)
        {
            yield break;
        }

        // プレイヤー情報を取得してステートが　RUN　か　IDLE　なら
        CharaBase player = GameCommonManager.GetInstance().GetPlayer();
        // Dash is refused unless the player is running or idle, so other states are not cut off
        // mid-action.
        if (player.IsRunOrIdle() == false)
        {
            yield break;
        }

        // 向く方向を決める
        float rotate = 0.0f;
        switch (m_dir)
        {
            case DIR_WARP_SYSTEM.LEFT:
                rotate = -90.0f;
                break;
            case DIR_WARP_SYSTEM.RIGHT:
                rotate = 90.0f;
                break;
            case DIR_WARP_SYSTEM.UP:
                rotate = 0.0f;
                break;
            case DIR_WARP_SYSTEM.DOWN:
                // Facing angles are Y rotations in degrees; UP is 0 and DOWN faces the opposite
                // way.
                rotate = 180;
                break;
        }

        // 音を鳴らす
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position,
            AudioManager.ID_SE.DASH_SUPER);

        // 動いている間dash出来ないように
        s_isMoving = true;

        // スーパーダッシュのフラグを建てる
        GameCommonManager.GetInstance().GetPlayer().SuperDash(false);

        // プレイヤーを向く方向に向かせる
        player.transform.eulerAngles = new Vector3(0.0f, rotate, 0.0f);


        // 移動予定時間
        float moveTime = 1.0f;

        // Dotween で移動
        player.transform.DOMove(player.transform.forward * 30.0f, moveTime)
            .SetRelative(true)
            .SetEase(Ease.Linear);

        // 移動し終えるまで待つ
        yield return new WaitForSeconds(moveTime);


        // スーパーダッシュ終了
        GameCommonManager.GetInstance().GetPlayer().SuperDash(true);
        // Cleared only after the full wait; the static flag blocks both dash kinds on every pad
        // until then.
        s_isMoving = false;
    }


    /// <summary>
    /// どの島にもワープ装置が無かった時の緊急帰還
    /// </summary>
    public void WarpToHome()
    {
        StartCoroutine(WarpToHomeCol());
    }

    /// <summary>
    /// 緊急帰還コルーチン
    /// </summary>
    /// <returns></returns>
    private IEnumerator WarpToHomeCol()
    {
        // 移動中なら無視
        if (s_isMoving)
        {
            yield break;
        }

        // プレイヤー情報を取得してステートが　RUN　か　IDLE　なら
        CharaBase player = GameCommonManager.GetInstance().GetPlayer();
        if (player.IsRunOrIdle() == false)
        {
            yield break;
        }

        // 動いている間dash出来ないように
        s_isMoving = true;

        // プレイヤーの開始位置
        Vector3 startPos = player.transform.position;


        // 竜巻のエフェクトを再生
        float tornadoTime = 2.0f;
        // The tornado lasts 2 seconds, longer than the 1.6-second hover, so it still plays as the
        // jump starts.
        EffectManager.PlayEffectNew(
            player.gameObject,
            EffectManager.PARTICLE.TORNADO,
            new Vector3(1.0f, 4.0f, 0.0f),
            null,
            false,
            new Vector3(1.5f, 3.0f, 1.5f),
            tornadoTime);

        // 操作禁止
        player.SetSetti(false);
        // LongJump is called again before the final jump toward the home island.
        GameCommonManager.GetInstance().GetPlayer().LongJump();

        // 竜巻エフェクト中ふわふわさせる
        float fuwafuwaTime = tornadoTime - 0.4f;
        // Spins forever (-1 loops) during the hover; only the DOKill at the end stops it.
        player.transform.DORotate(new Vector3(0.0f, 360.0f, 0.0f), fuwafuwaTime, RotateMode.FastBeyond360)
            .SetRelative(true)
            .SetLoops(-1)
            .SetEase(Ease.Linear);

        // 竜巻の音
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position,
            AudioManager.ID_SE.WIND);

        // ふわふわ上下移動Sequence
        Sequence fuwaSeq = DOTween.Sequence();
        // Two up/down cycles of 0.4 + 0.4 s take 1.6 s, matching fuwafuwaTime (2.0 - 0.4) so the
        // bob ends as the wait ends.
        for (int i = 0; i < 2; i++)
        {
            fuwaSeq.Append(
                player.transform.DOMove(startPos + new Vector3(0.0f, 5.0f, 0.0f), 0.4f));
            fuwaSeq.Append(
                player.transform.DOMove(startPos + new Vector3(0.0f, 3.0f, 0.0f), 0.4f));
        }

        // ふわふわ終了まで待つ
        yield return new WaitForSeconds(fuwafuwaTime);


        // 帰還する島の座標
        GameObject HomeIslandCenterObj = GameCommonManager.GetInstance().m_islandManager.GetIsland(OpeningScene.IDX_START_ISLAND).GetCenterObj();

        // ポータルの位置
        Vector3 centerPos = HomeIslandCenterObj.transform.position - new Vector3(6.0f, 0, 0);

        // 高ジャンプ
        GameCommonManager.GetInstance().GetPlayer().LongJump();


        // ゴール地点
        Vector3 goalPos = new Vector3(0, 3, 0) + centerPos;

        // プレイヤーとゴール地点との距離（jump内で2乗してるからルートを）
        float dirSqrt = Vector3.Distance(goalPos, player.transform.position);

        // 移動時間の計算
        const float JUMP_POWER = 40.0f;
        // Travel time scales with straight-line distance at 40 units per second, e.g. 80 units
        // away gives a 2-second jump.
        float jumpTime = dirSqrt / JUMP_POWER;

        // ゴールに着くまでぐるぐる回って, Jump移動
        player.transform.DORotate(new Vector3(0.0f, 180.0f, 0.0f), 0.1f, RotateMode.FastBeyond360)
            .SetRelative(true)
            .SetLoops(-1)
            .SetEase(Ease.Linear);

        // One jump of height 40 over jumpTime; the wait below uses the same jumpTime so control
        // returns as the player lands.
        player.transform.DOJump(goalPos, JUMP_POWER, 1, jumpTime)
            .SetEase(Ease.Linear);

        // スーパーダッシュの音を鳴らす
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position,
            AudioManager.ID_SE.DASH_SUPER);

        // 移動が終わるまで待つ
        yield return new WaitForSeconds(jumpTime);

        // 操作禁止解除
        player.SetSetti(true);

        // エフェクトのtransform重複を防ぐため消す
        player.transform.DOKill();

        // spuerdash解除
        s_isMoving = false;
    }

    /// <summary>
    /// ワープ先の島が存在しているかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsConnectIsland()
    {
        // ふれている島のリストが存在しているのでtrue
        if (m_isNear == true)
        {
            // A set near flag skips the grid arithmetic and the island lookup entirely.
            return true;
        }

        // 仮でIDを保存
        int tmpConID = -1;

        // ワープ先の方向に見合う島のIDを探す
        switch (m_dir)
        {
            case DIR_WARP_SYSTEM.DOWN:
                // IslandManager.CreateIsland puts id+5 one row toward -Z and id+1 toward +X, and
                // MoveCol dashes UP toward +Z and LEFT toward -X: DOWN is id+5, UP id-5.
                // UP and DOWN step a whole row of 5; results outside 0–24 are cleared to -1 below,
                // e.g. 22 + 5 = 27.
                tmpConID = m_islandID + MiniWorldMap.NUM_ISLAND_LINE;
                break;

            case DIR_WARP_SYSTEM.UP:
                tmpConID = m_islandID - MiniWorldMap.NUM_ISLAND_LINE;
                break;

            case DIR_WARP_SYSTEM.RIGHT:
                // IDs form a 5-wide grid (0–24); RIGHT is id+1, so an id whose next value is a
                // multiple of 5 sits on the row's edge and has no neighbour, e.g. 9 → 10 is
                // rejected.
                tmpConID = (m_islandID + 1) % MiniWorldMap.NUM_ISLAND_LINE == 0 ? -1 : m_islandID + 1;
                break;

            case DIR_WARP_SYSTEM.LEFT:
                // LEFT is id-1; ids that are multiples of 5 start a row, so 10 → 9 would wrap
                // onto the previous row and is rejected.
                tmpConID = m_islandID % MiniWorldMap.NUM_ISLAND_LINE == 0 ? -1 : m_islandID - 1;
                break;
        }

        // IDチェック
        tmpConID = Network.NUM_ISLAND <= tmpConID ? -1 : tmpConID;
        tmpConID = tmpConID < 0 ? -1 : tmpConID;

        // 島が存在していないならfalse
        if (tmpConID == -1)
        {
            return false;
        }

        // trueかfalseを返す
        return GameCommonManager.GetInstance().m_islandManager.GetIsland(tmpConID) != null;
    }

}
