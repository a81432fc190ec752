/*
 * Holds the food stock, capped at 2.0, and shows it as a gauge of the fractional part plus
 * one-decimal text that bounces near whole numbers. m_oldStockNum caches the shown value so the
 * text is rewritten only when it changes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FoodManager : MonoBehaviour
{
    private const float MAX_NUM_STOCK = 2.0f;

    [SerializeField]
    private Text text_stockNum;
    [SerializeField]
    private CircleGage m_circleGage;

    /// <summary>
    /// 現在保持している食料
    /// </summary>
    public float m_stockNumFloat { get; set; }
    private float m_oldStockNum;

    private bool effectFlg;

    // Use this for initialization
    void Start()
    {
        m_circleGage.SetMax(1.0f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void AddStock(float _value)
    {
        m_stockNumFloat += _value;

        if(MAX_NUM_STOCK < m_stockNumFloat)
        {
            m_stockNumFloat = MAX_NUM_STOCK;
            GameUtility.ShowPopupNoneBtnAtConstPos((int)GameCommonManager.ID_PLATE_SIZE.SIZE_3, GameUtility.SearchNormalText((int)GameCommonManager.ID_FIELD_TEXT.TEXT_86), 3);
        }
        UpdateGageAndText();
    }

    /// <summary>
    /// パーセントで指定して食料を引く
    /// </summary>
    /// <param name="_per"></param>
    public bool SubStockPer(float _per)
    {
        // When the stock is short, it is left unchanged: the text is forced to 0 and false is
        // returned, with no gauge refresh.
        if(m_stockNumFloat < _per)
        {
            text_stockNum.text = "0";
            m_oldStockNum = 0;
            return false;
        }
        else
        {
            m_stockNumFloat -= _per;
            UpdateGageAndText();
            return true;
        }
    }

    /// <summary>
    /// ゲージと画像の更新
    /// </summary>
    private void UpdateGageAndText()
    {
        // A stock of 1.3 fills the gauge to 0.3.
        float gageValue = m_stockNumFloat % 1.0f;
        m_circleGage.UpdateValue(gageValue);

        // The shown value is stock + 0.1 (0.0 for a stock at or below zero), capped at 2.0, so a
        // stock of 1.0 shows 1.1 and 2.0 shows 2.0.
        float baseValue = 0;
        if(m_stockNumFloat <= 0.0f)
        {
            baseValue = 0.9f;
        }
        else
        {
            baseValue = m_stockNumFloat + 1.0f;
        }

        //値をかせて切り下げを行う
        float updateValue = ((baseValue) + 0.1f) - 1.0f;
        updateValue = MAX_NUM_STOCK < updateValue ? MAX_NUM_STOCK : updateValue;

        if(m_oldStockNum != updateValue)
        {
            m_oldStockNum = updateValue;
            text_stockNum.text = updateValue.ToString("f1");
        }

        // Fires when the shown value is just past a whole number, e.g. stock 0.95 shows 1.05.
        // Resetting m_oldStockNum forces the next text rewrite, and effectFlg blocks repeats for 3
        // seconds.
        if (!effectFlg && updateValue % 1.0f < 0.1f)
        {
            GameUtility.Boyon(text_stockNum.gameObject, 0.2f, 2.0f, 1.0f);
            m_oldStockNum = (int)baseValue;
            effectFlg = true;
            DOTween.Sequence().
                AppendInterval(3.0f).
                AppendCallback(()=>
                {
                    effectFlg = false;
                });
        }
    }

    public void ClearFoodStock()
    {
        m_stockNumFloat = 0.0f;
        m_oldStockNum = 0.0f;
        UpdateGageAndText();
    }
}
