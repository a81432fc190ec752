/*
 * Runs the crafting panel where two items are placed and merged. The panel slides in and out with
 * DOTween tweens, shows each placed slot's image, potential text and level, and after a merge
 * shows the result item and its potentials on a row of toggles the player can tick. Click handlers
 * forward to the shared CraftManager through the GameCommonManager singleton and play a sound
 * effect. The public Update, Show and Reset methods refresh the view from the manager's merge item
 * list or from the data passed in. m_isSettedItem records which slots are filled, and Start must
 * run first because it caches the manager and item layer and registers the toggle listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

// 錬金釜レイヤー.
public class CraftLayer : MonoBehaviour
{
    [SerializeField]
    private Text m_explainText = null;

    /// <summary>
    /// Cached in Start, so OnClick_putItem, OnClick_cancelPut, UpdateCraftTexture and
    /// UpdatePotentialText depend on Start having run; the merge handlers read the singleton
    /// directly instead.
    /// </summary>
    private CraftManager m_craftManager = null;
    private ItemLayer m_itemLayer = null;
    /// <summary>
    /// One display object per slot; m_potentialText and m_levelText are parallel arrays indexed by
    /// the same slot number.
    /// </summary>
    [SerializeField]
    private GameObject[] m_craftItemObj = null;
    [SerializeField]
    private Text[] m_potentialText = null;
    [SerializeField]
    private Text[] m_levelText = null;

    /// <summary>
    /// Each toggle needs child objects named "Label" and "Text_value" with Text components, which
    /// ShowMargePotentialText and ResetMargePotentialText look up by name.
    /// </summary>
    [SerializeField]
    private Toggle[] m_toggle = null;

    [SerializeField]
    private Text m_margeLevelText = null;
    [SerializeField]
    private Image m_margeImage = null;
    [SerializeField]
    private Text m_margeName = null;
    [SerializeField]
    private GameObject m_margeItemObj = null;

    [SerializeField]
    public GameObject m_explainButton = null;
    [SerializeField]
    private GameObject m_upexpText = null;

    /// <summary>
    /// One flag per slot, sized by CraftManager.MAX_MARGE_NUM; UpdateCraftTexture sets a flag, and
    /// cancelling or ResetLayer clears it.
    /// </summary>
    private bool[] m_isSettedItem = new bool[CraftManager.MAX_MARGE_NUM];

    [SerializeField]
    private GameObject m_mergeRouletteButton = null;
    [SerializeField]
    private GameObject m_mergeRandButton = null;
    [SerializeField]
    public GameObject m_mergeAllButton = null;
    [SerializeField]
    private GameObject m_addButton = null;

    // 有効表示状態か.
    public bool m_isEnable { get; private set; } = false;

    public bool[] GetSettedPosList()
    {
        // Returns the array itself rather than a copy, so callers see live state and any change
        // they make alters this layer's flags.
        return m_isSettedItem;
    }

    private void Start()
    {
        m_craftManager = GameCommonManager.GetInstance().m_craftManager;
        m_itemLayer = GameCommonManager.GetInstance().GetItemLayer();

        // トグルのラムダ処理.
        foreach ( var toggle in m_toggle )
        {
            // The foreach variable is a fresh variable on each pass, so each listener passes its
            // own toggle; the isOn argument is ignored because ToggleValueChanged reads the toggle
            // directly.
            toggle.onValueChanged.AddListener(
                (bool isOn) => 
                {
                    ToggleValueChanged( toggle );
                }
                );
        }
    }

    private void Update()
    {
    }

    // 表示開始.
    public void Open()
    {
        foreach ( var t in m_toggle )
        {
            // Each assignment fires onValueChanged, which returns at once for a toggle turned off.
            t.isOn = false;
        }

        // Starts the panel at x = -1000 and tweens it to 0 over 0.25 s, keeping y and z.
        transform.localPosition = new Vector3( -1000, transform.localPosition.y, transform.localPosition.z );
        transform.DOLocalMoveX( 0, 0.25f ).SetEase( Ease.Linear );
        gameObject.SetActive(true);
        m_isEnable = true;
    }

    // ボタン調整.
    public void ResetButtons()
    {
        m_mergeRouletteButton.SetActive(false);
        m_mergeRandButton.SetActive(false);

        // The add button bounces only when an item layer exists and has at least one item node;
        // otherwise the add and explain buttons are hidden.
        if ( null != GameCommonManager.GetInstance().GetItemLayer() && 0 < GameCommonManager.GetInstance().GetItemLayer().GetItemNodeListCount() )
        {
            // ボヨヨン.
            GameUtility.Boyon( m_addButton, 0.2f, 1.1f, 0.9f, 0.0f, 0.9f );
        }
        else
        {
            m_addButton.SetActive( false );
            m_explainButton.SetActive( false );
        }
    }

    // 終了処理.
    public void Close( bool _isResetAll = true)
    {
        // Slides out to x = -1000 over 0.6 s; deactivation and resets wait for the tween's
        // callback, while m_isEnable turns false immediately. Passing false keeps the placed items
        // and texts.
        var seq = DOTween.Sequence();
        seq.Append(transform.DOLocalMoveX(-1000f, 0.6f).SetEase(Ease.OutBack));
        seq.AppendCallback(() =>
        {
            gameObject.SetActive(false);

            if (_isResetAll)
            {
                // Resets through the singleton's craft layer reference rather than through this
                // instance.
                GameCommonManager.GetInstance().GetCraftLayer().ResetLayer();
                GameCommonManager.GetInstance().m_craftManager.ResetMargeItem();
            }
        });

        m_isEnable = false;
    }

    // アイテム詳細表示.
    private void ShowItemDetail( Item _item )
    {
        Debug.Log( "詳細表示" + _item.m_explainText );
        // The holy sword type shows its own sword text; every other type shows its normal
        // explanation.
        m_explainText.text = (_item.m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001) ? _item.m_swordExplainText : _item.m_explainText;
    }

    // アイテムを配置する. 
    public void OnClick_putItem()
    {
        // Places the item currently selected in the item layer; the sound plays whatever PutItem
        // does.
        m_craftManager.PutItem(m_itemLayer.m_selectItem);

        // SE.
        GameCommonManager.GetInstance().m_audioManager.PlaySE(
            GameCommonManager.GetInstance().GetMainCamera().transform.position,
            AudioManager.ID_SE.MENU_OK,
            1.0f, 0.5f);
    }
    // 配置したアイテムを取り消す.
    public void OnClick_cancelPut1()
    {
        OnClick_cancelPut(0);
    }
    public void OnClick_cancelPut2()
    {
        OnClick_cancelPut(1);
    }
    private void OnClick_cancelPut( int _pos )
    {
        // An empty slot is a no-op with no sound.
        if( m_isSettedItem[_pos] == false ){
            return;
        }

        // フラグを下ろす.
        m_isSettedItem[_pos] = false;

        // Titleと画像を初期化する.
        GameUtility.ResetItemTexAndName(m_craftItemObj[_pos]);
        // The merge result display is cleared along with the cancelled slot's display.
        GameUtility.ResetItemTexAndName(m_margeItemObj);

        // 経験値+Textを削除.
        m_upexpText.SetActive(false);

        // 配置アイテム削除.
        m_craftManager.RemoveItem(_pos);

        // 錬金後の説明Textを初期化する.
        ResetMargePotentialText();

        // ボタンプルプル.
        GameUtility.Shun(m_mergeRouletteButton, 0.1f, 0.7f, true);
        // The merge buttons get the Shun effect and the add button the Boyon effect, the reverse
        // of ShowMergeButtons.
        GameUtility.Shun(m_mergeRandButton, 0.1f, 0.7f, true);
        // ボタンボヨヨン.
        GameUtility.Boyon(m_addButton, 0.2f, 1.1f, 0.9f, 0.0f, 0.9f);

        // SE.
        GameCommonManager.GetInstance().m_audioManager.PlaySE(
            GameCommonManager.GetInstance().GetMainCamera().transform.position,
            AudioManager.ID_SE.MENU_CANCEL,
            1.0f, 0.5f);

        // どちらのアイテムも選択しなかったら.

        if ( false == m_isSettedItem[0] && false == m_isSettedItem[1] )
        {
            // 錬金ボタンボヨヨン.
            GameUtility.Boyon( GameCommonManager.GetInstance().GetCraftLayer().m_mergeAllButton, 0.2f, 1.1f, 0.9f, 0.0f, 0.9f );
        }
    }

    // 錬金ボタン押下処理.
    public void OnClickMerge( bool _isRoulette )
    {
        // true comes from the roulette merge button, false from the random one; the flag is passed
        // through unchanged.
        GameCommonManager.GetInstance().m_craftManager.MeargeItem(_isRoulette);

        // SE.
        GameCommonManager.GetInstance().m_audioManager.PlaySE(
            GameCommonManager.GetInstance().GetMainCamera().transform.position,
            AudioManager.ID_SE.MENU_OK,
            1.0f, 0.5f);
    }

    public void OnClickMergeAll()
    {
        GameCommonManager.GetInstance().m_craftManager.MergAll();

        // SE.
        GameCommonManager.GetInstance().m_audioManager.PlaySE(
            GameCommonManager.GetInstance().GetMainCamera().transform.position,
            AudioManager.ID_SE.MENU_OK,
            1.0f, 0.5f);
    }

    // 配置画像を更新する.
    public void UpdateCraftTexture( int _pos )
    {
        // Slot numbers past the display objects are ignored.
        if( m_craftItemObj.Length <= _pos)
        {
            return;
        }

        var go = m_craftItemObj[_pos];

        // Reads the item at the same index from the manager's list, so that list must already hold
        // an item for this slot. The flag is set only after the display is updated.
        var item = m_craftManager.GetMargeItemList()[_pos];

        // 画像とテキストを更新する.
        GameUtility.UpdateItemTexAndName(go, item);

        // フラグを入れる.
        m_isSettedItem[_pos] = true;
    }
    // 配置許性格を更新する.
    public void UpdatePotentialText(int _pos)
    {
        if (m_craftItemObj.Length <= _pos)
        {
            return;
        }

        // Out-of-range slots were already rejected above.
        var item = m_craftManager.GetMargeItemList()[_pos];

        m_potentialText[_pos].text = item.GetPotentialText();

        // A level of 3 shows as "Lv.3".
        m_levelText[_pos].text = "Lv." + item.m_level;
    }
    public void ResetPotentialText()
    {
        // The loop runs over m_potentialText, so m_levelText must be at least as long.
        for (int i = 0; i < m_potentialText.Length; ++i)
        {
            m_potentialText[i].text = string.Empty;
            m_levelText[i].text = string.Empty;
        }
    }

    // 表示リセット.
    public void ResetLayer()
    {
        // アイテム画像とテキストをリセット.
        for (int i=0;i< m_craftItemObj.Length;++i)
        {
            // Clears images, names, flags and texts, but leaves the toggles' ticked state, which
            // Open clears.
            GameUtility.ResetItemTexAndName(m_craftItemObj[i]);
        }

        // 配置アイテムのフラグをリセット.
        for( int i=0;i< m_isSettedItem.Length;++i)
        {
            m_isSettedItem[i] = false;
        }

        // 配置アイテムの属性名を初期化.
        ResetPotentialText();

        // 錬金完了テキスト初期化.
        ResetMargePotentialText();

        // 錬金完了画像初期化.
        GameUtility.ResetItemTexAndName(m_margeItemObj);

        // 経験値+テキストを削除.
        m_upexpText.SetActive(false);

    }

    // 錬金コンプリート. 潜在属性表示.
    public void ShowMargePotentialText( Dictionary<string, string> _potentialText, int _level )
    {
        // cnt is the next toggle to fill. With five dictionary entries and three toggles, only the
        // first three entries in enumeration order are shown, and toggles past the entry count
        // keep their old text.
        var cnt = 0;

        foreach ( var potential in _potentialText )
        {
            if( m_toggle.Length <= cnt ) { break; }

            Text label = m_toggle[cnt].transform.Find( "Label" ).GetComponent<Text>();
            Text value = m_toggle[cnt].transform.Find( "Text_value" ).GetComponent<Text>();

            cnt++;

            // The key is turned into a display label through Item.m_potentioalTexts; the value is
            // shown as given.
            label.text = Item.m_potentioalTexts[ potential.Key ];
            value.text = potential.Value;
        }
    }

    // 錬金コンプリート画像設定.
    public void ShowMargeTextAndImage( Item _itemInfo, bool _showQuestion = false )
    {
        // アイテム情報を渡し、画像とテキストを更新する.
        GameUtility.UpdateItemTexAndName(m_margeItemObj, _itemInfo, m_margeName, m_margeLevelText, m_margeImage, _showQuestion);

        // This experience-gain text is hidden again by cancelling or by ResetLayer.
        m_upexpText.SetActive(true);
    }
    // 錬金後の説明Textを初期化する.
    public void ResetMargePotentialText()
    {
        // Clears only the texts; ticked states are left as they are.
        foreach( var toggle in m_toggle )
        {
          Text label = toggle.transform.Find( "Label" ).GetComponent<Text>();
          Text value = toggle.transform.Find( "Text_value" ).GetComponent<Text>();

          label.text = string.Empty;
          value.text = string.Empty;
        }
    }

    // トグルが選択されてる番号を返す.
    public List<int> GetCheckedTogleIdx()
    {
        // Indices come back in ascending order; for example, toggles 0 and 2 ticked gives [0, 2],
        // and nothing ticked gives an empty list.
        var list = new List<int>();

        for (int i = 0; i < m_toggle.Length; ++i)
        {
            if (m_toggle[i].isOn)
            {
                list.Add(i);
            }
        }

        return list;
    }

    // 選択状態のトグルを監視する.
    private void ToggleValueChanged(Toggle change)
    {
        // 選択したのでは無い場合.

        if (false == change.isOn)
        {
            // Only turning a toggle on is checked; turning it off is always allowed.
            return;
        }

        // 選択したトグルが、選択可能数を超えてる場合は取り消す.

        if (GameCommonManager.GetInstance().m_craftManager.GetPreMargeItemInfo().m_level < CheckToggleOnCnt() )
        {
            // The limit is the pre-merge item's level, and the count already includes this toggle.
            // At level 2, ticking a third toggle gives 3 > 2, so it is unticked again; that fires
            // another event, which returns early.
            change.isOn = false;
        }
    }

    // トグルのON,OFFのカウントを返す.
    public int CheckToggleOnCnt()
    {
        // Counts every toggle currently on.
        var cnt = 0;

        foreach (var toggle in m_toggle)
        {
            if (toggle.isOn)
            {
                cnt++;
            }
        }

        return cnt;
    }

    // 説明文字ボタン押下.
    public void OnClick_inputExplain()
    {
        // This sound plays at the main canvas position, not at the main camera as in the other
        // handlers.
        GameCommonManager.GetInstance().m_audioManager.PlaySE(
            GameCommonManager.GetInstance().m_mainCanvas.transform.position,
            AudioManager.ID_SE.MENU_OK,
            1.0f, 0.5f);

        // 錬金決定遷移.
        GameCommonManager.GetInstance().StartCoroutine( ShowInputExpLayerCol() );
    }

    // 説明レイヤーを表示.
    private IEnumerator ShowInputExpLayerCol()
    {
        // Both layers close without resetting, so placed items survive. The coroutine runs on
        // GameCommonManager because this object is deactivated when its close tween ends, and a
        // coroutine started on it would then stop.
        GameCommonManager.GetInstance().CloseItemLayer(false);
        GameCommonManager.GetInstance().CloseCraftLayer(false);

        // 錬金決定遷移.
        yield return GameCommonManager.GetInstance().m_craftManager.ShowCompCraftLayer(
                            GameCommonManager.GetInstance().GetItemLayer().m_selectItem,
                null, null);

        // Reopens the craft layer and then the item layer once ShowCompCraftLayer has finished.
        GameCommonManager.GetInstance().OpenCraftLayer();
        GameCommonManager.GetInstance().OpenItemLayer();
    }

    // ボタンを表示.
    public void ShowMergeButtons()
    {
        // ボタンボヨヨン.
        GameUtility.Boyon( m_mergeRandButton, 0.2f, 1.1f, 0.9f, 0.0f, 0.9f );
        GameUtility.Boyon( m_mergeRouletteButton, 0.2f, 1.1f, 0.9f, 0.0f, 0.9f );

        // Reverses the button states set when a slot is cancelled.
        GameUtility.Shun( m_addButton, 0.1f, 0.7f, true);
    }
}
