/*
 * Shows the player's owned items as a list of cards with a detail pane, and builds a separate
 * static item popup. Open sorts the owned items and puts weapons first, then makes one card per
 * item except HOME_MEATS and selects one of them. The selected card is the one named by the craft
 * manager's m_margedItemId, or else the first card. Clicking a card selects it, and clicking the
 * already selected card passes it to the craft manager's PutItem. Open only appends to
 * m_itemNodeList, so ResetData, which Close calls, must run before the next Open to avoid
 * duplicate cards. The popup's OK and NG buttons set the static m_is_btn_down flags, which
 * ResetData clears.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI;
using System;

/*
** アイテムレイヤー
*/
public class ItemLayer : MonoBehaviour
{
    // ↓エディタ上で設定
    [SerializeField]
    private GameObject m_itemNodeParent;
    [SerializeField]
    private Text m_explainText;
    [SerializeField]
    private Text m_potentialText;
    [SerializeField]
    private Text m_nameText;
    [SerializeField]
    private Button m_equipButton;
    [SerializeField]
    private GameObject m_blackBGObj;
    [SerializeField]
    public GameObject m_itemRecipeLayer;
    // ↑エディタ上で設定

    private List<GameObject> m_itemNodeList = new List<GameObject>();
    // 何回アイテムレイヤが表示されるか
    private uint openNum = 0;

    /// <summary>
    /// True from the point in Open where the layer is shown, including when Open returns early for
    /// a missing prefab, until ResetData sets it false.
    /// </summary>
    public bool m_isEnable { get; private set; }
    /// <summary>
    /// Holds the Item component of a card, which is a copy made by Clone, not the manager's owned
    /// Item; SelectItem compares it by reference to detect a second click.
    /// </summary>
    public Item m_selectItem { get; private set; }

    public int GetItemNodeListCount() { return m_itemNodeList.Count; }

    /// <summary>
    /// Matches cards by m_itemUniqID and returns the first match, or null when no card matches,
    /// which includes any time after ResetData has destroyed the cards.
    /// </summary>
    public GameObject SearchItemCardObj(Item _item)
    {
        foreach(var itemCard in m_itemNodeList)
        {
            var item = itemCard.GetComponent<Item>();
            if(item.m_itemUniqID == _item.m_itemUniqID)
            {
                return itemCard;
            }
        }
        return null;
    }
    

    /*
    ** Awake
    */
    private void Awake()
    {

    }

    /*
    ** Start
    */
    private void Start()
    {

    }

    /*
    ** Update
    */
    private void Update()
    {

    }

    /*
    ** 開く
    */
    public void Open()
    {
        // Counts every call and is never reset in this class, so the tutorial check below can pass
        // only on exactly the sixth opening.
        openNum++;

        m_explainText.text  = string.Empty;
        m_potentialText.text = string.Empty;
        m_nameText.text = string.Empty;

        // Days-limit mode skips the whole tutorial and popup block. Otherwise item tutorial 0 is
        // tried on the sixth opening, then item tutorial 1, and if neither flag check passes, the
        // fixed-position popup with text 93 is shown for 3 seconds.
        if (GameCommonManager.s_gameMode != GameCommonManager.GAME_MODE.DAYS_LIMIT)
        {
            // 6回目にアイテムレイヤが開かれて
            if (openNum == 6 && FlgManager.InputFlg("Prefab/UI/Tutorial_item"))
            {
                GameCommonManager.GetInstance().GetButtonManager().OpenItemTutorial(0);
            }
            else if (FlgManager.InputFlg("Prefab/UI/Tutorial_item_1"))
            {
                GameCommonManager.GetInstance().GetButtonManager().OpenItemTutorial(1);    
            }
            else
            {
                GameUtility.ShowPopupNoneBtnAtConstPos(4, GameUtility.SearchNormalText(93), 3f, 0.2f, 0, string.Empty);
            }
        }
        
        GameUtility.FadeOutInImage(m_blackBGObj, 0.2f, true, 0.0f, 0.5f);

        // 装備ボタンOFF
        m_equipButton.gameObject.SetActive(false);

        // オープンアニメーション
        transform.localPosition = new Vector3(1000, transform.localPosition.y, transform.localPosition.z);
        // Starts 1000 units to the right and slides to x = 0 in 0.25 s; Close reverses this.
        transform.DOLocalMoveX( 0, 0.25f ).SetEase( Ease.Linear );

        gameObject.SetActive(true);
        m_isEnable = true;

        // アイテムノードプレハブ取得
        GameObject itemNodePrefab = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/ItemNode_new");
        // A missing prefab leaves the layer open and enabled, with no cards, no selection and no
        // ResetButtons call on the craft layer.
        if (itemNodePrefab == null)
        {
            return;
        }

        // SortItemData runs first and SortByWeapon second, so within the weapon group and within
        // the other group the manager's sort order is kept.
        GameCommonManager.GetInstance().m_itemManager.SortItemData(GameCommonManager.GetInstance().m_itemManager.m_lastSortType);
        SortByWeapon();

        // スロットに表示する分アイテムノードを配置
        List<Item> haveItemList = GameCommonManager.GetInstance().m_itemManager.GetHaveItemList();
        foreach (var haveItem in haveItemList)
        {
            // 犠牲肉以外
            if (haveItem.GetItemType() == Item.TYPE_ITEM.HOME_MEATS)
            {
                continue;
            }

            // アイテムノード生成 
            GameObject itemNode = Instantiate(itemNodePrefab, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
            // SetParent keeps the world transform by default, so the local position, rotation and
            // scale are reset right after it.
            itemNode.transform.SetParent(m_itemNodeParent.transform);

            // Transformリセット
            itemNode.transform.localPosition = Vector3.zero;
            itemNode.transform.localRotation = Quaternion.identity;
            itemNode.transform.localScale = itemNodePrefab.transform.localScale;

            // アクティブON
            itemNode.SetActive(true);

            // アイテム情報ノードパネル
            itemNode.GetComponent<Item>().Clone(haveItem);

            // アイテムノードの中身更新
            GameUtility.UpdateItemTexAndName(itemNode, haveItem);

            // カラーゲージ更新
            ItemUIInfo itemUIInfo = itemNode.GetComponent<ItemUIInfo>();
            // The colour gauge uses only the first special info's colour and count.
            itemUIInfo.m_colorMarkInfo.ShowColorMark(haveItem.m_itemSpecialInfoOne.color, haveItem.m_itemSpecialInfoOne.num);

            // レアマーク表示
            itemUIInfo.m_rareMark.SetActive(haveItem.IsRare());

            // アイテムノードクリックイベント設定
            Button itemButton = itemNode.GetComponentInChildren<Button>();

            // The foreach variable is new on each pass, so each button's lambda selects its own
            // card.
            itemButton.onClick.AddListener(() => {
                SelectItem(itemNode);
            }

             );

            // アイテムノードリストに追加
            m_itemNodeList.Add(itemNode);
        }


        SetEquipWeaponMark();
        
        SetTotalScoreUI();


        // With m_margedItemId = 0, or with an id that matches no card, the first card is selected.
        // The id is cleared whether or not it matched, so it is used at most once.
        if (0 < m_itemNodeList.Count)
        {
            uint margedItemId = GameCommonManager.GetInstance().m_craftManager.m_margedItemId;
            bool isFocus = false;
            if (margedItemId != 0)
            {
                foreach (var itemCard in m_itemNodeList)
                {
                    if (margedItemId == itemCard.GetComponent<Item>().m_itemUniqID)
                    {
                        SelectItem(itemCard);
                        isFocus = true;
                        break;
                    }
                }
                GameCommonManager.GetInstance().m_craftManager.m_margedItemId = 0;
            }

            if (!isFocus)
            {
                SelectItem(m_itemNodeList[0]);
            }
        }


        // Runs on every path that gets past the prefab check, even when no card was made.
        GameCommonManager.GetInstance().GetCraftLayer().ResetButtons();
    }

    /// <summary>
    /// Splits the list with two passes that each keep the original order, then refills the same
    /// list object in place. Example: [SwordA, Potion, SwordB] becomes [SwordA, SwordB, Potion].
    /// </summary>
    private void SortByWeapon()
    {
        // 所持してるアイテムのリスト
        List<Item> itemList = GameCommonManager.GetInstance().m_itemManager.GetHaveItemList();

        // 武器
        List<Item> wepList = new List<Item>();
        // 武器以外
        List<Item> nonWepList = new List<Item>();

        // 各リストに分ける
        foreach (var item in itemList)
        {
            if (item.GetItemType() != Item.TYPE_ITEM.WEAPON)
            {
                continue;
            }
            wepList.Add(item);
        }
        foreach (var item in itemList)
        {
            if (item.GetItemType() == Item.TYPE_ITEM.WEAPON)
            {
                continue;
            }
            nonWepList.Add(item);
        }


        // 所持アイテムのリストクリア
        itemList.Clear();

        // 武器を先に入れて
        itemList.AddRange(wepList);

        // 武器以外を後に入れる
        itemList.AddRange(nonWepList);
    }

    /*
    ** スクロールビューサイズ調整
    */
    public void FitScrollViewSize(int _itemNum)
    {
        RectTransform itemNodeParentRectTransform = m_itemNodeParent.GetComponent<RectTransform>();
        // Sets the height to 130 per row of four, plus one row, using integer division. Example: 7
        // items give 7/4+1 = 2 rows, 260; 8 items give 3 rows, 390.
        itemNodeParentRectTransform.sizeDelta = new Vector2(itemNodeParentRectTransform.sizeDelta.x, (130 * ((_itemNum / 4) + 1)));
    }

    /*
    ** データリセット
    */
    public void ResetData()
    {
        // Also clears the static popup flags shared by every ShowMargeItemPopUp popup.
        m_is_btn_down[0] = false;
        m_is_btn_down[1] = false;
        // アイテムノードリストのアイテムを全て破棄する
        foreach(GameObject itemNode in m_itemNodeList)
        {
            Destroy(itemNode);
        }

        // アイテムノードリストをクリアしておく
        m_itemNodeList.Clear();

        m_isEnable = false;

        // Runs after the cards are destroyed so that assets used only by them can be unloaded.
        Resources.UnloadUnusedAssets();
    }

    /*
    ** 閉じる
    */
    public void Close(bool _isCloseBlackBG = true)
    {
        if (_isCloseBlackBG)
        {
            GameUtility.FadeOutInImage(m_blackBGObj, 0.2f, false, 0.0f, 0.5f);
        }

        // クローズアニメーション
        var sequence = DOTween.Sequence();
        // The slide out takes 0.6 s and deactivates the object at its end, but ResetData below
        // runs at once. The cards are therefore destroyed and m_isEnable turns false before the
        // animation finishes.
        sequence.Append(transform.DOLocalMoveX(1000, 0.6f).SetEase(Ease.OutBack));
        sequence.AppendCallback(() => {
            gameObject.SetActive(false);
        });
        ResetData();
    }

    /*
    ** アイテム選択
    */
    private void SelectItem(GameObject _itemObj)
    {
        // 選択されたアイテムにそのアイテムを装備する
        Item ketteiItem = _itemObj.GetComponent<Item>();
        // A second click on the selected card plays the OK sound and puts the item without
        // redrawing anything.
        if (m_selectItem == ketteiItem)
        {
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.MENU_OK, 1.0f, 0.5f);
            GameCommonManager.GetInstance().m_craftManager.PutItem(m_selectItem);
            return;
        }

        // 他の選択中マークを非アクティブ
        foreach (var itemNode in m_itemNodeList)
        {
            // Clears the mark on every card before setting it on the clicked one, so only one card
            // shows it.
            ItemUIInfo itemInfo = itemNode.GetComponent<ItemUIInfo>();
            itemInfo.m_selectedMark.SetActive(false);
        }

        // 選択されたアイテムに選択中マークを付ける
        _itemObj.GetComponent<ItemUIInfo>().m_selectedMark.SetActive(true);

        // 選択中アイテム更新
        m_selectItem = ketteiItem;
        // 選択中アイテム詳細表示
        ShowItemDetail(ketteiItem);

        // 装備中の武器と選択中の武器が違う場合
        Item equipItem = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
        // The equip button plays Boyon only for a weapon that is not the equipped one while holy
        // craft mode is off. Every other case, including no equipped item in holy craft mode,
        // plays Shun.
        if (ketteiItem.GetItemType() == Item.TYPE_ITEM.WEAPON)
        {
            if (ReferenceEquals(null, equipItem) || ketteiItem.m_itemUniqID != equipItem.m_itemUniqID)
            {
                if (GameCommonManager.GetInstance().m_islandManager.m_isHolyCraftMode)
                {
                    GameUtility.Shun(m_equipButton.gameObject, 0.1f, 0.7f);
                }
                else
                {
                    GameUtility.Boyon(m_equipButton.gameObject, 0.2f, 1.1f, 0.9f, 0.0f, 0.9f);
                }
            }
            else
            {
                GameUtility.Shun(m_equipButton.gameObject, 0.1f, 0.7f);
            }
        }
        else
        {
            GameUtility.Shun(m_equipButton.gameObject, 0.1f, 0.7f);
        }

        // 聖剣練成が始まっており、アイテムが聖剣
        Item haveItem = GameCommonManager.GetInstance().m_itemManager.SearchHaveItem(ketteiItem.m_itemUniqID);
        // The craft layer's explain button plays Boyon only when all of these hold: the owned item
        // is found by id, holy craft mode is on, the item is a weapon, m_holyResID is above 0 and
        // m_swordExplainText is null or empty.
        if (!ReferenceEquals(null, haveItem) && 
            GameCommonManager.GetInstance().m_islandManager.m_isHolyCraftMode && haveItem.GetItemType() == Item.TYPE_ITEM.WEAPON && 0 < haveItem.m_holyResID && String.IsNullOrEmpty(haveItem.m_swordExplainText)
            )
        {
            GameUtility.Boyon(GameCommonManager.GetInstance().GetCraftLayer().m_explainButton, 0.2f, 1.1f, 0.9f, 0.0f, 0.9f);
        }
        // 上記以外
        else
        {
            GameUtility.Shun(GameCommonManager.GetInstance().GetCraftLayer().m_explainButton, 0.1f, 0.7f);
        }
    }

    /*
    ** アイテム詳細表示
    */
    private void ShowItemDetail(Item _item)
    {
        Debug.Log("詳細表示" + _item.m_explainText);
        // SWORD_HOLY_001 items show m_swordExplainText; all other items show m_explainText.
        m_explainText.text = _item.m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001 ? _item.m_swordExplainText : _item.m_explainText;
        m_potentialText.text = _item.GetPotentialText(true);
        m_nameText.text = _item.m_name;
    }

    /*
    ** アイテムマージ ポップアップ 表示
    */
    public static bool[] m_is_btn_down = new bool[2];
    /// <summary>
    /// Overwritten by each ShowMargeItemPopUp call, so ShowMargeItemPopupButtons acts on the most
    /// recent popup. The entries are null before the first popup.
    /// </summary>
    static Button[] m_margeOKNGbtns = new Button[2];
    /// <summary>
    /// Builds the popup under the main canvas and returns it without destroying it.
    /// </summary>
    public static GameObject ShowMargeItemPopUp(Item _item, string _potentialStr = null, bool _isQuestion = false, bool _withFade = false, float _defaltScale = 0.0f, Vector3? _pos = null, float _smallSizeRate = 0.1f, float _bigTime = 0.3f, Dictionary<string, int> _addPointDic = null)
    {
        // 完成ポップアッププレハブ取得
        GameObject itemInfoCompletePrefab = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/ItemInfo_complete");
        // A _defaltScale of 0 means the prefab's x scale is used. Example: with prefab scale 1 and
        // _smallSizeRate 0.1, Boyon runs from 0.1 up to 1.
        float dSca = _defaltScale == 0.0f ? itemInfoCompletePrefab.transform.localScale.x : _defaltScale;

        // ポップアップ生成 
        GameObject itemInfoCompleteObj = Instantiate(itemInfoCompletePrefab);

        // テクスチャ更新
        ItemUIInfo itemUIInfo = itemInfoCompleteObj.GetComponent<ItemUIInfo>();
        GameUtility.UpdateItemTexAndName(itemUIInfo, _item, _isQuestion, _withFade);
        //聖剣アイテムじゃない場合の修正　表示崩れを防ぐ処理です
        if (_item.m_weaponType != Item.TYPE_WEAPON.SWORD_HOLY_001 || _isQuestion == true)
        {
            //(CraftWord)XWordLayerから呼び出されてる場合は、テキスト表示しない。でポジションをずらす
            Vector3 namePos = itemUIInfo.m_itemNameText.transform.localPosition;
            itemUIInfo.m_itemNameText.transform.localPosition = new Vector3(0, namePos.y, namePos.z);
        }

        // With no string given, both the label and value texts are filled and shown. A given
        // string only replaces the label, and the visibility of both texts stays as the prefab
        // sets it.
        if (_potentialStr == null)
        {
            itemUIInfo.m_potentialText.text = _item.GetPotentialTextOnlyStr(true);
            itemUIInfo.m_potentialTextValue.text = _item.GetPotentialTextOnlyValue(true, false, _addPointDic);
            itemUIInfo.m_potentialText.gameObject.SetActive(true);
            itemUIInfo.m_potentialTextValue.gameObject.SetActive(true);
        }
        else
        {
            itemUIInfo.m_potentialText.text = _potentialStr;
        }
        // The object is parented first and its transform set after, so the prefab's local angles,
        // position and scale apply relative to the canvas.
        itemInfoCompleteObj.transform.SetParent(GameCommonManager.GetInstance().m_mainCanvas.transform);

        itemInfoCompleteObj.transform.localEulerAngles = itemInfoCompletePrefab.transform.localEulerAngles;
        itemInfoCompleteObj.transform.localPosition = !_pos.HasValue ? itemInfoCompletePrefab.transform.localPosition : _pos.Value;
        itemInfoCompleteObj.transform.localScale = _defaltScale == 0.0f ? itemInfoCompletePrefab.transform.localScale : new Vector3(_defaltScale, _defaltScale, _defaltScale);
        GameUtility.Boyon(itemInfoCompleteObj, _bigTime, 1.2f, dSca * _smallSizeRate, 0.2f, dSca);

        // OKボタン処理
        Button okBtn = itemUIInfo.m_buttons[0];
        // Listeners are added to this popup's own buttons, so repeated popups do not stack
        // listeners on the same button.
        okBtn.onClick.AddListener(() => {
            m_is_btn_down[0] = true;
        });

        // NGボタン処理
        Button ngBtn = itemUIInfo.m_buttons[1];
        ngBtn.onClick.AddListener(() => {
            m_is_btn_down[1] = true;
        });


            m_margeOKNGbtns[0] = itemUIInfo.m_buttons[0];
            m_margeOKNGbtns[1] = itemUIInfo.m_buttons[1];

        return itemInfoCompleteObj;
    }

    /*
    ** マージポップアップのボタンを表示
    */
    public static void ShowMargeItemPopupButtons()
    {
        // Throws if no popup has been built yet, because the entries are still null.
        GameUtility.Boyon(m_margeOKNGbtns[0].gameObject, 0.2f, 1.2f, 1.0f, 0.0f, 0.0f);
        GameUtility.Boyon(m_margeOKNGbtns[1].gameObject, 0.2f, 1.2f, 1.0f, 0.0f, 0.0f);
    }

    /*
    ** 装備中の武器のマーク表示
    */
    public void SetEquipWeaponMark()
    {
        Item equipItem = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
        // With nothing equipped, the marks are left as they are rather than hidden.
        if (ReferenceEquals(null, equipItem))
        {
            return;
        }

        foreach (var itemNode in m_itemNodeList)
        {
            Item nodeItem = itemNode.GetComponent<Item>();

            // Cards whose id matches the equipped item show the mark, and all other cards hide it.
            if (!ReferenceEquals(null, equipItem) && nodeItem.m_itemUniqID == equipItem.m_itemUniqID)
                itemNode.GetComponent<ItemUIInfo>().m_equipMark.SetActive(true);
            else
                itemNode.GetComponent<ItemUIInfo>().m_equipMark.SetActive(false);
        }
    }

    /*
    ** トータルスコアUIを付ける
    */
    public void SetTotalScoreUI()
    {
        foreach(var itemNode in m_itemNodeList)
        {
            Item currItem = itemNode.GetComponent<Item>();
            // Only SWORD_HOLY_001 cards get a score. The text's parent object is activated to make
            // it visible, and other cards are left unchanged.
            if(currItem.m_weaponType != Item.TYPE_WEAPON.SWORD_HOLY_001)
            {
                continue;
            }
            ItemUIInfo itemUIInfo = itemNode.GetComponent<ItemUIInfo>();
            itemUIInfo.m_weaponTotalScore.text = currItem.GetTotalScore().ToString();
            itemUIInfo.m_weaponTotalScore.transform.parent.gameObject.SetActive(true);
        }
    }
}
