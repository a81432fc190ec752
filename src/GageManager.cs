/*
 * Holds the HP, stamina and tired gauges and derives the stamina drain speed from the tired gauge
 * fill, the game mode and the days passed. STAHeal applies a heal through the player's status and
 * adds the resulting rate to the stamina gauge. If stamina then ends above 0.8, it switches back
 * from BGM4 and stops the tired gauge's red flash. Any positive leftover stock goes to the food
 * manager. STAHeal reaches the gauges through GameCommonManager's m_gageManager rather than
 * through this instance.
 */
using UnityEngine;

/// <summary>
/// ゲーム内のゲージ周りの処理を行うスクリプト.
/// </summary>
public class GageManager : MonoBehaviour
{
    [SerializeField] private GageCtrl gage_hp = null;        //!< HPゲージ.
    [SerializeField] private GageCtrl gage_sta = null;       //!< スタミナゲージ.
    [SerializeField] private GageCtrl gage_tired = null;     //!< 疲労ゲージ.

    [SerializeField] private float STA_SUB_RATE;             //速度係数
    [SerializeField] private float HP_SUB_RATE;              //速度係数
    [SerializeField] public float RATE_BASE_TIRED_SUB;       //速度係数

    /// <summary>
    /// HPゲージを取得.
    /// </summary>
    /// <returns>HPゲージ.</returns>
    public GageCtrl GetHpGage() { return gage_hp; }

    /// <summary>
    /// スタミナゲージを取得.
    /// </summary>
    /// <returns>スタミナゲージ.</returns>
    public GageCtrl GetSTAGage() { return gage_sta; }

    /// <summary>
    /// 疲労ゲージを取得.
    /// </summary>
    /// <returns>疲労ゲージ.</returns>
    public GageCtrl GetTiredGage() { return gage_tired; }

    /// <summary>
    /// スタミナゲージの減少速度を取得.
    /// </summary>
    /// <returns>減少速度.</returns>
    public float GetSubSTARate()
    {
        float result = 1;

        //疲労度から
        float rate_tired = gage_tired.GetGageRate();
        
        // Base speed grows linearly with the tired rate, so a tired rate of 0.5 gives 0.5 * 8 +
        // 1.5 = 5.5 before scaling.
        result = rate_tired * 8f + 1.5f;

        //日付からスピードを決める
        if (GameCommonManager.s_gameMode == GameCommonManager.GAME_MODE.DAYS_LIMIT)
        {
            // In DAYS_LIMIT mode the days passed are ignored, and the speed is scaled by twice
            // STA_SUB_RATE and the master data factor instead.
            result *= STA_SUB_RATE * 2f * Network.s_masterData.subSTARate_scoreAttack;
        }
        else
        {
            // Days are capped at 20, so the day multiplier tops out at 3.0; for example, 5 days
            // gives 1.5.
            int cappedDays = Mathf.Min(GameCommonManager.GetInstance().m_passDay, 20);
            result *= STA_SUB_RATE * (1f + (cappedDays * 0.1f));
        }

        return result;
    }

    /// <summary>
    /// HPゲージの減少速度を取得.
    /// </summary>
    /// <returns>減少速度.</returns>
    public float GetSubHPRate() { return HP_SUB_RATE; }

    /// <summary>
    /// 赤フレーム演出が必要か.
    /// </summary>
    /// <returns>必要ならtrue.</returns>
    public bool IsNeedRedFlash() 
    {
        // True while stamina is at or below 80%, so only a heal that lifts it above 0.8 ends the
        // red state.
        return GetSTAGage().GetGageRate() <= 0.8f;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (GameCommonManager.GetInstance().IsGameOver()) return; //リザルト中なら何もしない

    }

    /// <summary>
    /// スタミナ回復.
    /// </summary>
    /// <param name="_value">回復させる値</param>
    public void STAHeal(float _value,bool _playEffect = true)
    {
        // Sleeping is enabled on every heal, before any gauge change.
        GameCommonManager.GetInstance().m_homeManager.m_canSleep = true;

        //ステータスから計算してもらう
        CharaStatus status = GameCommonManager.GetInstance().GetPlayer().status;
        // StaHeal gets the value truncated to int, while GetStaHealRate below gets the original
        // float.
        float stock = status.StaHeal((int)_value);

        //表示用に
        float realValue = status.GetStaHealRate(_value);

        //ゲージに反映する
        float result = GameCommonManager.GetInstance().m_gageManager.GetSTAGage().AddGageRate(realValue);

        //スタミナを赤くして点滅演出するか
        if (GameCommonManager.GetInstance().m_gageManager.IsNeedRedFlash() == false)
        {
            //点滅中だったらもとのBGMに戻す
            if(GameCommonManager.GetInstance().m_audioManager.GetPlayBGMID() == (int)AudioManager.ID_BGM.BGM4)
            {
                GameCommonManager.GetInstance().PlayBGMbyDay(AudioManager.ID_BGM.NUM);
            }
            //疲労ゲージが赤くなっていたらもとに戻す
            GameCommonManager.GetInstance().m_gageManager.GetTiredGage().StopRedImageFlash();
        }

        //ストックに加算
        if (0 < stock) GameCommonManager.GetInstance().m_foodManager.AddStock(stock);

        if (_playEffect)
        {
            //キュアエフェクト
            EffectManager.PlayCureEffect(GameCommonManager.GetInstance().GetPlayer().gameObject, 
                EffectManager.PARTICLE.HOLY_LIGHT_UPDOWN_GREEN_FAST);
        }
    }
}
