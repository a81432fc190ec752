using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// とあるゲージが丸いやつ
/// </summary>
public class CircleGage : MonoBehaviour
{
    [SerializeField]
    private Image circleImage = null;
    [SerializeField]
    public Text text;
    [SerializeField]
    private bool isCountUp = false;
    [SerializeField]
    private bool isLoop = false;
    [SerializeField]
    private bool isManual = false;
    [SerializeField]
    private int digit = 1;

    private float m_countTime; //現在時間
    private float m_maxTime; //Max時間

    private UnityEngine.Events.UnityAction m_settedAction = null;
    private bool m_isActive = false;



    /// <summary>
    /// 残り時間取得
    /// </summary>
    /// <returns></returns>

    public float GetRemainTime()
    {
        return m_countTime;
    }

    public void SetAction(UnityEngine.Events.UnityAction _var) { m_settedAction = _var; }

    public void Reset()
    {
        // Reset also clears the action, so SetAction must be called again afterwards.
        m_isActive = false;
        m_settedAction = null;
        m_maxTime = 0.0f;
        m_countTime = 0.0f;
        UpdateValue(0.0f);
    }

    // Use this for initialization
    private void Start()
    {
        if (null == circleImage)
        {
            Debug.Log("円ゲージスクリプトに必要なものがセットされていない(ゲージ表示しないなら問題ない)");
        }
    }

    // Update is called once per frame
    private void Update()
    {
        //アクティブじゃないときは無意味 (a looping gauge goes on past its end)
        if (!m_isActive && !isLoop)
        {
            return;
        }
        //ポーズ中なら無意味
        if (GameCommonManager.GetInstance().IsGamePause())
        {
            return;
        }
        // A zero max means the gauge was never set; SetMax starts it.
        if (m_maxTime <= 0.0f)
        {
            return;
        }
        //勝手に動かさない
        if (isManual)
        {
            return;
        }
        if (isCountUp ? m_maxTime <= m_countTime : m_countTime <= 0.0f)
        {
            if (true == isLoop)
            {
                m_countTime = isCountUp ? 0.0f : m_maxTime;
            }
            else
            {
                return;
            }
        }
        //時間計測
        m_countTime += isCountUp ? Time.deltaTime : -Time.deltaTime;

        UpdateValue(m_countTime);
    }

    /// <summary>
    /// ゲージの値を設定
    /// </summary>
    /// <param name="_value"></param>
    public void UpdateValue(float _value)
    {
        if (false == m_isActive && false == isLoop)
        {
            return;
        }

        if (null != circleImage)
        {
            // Fill is the remaining fraction: 3 of 10 s gives 0.3.
            circleImage.fillAmount = _value / m_maxTime;
        }
        if(null != text)
        {
           // Shows m_countTime, not _value, with digit decimals: digit 1 shows 2.46 as 2.5.
           text.text = m_countTime.ToString("f" + digit.ToString());
        }

        // Once the end is reached the action runs and the gauge stops, so it fires once per
        // SetMax; a looping gauge starts over in Update and fires at each end.
        bool endCheck = isCountUp ? m_maxTime <= _value : _value <= 0.0f;
        if (endCheck)
        {
            if (m_settedAction != null)
            {
                m_settedAction();
            }

            m_isActive = false;
        }
    }

    /// <summary>
    /// ゲージ最大値セット
    /// </summary>
    /// <param name="_maxTime"></param>
    public void SetMax(float _maxTime)
    {
        // Calling this again restarts the count, and the set action is kept.
        m_maxTime = _maxTime;
        m_countTime = isCountUp ? 0.0f : _maxTime;
        m_isActive = true;
    }
}
