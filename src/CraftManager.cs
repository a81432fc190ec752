/*
 * Combines two owned items into one new item and runs a batch mode that merges pairs of
 * equal-level items. The slot array m_margeItems and the count putNum are filled by PutItem; once
 * both slots hold items, GetMargeItemInfo builds the preview m_preItemInfo and sets m_isMargeOK,
 * which MeargeItem requires before it hands both items to the StartCraftItem coroutine through
 * MeargeFixItem. StartCraftItem runs a roulette over the second item's positive potentials and
 * creates the owned result from the preview plus the first item's potentials. It then shows the
 * result through ShowCompCraftLayer and KurukuruUp, deletes both inputs, refreshes dependent
 * managers and clears the slots. MergAllCol reuses the same path without UI: MergeTwoItems writes
 * the slots directly, builds the preview silently and runs StartCraftItem with neither roulette
 * nor popups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using System;

/// <summary>
/// Derives from MonoBehaviour because every craft step runs as a coroutine through StartCoroutine,
/// so the component must sit on an active GameObject while a craft is in progress.
/// </summary>
public class CraftManager : MonoBehaviour
{

    // アイテムが２個までしか合成しない
    public const int MAX_MARGE_NUM = 2;

    // ルーレットの間隔時間
    private const float TIME_ROULETTE = 0.14f;

    // 合成を試行したアイテム
    private uint _m_margedItemId = 0;
    public uint m_margedItemId { get { return _m_margedItemId; } set { _m_margedItemId = value; } }

    // 合成スロットに置いてある数
    private int putNum = 0;

    // 合成を試行しているアイテム
    Item[] m_margeItems = new Item[MAX_MARGE_NUM];

    // まとめて制作の時に使う合成後のアイテム情報
    private Item m_preItemInfo = null;

    // 聖剣を見ているならテキストボタンを押せる
    public ItemUIInfo m_nowPopupItemUIInfo { get; set; }

    // 聖剣の時に名前をランダムを押したか
    private bool m_isDiffHolySword = false;

    // 作成ボタンを押せるかどうかのフラグ
    private bool m_isMargeOK = false;

    // 作成後のアイテム情報
    private Item m_itemComp = null;

    // オール作成の時にポップアップ閉じるまで待つために使う
    private bool m_isWaiting = false;

    /// <summary>
    /// Returns the slot array itself, not a copy, so a caller sees later slot changes and can also
    /// change what this class will merge.
    /// </summary>
    public Item[] GetMargeItemList()
    {
        return m_margeItems;
    }
    /// <summary>
    /// Holds the summed potentials of both slot items. Keys are kept only where the second item's
    /// value is positive and the sum is non-zero. GetMargeItemInfo clears and refills it for the
    /// preview; the final result does not use these sums.
    /// </summary>
    private Dictionary<string, int> m_margeItemPotentialAll = new Dictionary<string, int>();
    /// <summary>
    /// Holds the final potentials of the last crafted item: the slot 0 item's values plus the
    /// roulette additions. StartCraftItem replaces it with a new dictionary on each craft, so
    /// references taken earlier keep the old values.
    /// </summary>
    private Dictionary<string, int> m_margeItemPotentialChecked = new Dictionary<string, int>();
    /// <summary>
    /// Returns the dictionary from the most recent StartCraftItem run, or an empty dictionary
    /// before the first craft.
    /// </summary>
    public Dictionary<string, int> GetMargeItemPotential()
    {
        return m_margeItemPotentialChecked;
    }
    /// <summary>
    /// Holds display strings such as "5(+2)", the summed value followed by the second item's share,
    /// keyed like the potentials. GetMargeItemInfo refills it, and StartCraftItem reads it to build
    /// padded text lines.
    /// </summary>
    private Dictionary<string, string> m_margePotentialStr = new Dictionary<string, string>();

    /// <summary>
    /// Returns null until two items have been placed; it is also reset to null by RemoveItem and by
    /// each MergAllCol pair.
    /// </summary>
    public Item GetPreMargeItemInfo()
    {
        return m_preItemInfo;
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 合成情報をリセット
    /// </summary>
    public void ResetMargeItem()
    {
        // Clears only the slots, the count and the create flag. m_preItemInfo and
        // m_isDiffHolySword keep their values until the next preview or RemoveItem.
        for (int i = 0; i < MAX_MARGE_NUM; i++)
        {
            m_margeItems[i] = null;
        }
        putNum = 0;
        // Disables MeargeItem until GetMargeItemInfo builds a new preview.
        m_isMargeOK = false;
    }


    /// <summary>
    /// 所持アイテムに置く処理
    /// </summary>
    public int PutItem(Item _item)
    {
        if (object.ReferenceEquals(null, _item))
        {
            Debug.Log("itemがnullです");
            return putNum;
        }

        // Outside holy craft mode a holy sword can't be placed; the player sees a three-second
        // message instead.
        if (!GameCommonManager.GetInstance().m_islandManager.m_isHolyCraftMode
            && _item.m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001)
        {
            GameUtility.ShowPopupNoneBtnAtConstPos((int)GameCommonManager.ID_PLATE_SIZE.SIZE_3,
                   GameUtility.SearchNormalText((int)GameCommonManager.ID_FIELD_TEXT.TEXT_79),
                   3f,
                   0f, 1, string.Empty);
            return putNum;
        }

        // The pote_strong check applies only while slot PUT_1 is empty, so an item at -99 or below
        // is refused as the first item but can still be placed once that slot is filled.
        if (null == m_margeItems[(int)GameCommonManager.ID_PUT.PUT_1] && _item.pote_strong <= -99f)
        {
            GameUtility.ShowPopupNoneBtnAtConstPos((int)GameCommonManager.ID_PLATE_SIZE.SIZE_3,
                   GameUtility.SearchNormalText((int)GameCommonManager.ID_FIELD_TEXT.TEXT_80),
                   3f,
                   0f, 1, string.Empty);
            return putNum;
        }

        // Rejects placing the same item object twice, which would otherwise merge an item with
        // itself.
        foreach (Item item in m_margeItems)
        {
            if (item == _item)
            {
                Debug.Log("既にセットされているアイテム");
                return putNum;
            }
        }

        // The full check comes after the other rejections, so a null or duplicate item still
        // returns the count, not -1, when both slots are full.
        if (MAX_MARGE_NUM <= putNum)
        {
            Debug.Log("合成数が配列数超えてるよ");
            return -1;
        }

        {
            CraftLayer craftLayer = GameCommonManager.GetInstance().GetCraftLayer();

            // 試しに作ってみるボタンのアニメーション
            GameUtility.Shun(craftLayer.m_mergeAllButton);
        }


        // 0に詰められたら1って感じで判定
        int putIdx = (int)GameCommonManager.ID_PUT.PUT_1;
        // The target slot comes from the craft layer's occupied flags, not from m_margeItems, so
        // the two must stay in the same order. With slot 0 occupied and slot 1 free, putIdx
        // becomes 1; if every flag is true, putIdx stays at PUT_1.
        bool[] settedList = GameCommonManager.GetInstance().GetCraftLayer().GetSettedPosList();
        for (int i = 0; i < settedList.Length; i++)
        {
            if (!settedList[i])
            {
                putIdx = i;
                break;
            }
        }

        // アイテム入れる
        m_margeItems[putIdx] = _item;

        // putNum counts placements. RemoveItem and ResetMargeItem are the only places that lower
        // it.
        putNum++;
        Dump();

        GameCommonManager.GetInstance().GetCraftLayer().UpdateCraftTexture(putIdx);
        GameCommonManager.GetInstance().GetCraftLayer().UpdatePotentialText(putIdx);

        // 2つ置いてあったら新しいアイテム情報表示
        if (MAX_MARGE_NUM <= putNum)
        {
            // GetMargeItemInfo must run before ShowMargeTextAndImage, because it also sets
            // m_isDiffHolySword, which decides how the preview is drawn.
            m_preItemInfo = GetMargeItemInfo(ref m_margeItemPotentialAll);
            GameCommonManager.GetInstance().GetCraftLayer().ShowMargeTextAndImage(m_preItemInfo, m_isDiffHolySword);

            // Tests the HOME_MEATS and MAGNET flag bits of the item in slot 1, the same test
            // GetMargeItemInfo uses to decide whether a new holy sword design is drawn.
            bool isHome = !(0 == (Item.TYPE_ITEM.HOME_MEATS & m_margeItems[1].GetItemType()));
            bool isMagnet = !(0 == (Item.TYPE_ITEM.MAGNET & m_margeItems[1].GetItemType()));
            // The five-second notice appears only when the item just placed went into the second
            // slot and a new holy design was drawn for it.
            if (m_isDiffHolySword && putIdx == (int)GameCommonManager.ID_PUT.PUT_2)
            {

                if (isHome || isMagnet)
                {
                    GameUtility.ShowPopupNoneBtnAtConstPos((int)GameCommonManager.ID_PLATE_SIZE.SIZE_7,
                   GameUtility.SearchNormalText((int)GameCommonManager.ID_FIELD_TEXT.TEXT_81),
                   5f,
                   0f, 0, string.Empty);
                }
            }

            GameCommonManager.GetInstance().GetCraftLayer().ShowMergeButtons();

        }

        // 置いたアイテムを選択している感じに
        GameObject card = GameCommonManager.GetInstance().GetItemLayer().SearchItemCardObj(_item);
        // A missing or destroyed card converts to false in Unity, so no selection mark is shown
        // when the item has no visible card.
        if (card)
        {
            if (putIdx == (int)GameCommonManager.ID_PUT.PUT_1)
            {
                card.GetComponent<ItemUIInfo>().m_selectMark1.SetActive(true);
            }
            else
            {
                card.GetComponent<ItemUIInfo>().m_selectMark2.SetActive(true);
            }
        }

        return putNum;
    }

    private void Dump()
    {
        int i = 0;
        foreach (Item item in m_margeItems)
        {
            Debug.Log("[" + i + "]" + item);
            ++i;
        }
    }

    /// <summary>
    /// 所持アイテムから置いてあるの除く処理
    /// </summary>
    public void RemoveItem(int _idx)
    {
        // Only indexes at or above MAX_MARGE_NUM are refused here.
        if (MAX_MARGE_NUM <= _idx)
        {
            Debug.Log("合成数が配列数超えてるよ");
            return;
        }

        // The card is looked up before the slot is cleared, because the lookup needs the item that
        // is leaving.
        GameObject card = GameCommonManager.GetInstance().GetItemLayer().SearchItemCardObj(m_margeItems[_idx]);
        if (card)
        {
            if (_idx == (int)GameCommonManager.ID_PUT.PUT_1)
            {
                card.GetComponent<ItemUIInfo>().m_selectMark1.SetActive(false);
            }
            else
            {
                card.GetComponent<ItemUIInfo>().m_selectMark2.SetActive(false);
            }
        }

        m_margeItems[_idx] = null;
        putNum--;

        // Dropping the preview, the holy flag and the create flag keeps MeargeItem from crafting
        // with a prediction that was made for the old pair.
        m_preItemInfo = null;
        m_isDiffHolySword = false;
        m_isMargeOK = false;


    }

    public void MeargeItem(bool _isRoulette = true)
    {
        // m_isMargeOK is true only after GetMargeItemInfo has built a preview, so this also
        // guarantees m_preItemInfo is set for MeargeFixItem.
        if (!m_isMargeOK) {
            return;
        }

        // アイテムが揃ってないなら合成しない(NGRETURN)
        if (null == m_margeItems[0] || null == m_margeItems[1])
        {
            Debug.Log("アイテムがセットされていない");
            return;
        }

        // The flag is cleared before the craft starts, so a second press during the roulette or
        // popups can't start another craft of the same pair.
        m_isMargeOK = false;
        MeargeFixItem(m_margeItems[0], m_margeItems[1], _isRoulette);

    }

    /// <summary>
    /// 二つのアイテムの情報を見て何になるか判別する
    /// </summary>
    private bool GetMargeInfo(out Item.TYPE_ITEM _outType, out Item.TYPE_WEAPON _outWeapon, Item _item1, Item _item2)
    {
        _outType = Item.TYPE_ITEM.NONE;
        _outWeapon = Item.TYPE_WEAPON.NONE;

        // ORing the two type flags makes the result independent of slot order, and two items of
        // one type give that single flag. For example, two STONE items match the STONE case and
        // make a STONE_BLOCK.
        switch (_item1.GetItemType() | _item2.GetItemType())
        {
            case Item.TYPE_ITEM.STONE | Item.TYPE_ITEM.WARA:
                Debug.Log("石の槍完成");
                _outType = Item.TYPE_ITEM.WEAPON;
                _outWeapon = Item.TYPE_WEAPON.SPEAR_001;
                break;
            case Item.TYPE_ITEM.STONE_BLOCK | Item.TYPE_ITEM.WARA:
            case Item.TYPE_ITEM.STONE | Item.TYPE_ITEM.MUSHROOM_REPAIR:
            case Item.TYPE_ITEM.STONE_BLOCK | Item.TYPE_ITEM.MUSHROOM_REPAIR:
                Debug.Log("石の剣完成");
                _outType = Item.TYPE_ITEM.WEAPON;
                // A holy sword keeps its type only when it is the first item; in the second slot
                // the pair gives a plain SWORD_001.
                if (_item1.m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001)
                {
                    _outWeapon = Item.TYPE_WEAPON.SWORD_HOLY_001;
                }
                else
                {
                    _outWeapon = Item.TYPE_WEAPON.SWORD_001;
                }
                break;
            case Item.TYPE_ITEM.STONE:
            case Item.TYPE_ITEM.STONE_BLOCK:
            case Item.TYPE_ITEM.STONE_BLOCK | Item.TYPE_ITEM.STONE:
                Debug.Log("石の塊完成");
                _outType = Item.TYPE_ITEM.STONE_BLOCK;
                _outWeapon = Item.TYPE_WEAPON.NONE;
                break;
            case Item.TYPE_ITEM.WARA | Item.TYPE_ITEM.BLANCH:
                Debug.Log("たき火完成");
                _outType = Item.TYPE_ITEM.FIRE_PLACE;
                _outWeapon = Item.TYPE_WEAPON.NONE;
                break;
            case Item.TYPE_ITEM.BLANCH | Item.TYPE_ITEM.STONE:
            case Item.TYPE_ITEM.BLANCH | Item.TYPE_ITEM.STONE_BLOCK:
                Debug.Log("落とし穴完成");
                _outType = Item.TYPE_ITEM.PITFALLS;
                _outWeapon = Item.TYPE_WEAPON.NONE;
                break;
            // Any other pair keeps the first item's type and weapon. The level rise and the
            // potentials added later in GetMargeItemInfo make this an upgrade of that item.
            default:
                // どっかと融合すれば勝手にアップグレード
                _outType = _item1.GetItemType();
                _outWeapon = _item1.m_weaponType;
                break;
        }

        // Every path returns true; the result lies in the two out parameters.
        return true;
    }

    /// <summary>
    /// 二つのアイテムを合成してあげるボタン
    /// </summary>
    private void MeargeFixItem(Item _item1, Item _item2, bool _isRoulette = true)
    {
        // Repeats the checks StartCraftItem makes, so the layers are not closed for a craft that
        // would end right away.
        if (object.ReferenceEquals(null, _item1) || object.ReferenceEquals(null, _item2)
            || m_preItemInfo.GetItemType() == Item.TYPE_ITEM.NONE)
        {
            Debug.Log("マージ予測結果を持っていなかった");
            return;
        }

        // Both layers are closed before the coroutine starts. StartCraftItem reopens them at its
        // end when UI is shown, or right away on its error path.
        GameCommonManager.GetInstance().CloseItemLayer(false);
        GameCommonManager.GetInstance().CloseCraftLayer(false);

        StartCoroutine(StartCraftItem(_item1, _item2, _isRoulette));
    }

    /// <summary>
    /// Crafts the pair in the slots. _isRoulette false picks the additions at once; _showUI false
    /// skips sounds, popups and reopening layers. The caller must have built m_preItemInfo for this
    /// exact pair first.
    /// </summary>
    private IEnumerator StartCraftItem(Item _item1, Item _item2, bool _isRoulette = true, bool _showUI = true)
    {
        if (object.ReferenceEquals(null, _item1) || object.ReferenceEquals(null, _item2)
            || m_preItemInfo.GetItemType() == Item.TYPE_ITEM.NONE)
        {
            Debug.Log("マージ予測結果を持っていなかった");
            yield break;
        }

        GameUtility.DestroyAllPopup();

        if (_showUI)
        {
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.KANKAN, 1.0f, 0.5f);
        }

        // はじめに文字列だけ作ってしまう
        var potentialStr = new StringBuilder();
        // Pads each potential name with full-width spaces to seven characters before its value. A
        // three-character name, for example, gets four spaces; names of seven or more characters
        // get none.
        foreach (var _pair in m_margePotentialStr)
        {
            string potential = Item.m_potentioalTexts[_pair.Key];
            potentialStr.Append(potential);

            // 全角スペースを作成
            int insertLength = 7 - potential.Length;
            string insertStr = 0 < insertLength ? new string(GameCommonManager.SPACE_ZENKAKU, insertLength) : string.Empty;

            potentialStr.Append(insertStr);
            potentialStr.Append(_pair.Value);
            potentialStr.Append(GameCommonManager.STR_NEWLINE);
        }

        // Only the second item's positive potentials can be drawn by the roulette; zero and
        // negative ones never add anything.
        Dictionary<string, int> noneZeroPoteDic = new Dictionary<string, int>();
        foreach (var _pair in _item2.GetPotentialDic())
        {
            if (0 < _pair.Value)
            {
                noneZeroPoteDic.Add(_pair.Key, _pair.Value);
            }
        }

        Dictionary<string, int> rouletteDic = new Dictionary<string, int>();

        // ルーレット
        m_margeItemPotentialChecked = new Dictionary<string, int>();
        // When the second item has no positive potential, the roulette is skipped, rouletteDic
        // stays empty and the result keeps the first item's potentials unchanged.
        if (0 < noneZeroPoteDic.Count)
        {
            // ルーレットスクリプトの準備
            Roulette roulette = null;
            GameObject popup = null;
            if (_showUI)
            {
                popup = ItemLayer.ShowMargeItemPopUp(
                    m_preItemInfo,
                    string.Empty,
                    m_isDiffHolySword,
                    false,
                    0.0f, //delayTime
                    null,
                    0.1f, //accessTime
                    0.3f //decisionTime
                    );
                roulette = popup.GetComponentInChildren<Roulette>();
                roulette.Init();

            }
            else
            {
                // Without UI a bare Roulette instance is made, with no popup, and used only for
                // its draw.
                roulette = new Roulette();
            }

            // ルーレットの決定番号
            int rouletteNum = -1;

            // ルーレットの決定番号を取る
            Action deleMethod = delegate ()
            {
                rouletteNum = roulette.m_decideIdx;
            };

            if (!_isRoulette)
            {
                // This draw returns with no callback and no waiting, so rouletteNum stays -1 on
                // this path and is not read.
                roulette.StartRouletteRand(noneZeroPoteDic.Count, noneZeroPoteDic, m_preItemInfo.m_level);
            }
            else
            {

                GameUtility.ShowPopupNoneBtnAtConstPos((int)GameCommonManager.ID_PLATE_SIZE.SIZE_12,
                       GameUtility.SearchNormalText((int)GameCommonManager.ID_FIELD_TEXT.TEXT_82),
                       3f,
                       0f, 0, "turtorial_roulette");

                roulette.ShowButtons();

                roulette.StartRoulette(
                    deleMethod,
                    noneZeroPoteDic.Count,
                    TIME_ROULETTE,
                    2, //repeatNum
                    noneZeroPoteDic,
                    m_preItemInfo.m_level
                    );
                // ルーレットが選ばれるまで待機
                while (rouletteNum == -1)
                {
                    yield return null;
                }

                Debug.Log("decide roulette idx = " + rouletteNum);
                yield return new WaitForSeconds(1f);

                roulette.HideButtons();
            }


            // Shrinks the roulette popup over 0.2 seconds and destroys it at the end of the tween;
            // the craft goes on without waiting for it.
            if (_showUI)
            {
                Sequence mySequence = DOTween.Sequence();
                mySequence.Append(popup.transform.DOScale(0f, 0.2f))
                    .AppendCallback(() =>
                    {
                        Destroy(popup);
                    });
            }

            // 加算数の決定
            rouletteDic = roulette.GetAddDic();
        }

        // 値の使いまわしってもはや技術...
        var item1Potential = m_margeItems[0].GetPotentialDic();
        foreach (var pair in item1Potential)
        {
            int calc = 0;
            if (rouletteDic.ContainsKey(pair.Key))
            {
                calc = rouletteDic[pair.Key];
            }
            m_margeItemPotentialChecked.Add(pair.Key, pair.Value + calc);
        }

        Vector3 myPos = GameCommonManager.GetInstance().GetPlayer().transform.position;
        // The spawn point is five units above the player.
        Vector3 genePos = new Vector3(myPos.x, myPos.y + 5.0f, myPos.z);

        // とりあえずマージベースアイテム(id is _item1)を生成して、後からデータを入れていこう技
        m_itemComp = GameCommonManager.GetInstance().m_ItemPopManager.CreateHaveItem(
            m_preItemInfo.GetItemType(),
            m_preItemInfo.m_weaponType,
            m_margeItemPotentialChecked,
            m_preItemInfo.m_holyResID,
            _item1.m_itemUniqID
            );
        // If creation fails, both slots and layers are cleared and reopened and an error popup is
        // shown. Neither input is deleted.
        if (null == m_itemComp)
        {
            CraftLayer craftLayer = GameCommonManager.GetInstance().GetCraftLayer();
            craftLayer.OnClick_cancelPut1();
            craftLayer.OnClick_cancelPut2();
            ResetMargeItem();
            // 全部片付けラッシュ

            GameCommonManager.GetInstance().OpenCraftLayer();
            GameCommonManager.GetInstance().OpenItemLayer();

            GameUtility.ShowPopup(GameUtility.SearchNormalText((int)GameCommonManager.ID_FIELD_TEXT.TEXT_100), "ERROR");

            yield break;
        }

        // Copies the preview's name and its ColorSet, which holds the color and strength of the
        // equipment bonus, into the new item.
        m_itemComp.m_name = m_preItemInfo.m_name;
        m_itemComp.m_itemSpecialInfoOne = new Item.ColorSet(m_preItemInfo.m_itemSpecialInfoOne);

        if (m_itemComp.m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001)
        {
            // The explain text is copied only when the preview has one, so a holy sword with a
            // newly drawn design starts without text.
            if (!String.IsNullOrEmpty(m_preItemInfo.m_swordExplainText))
            {
                m_itemComp.m_swordExplainText = m_preItemInfo.m_swordExplainText;
            }
        }
        else
        {
            // 装備強化情報
            m_itemComp.m_itemSpecialInfoOne = new Item.ColorSet(m_preItemInfo.m_itemSpecialInfoOne);
        }


        if (_showUI)
        {

            // The UI path runs KurukuruUp inside ShowCompCraftLayer and also waits there for the
            // close button. The silent path applies the color bonus directly.
            yield return ShowCompCraftLayer(m_itemComp, rouletteDic, _item1);
        }
        else
        {
            yield return StartCoroutine(KurukuruUp(m_itemComp, null, rouletteDic, _showUI));
        }


        // 装備破壊ついでに、合成元のコネクタON(本体建造物)
        Item equipWeapon = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
        bool isEquipWeapon = false;
        if (!object.ReferenceEquals(null, equipWeapon))
        {
            uint uniqID = equipWeapon.m_itemUniqID;
            isEquipWeapon = (uniqID == _item1.m_itemUniqID || uniqID == _item2.m_itemUniqID);
            if (isEquipWeapon)
            {
                GameCommonManager.GetInstance().GetPlayer().RemoveWeapon();
            }
        }

        // The four refresh flags look at the inputs and the result. The matching managers update
        // after the deletion below, so they see the final inventory.
        bool updateMushroom = false;
        if (_item1.GetItemType() == Item.TYPE_ITEM.MUSHROOM_COMEON
            || _item2.GetItemType() == Item.TYPE_ITEM.MUSHROOM_COMEON
            || m_itemComp.GetItemType() == Item.TYPE_ITEM.MUSHROOM_COMEON)
        {
            updateMushroom = true;
        }
        bool updatePitfalls = false;
        if (_item1.GetItemType() == Item.TYPE_ITEM.PITFALLS
            || _item2.GetItemType() == Item.TYPE_ITEM.PITFALLS
            || m_itemComp.GetItemType() == Item.TYPE_ITEM.PITFALLS)
        {
            updatePitfalls = true;
        }
        bool updateFirePlace = false;
        if (_item1.GetItemType() == Item.TYPE_ITEM.FIRE_PLACE
            || _item2.GetItemType() == Item.TYPE_ITEM.FIRE_PLACE
            || m_itemComp.GetItemType() == Item.TYPE_ITEM.FIRE_PLACE)
        {
            updateFirePlace = true;
        }
        bool updateWara = false;
        if (_item1.GetItemType() == Item.TYPE_ITEM.WARA
            || _item2.GetItemType() == Item.TYPE_ITEM.WARA
            || m_itemComp.GetItemType() == Item.TYPE_ITEM.WARA)
        {
            updateWara = true;
        }

        {
            // Clears the craft layer's slot displays before the inputs are removed from the
            // inventory.
            CraftLayer craftLayer = GameCommonManager.GetInstance().GetCraftLayer();
            craftLayer.OnClick_cancelPut1();
            craftLayer.OnClick_cancelPut2();
        }
        // Both inputs are deleted by unique ID only after the result has been created and shown.
        GameCommonManager.GetInstance().m_itemManager.DeleteHaveItem(_item1.m_itemUniqID);
        GameCommonManager.GetInstance().m_itemManager.DeleteHaveItem(_item2.m_itemUniqID);
        ResetMargeItem();

        if (m_itemComp.m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001)
        {
            // 聖剣のとき名前は所持してるアイテムを探して付ける感じで
            string name = m_itemComp.m_name;
            // Passes the holy sword's name to SearchAndChangeWeaponName, then saves the weapon and
            // reports its saved ID to UpdateBestWeaponID.
            GameCommonManager.GetInstance().m_itemManager.SearchAndChangeWeaponName(m_itemComp.m_itemUniqID, name);
            m_itemComp.m_name = name;
            SaveLoad.SaveWeaponInfo(m_itemComp, SaveLoad.SAVE_MODE_LIST);

            // 攻撃力高いから付けちゃう
            int weaponID;
            SaveLoad.SearchWeaponID(out weaponID, m_itemComp);
            GameCommonManager.GetInstance().UpdateBestWeaponID(weaponID);
        }

        if (isEquipWeapon)
        {
            // Equipping runs as its own coroutine, so this craft does not wait for it.
            StartCoroutine(GameCommonManager.GetInstance().m_itemManager.EquipWeapon(m_itemComp));
        }

        if (updateMushroom)
        {
            GameCommonManager.GetInstance().m_mushroomManager.UpdateMushroomInfo();
        }

        if (updatePitfalls)
        {
            GameCommonManager.GetInstance().m_pitfallsBtnManager.UpdateMushroomInfo();
        }

        if (updateFirePlace)
        {
            GameCommonManager.GetInstance().m_firePlaceManager.UpdateMushroomInfo();
        }

        if (updateWara)
        {
            GameCommonManager.GetInstance().m_waraManager.UpdateMushroomInfo();
        }

        // Only the UI path reopens the layers; MergAllCol reopens them itself after all its pairs.
        if (_showUI)
        {
            GameCommonManager.GetInstance().OpenCraftLayer();
            GameCommonManager.GetInstance().OpenItemLayer();
        }
    }

    /// <summary>
    /// 合ったものの確認辺りをする
    /// とりあえず聖剣の名前設定みたいな処理が乗っかる
    /// 究極の合成なし聖剣を作ったときにこきつかわれる
    /// </summary>
    public IEnumerator ShowCompCraftLayer(Item _targetItem, Dictionary<string, int> _addPointDic, Item _item1)
    {
        // 虹結晶が聖剣になったら聖剣化フラグを持たせる
        _targetItem.CheckHoly();
        // holyIdx is passed as a flag that is true when it is zero or more, and ActiveHolyRateMark
        // uses it to show the rate marks.
        int holyIdx = _targetItem.CheckHolyIdxWithoutZero(false);

        // 正規合成したアイテムをちゃんと味わおうの巻
        GameObject popupComp = ItemLayer.ShowMargeItemPopUp(
            _targetItem,
            null,
            false, //isShowStatus
            0 <= holyIdx,
            0f,
            null,
            0.1f,
            0.3f,
            _addPointDic
            );
        ItemUIInfo itemInfo = popupComp.GetComponent<ItemUIInfo>();

        // しょぼーんパーティクルを飛ばす
        itemInfo.m_particle.SetActive(true);

        // 合成後に分析窓開く
        itemInfo.m_buttons[4].onClick.AddListener(() => OnClick_openWordCreateLayer(_targetItem));

        // 聖剣の時ボタンを押せるようにするために
        m_nowPopupItemUIInfo = itemInfo;

        itemInfo.m_weaponTotalScore.text = _targetItem.GetTotalScore().ToString();
        itemInfo.m_weaponTotalScore.transform.parent.gameObject.SetActive(true);

        if (_targetItem.m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001)
        {
            // 聖剣話処理
            itemInfo.m_editNameButton.SetActive(true);
            itemInfo.m_setNameRandomButton.SetActive(true);
            // A holy sword with pote_strong at zero or below gets the rust marks, one for each
            // non-zero potential, and the rust title.
            if (_targetItem.pote_strong <= 0.0f)
            {
                // アレンジされたしょぼーんパーティクル
                itemInfo.ActiveAllRustRateMark(_targetItem.CountNoneZeroPotential());

                // 錆聖剣専用のタイトル
                itemInfo.m_rustTitleMark.SetActive(true);

                GameUtility.ShowPopupNoneBtnAtConstPos((int)GameCommonManager.ID_PLATE_SIZE.SIZE_3,
                       GameUtility.SearchNormalText((int)GameCommonManager.ID_FIELD_TEXT.TEXT_83),
                       5f,
                       1f, 1, string.Empty);
            }
            else
            {
                // アレンジされたパーティクル
                itemInfo.ActiveHolyRateMark(holyIdx);

                // 錆聖剣以外の専用タイトル
                itemInfo.m_holyTitleMark.SetActive(true);

                GameUtility.ShowPopupNoneBtnAtConstPos((int)GameCommonManager.ID_PLATE_SIZE.SIZE_9,
                       GameUtility.SearchNormalText((int)GameCommonManager.ID_FIELD_TEXT.TEXT_84),
                       4f,
                       1f, 0, string.Empty);
            }

            GameUtility.ShowPopupNoneBtnAtConstPos((int)GameCommonManager.ID_PLATE_SIZE.SIZE_6,
                       GameUtility.SearchNormalText((int)GameCommonManager.ID_FIELD_TEXT.TEXT_85),
                       4f,
                       0f, 0, string.Empty);

            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.HOLY, 1.0f, 0.5f);

            // 聖剣キラキラパーティクル飛ばす
            EffectManager.PlayEffectNew(itemInfo.m_image.gameObject,
                EffectManager.PARTICLE.HOLY_LIGHT,
                null,
                null,
                true,
                new Vector3(0.6f, 0.6f, 0.6f),
                5.5f);

            // The NEW mark bounces only when the design was newly drawn and no saved weapon uses
            // that design ID yet.
            if (m_isDiffHolySword)
            {
                // NEWマークの回転
                int cnt = SaveLoad.SearchWeaponResIDNum(_targetItem.m_holyResID);
                if (cnt <= 0)
                {
                    GameUtility.Boyon(itemInfo.m_newMark, 0.2f, 1.2f, 1f, 1f, 0f);
                }
            }

            // 聖剣解説が空やったら解説窓押して
            // ただし二回目以降はやらなくても良い
            if (String.IsNullOrEmpty(_targetItem.m_swordExplainText)
                || (!object.ReferenceEquals(null, _item1) && (_item1.m_holyResID != _targetItem.m_holyResID)))
            {
                if (GameCommonManager.GetInstance().m_islandManager.m_isHolyCraftMode)
                {
                    GameUtility.Boyon(itemInfo.m_objects[0], 0.2f, 1.1f, 1f, 0f);
                }
            }
        }
        else
        {
            // 普通のアイテムならTT
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.ITEM_GET, 1.0f, 0.5f);
        }

        // Applies the color bonus and, when it raises any value, updates the popup's score and
        // text.
        yield return KurukuruUp(_targetItem, itemInfo, _addPointDic);

        if (_targetItem.GetItemType() == Item.TYPE_ITEM.FIRE_PLACE
             && GameCommonManager.s_gameMode != GameCommonManager.GAME_MODE.DAYS_LIMIT)
        {
            // The fire place tutorial opens only when FlgManager.InputFlg returns true for its
            // prefab key.
            if (FlgManager.InputFlg("Prefab/UI/Tutorial_firePlace"))
            {
                GameUtility.ShowPopupByName(
                    "Prefab/UI/Tutorial_firePlace",
                    "hoge",
                    null,
                    delegate ()
                    {
                        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL, 1.0f, 0.5f);
                    },
                    null,
                    new Vector3(0f, 0f, 0f),
                    GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000);

            }
        }

        itemInfo.m_buttons[3].gameObject.SetActive(true);
        // 閉じるぞあああ
        CustomButton closeButton = itemInfo.m_buttons[3].GetComponent<CustomButton>();
        // Polls the close button every frame; nothing past this point runs until it is pressed.
        while (!closeButton.IsPressDown())
        {
            yield return null;
        }

        if (_targetItem.m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001)
        {
            // The name is read back from the popup text, so a name edited or randomized in the
            // popup is stored on the result and on the owned copy, then saved.
            _targetItem.m_name = itemInfo.m_itemNameText.text;
            Item saveItem = GameCommonManager.GetInstance().m_itemManager.SearchHaveItem(_targetItem.m_itemUniqID);
            if (!object.ReferenceEquals(null, saveItem))
            {
                saveItem.m_name = _targetItem.m_name;
            }

            SaveLoad.SaveWeaponInfo(_targetItem, SaveLoad.SAVE_MODE_LIST);
        }

        // サヨナラパーティクルを止める
        itemInfo.m_particle.SetActive(false);

        // Shrinks the popup over 0.2 seconds and destroys it when the tween ends.
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(popupComp.transform.DOScale(0f, 0.2f))
            .AppendCallback(() =>
            {
                Destroy(popupComp);
            });

        {
            CraftLayer craftLayer = GameCommonManager.GetInstance().GetCraftLayer();
            craftLayer.OnClick_cancelPut1();
            craftLayer.OnClick_cancelPut2();
        }
        ResetMargeItem();
    }

    /// <summary>
    /// 合成前と合成後を見て加算値を出す
    /// </summary>
    private Item GetMargeItemInfo(ref Dictionary<string, int> _allPotential, bool _isShowUI = true)
    {
        var type = Item.TYPE_ITEM.NONE;
        var weapon = Item.TYPE_WEAPON.NONE;
        bool isMerge = GetMargeInfo(out type, out weapon, m_margeItems[0], m_margeItems[1]);

        if (!isMerge)
        {
            return null;
        }

        // 合成予測が成されていれば作成ボタン有効
        m_isMargeOK = true;

        var pote1 = m_margeItems[0].GetPotentialDic();
        var pote2 = m_margeItems[1].GetPotentialDic();

        Item.ColorSet specialInfo = null;
        // 合成装備強化情報
        if (m_margeItems[0].m_itemSpecialInfoOne.num < m_margeItems[1].m_itemSpecialInfoOne.num)
        {
            specialInfo = new Item.ColorSet(m_margeItems[1].m_itemSpecialInfoOne);
        }
        else
        {
            specialInfo = new Item.ColorSet(m_margeItems[0].m_itemSpecialInfoOne);
        }

        // 同じ色のやつやったら鬼強化
        if (m_margeItems[0].m_itemSpecialInfoOne.color == m_margeItems[1].m_itemSpecialInfoOne.color)
        {
            specialInfo.num = m_margeItems[0].m_itemSpecialInfoOne.num + m_margeItems[1].m_itemSpecialInfoOne.num;
        }

        // Clearing both collections first keeps earlier keys from surviving; the Add calls below
        // would throw on a duplicate key.
        _allPotential.Clear();
        m_margePotentialStr.Clear();
        int totalLandPoint = 0;
        foreach (var pair in pote1)
        {
            // Every key of the first item must also exist in the second item's dictionary, because
            // the indexer is used without a check.
            int val2 = pote2[pair.Key];
            int allVal = (pair.Value + val2);
            if (allVal == 0)
            {
                continue;
            }

            // Only keys where the second item adds something positive are kept. For example, A=3
            // with A=2 gives 5, shown as "5(+2)"; A=3 with A=0 is dropped.
            if (val2 <= 0)
            {
                continue;
            }

            totalLandPoint += allVal * pair.Key.Length;

            m_margePotentialStr.Add(pair.Key, string.Empty +
                (pair.Value + val2).ToString() + "(" + (0 <= val2 ? "+" : string.Empty) +
                val2.ToString() + ")"
                );

            _allPotential.Add(pair.Key, allVal);
        }

        // The result level is one above the lower input level: levels 3 and 5 give 4.
        int itemLevel = Mathf.Min(m_margeItems[0].m_level, m_margeItems[1].m_level) + 1;

        int decideHolyResID = -1;
        string defaultName = string.Empty;
        string defaultExpText = string.Empty;
        if (weapon == Item.TYPE_WEAPON.SWORD_HOLY_001
            || weapon == Item.TYPE_WEAPON.SWORD_001
            || weapon == Item.TYPE_WEAPON.SPEAR_001)
        {
            // A spear or sword becomes a holy sword once the new level reaches
            // ItemManager.VALUE_HOLY; an input that is already holy stays holy.
            bool cndHoly = (ItemManager.VALUE_HOLY <= itemLevel);
            if (cndHoly || weapon == Item.TYPE_WEAPON.SWORD_HOLY_001)
            {
                // レベル制限か優先聖剣だったらやる
                weapon = Item.TYPE_WEAPON.SWORD_HOLY_001;
                bool isHome = !(0 == (Item.TYPE_ITEM.HOME_MEATS & m_margeItems[1].GetItemType()));
                bool isMagnet = !(0 == (Item.TYPE_ITEM.MAGNET & m_margeItems[1].GetItemType()));
                // A new design, with a random name, is drawn by the bonus color when the second
                // item has the HOME_MEATS or MAGNET bit or the first item has no design. Otherwise
                // the first item's name and explain text carry over.
                if (isHome || isMagnet || m_margeItems[0].m_holyResID == -1)
                {
                    decideHolyResID = GameUtility.GetWeaponRandIDByColor(GameCommonManager.NUM_HOLY_SWORD, specialInfo.color);

                    Debug.Log("抽選したholyId = " + decideHolyResID);
                    m_isDiffHolySword = true;

                    // 聖剣の時名前かえとく

                    defaultName = GameUtility.GetRandomName();
                }
                else
                {
                    defaultName = m_margeItems[0].m_name;
                    defaultExpText = m_margeItems[0].m_swordExplainText;
                }
            }
        }
        // With no new draw, the first item's design ID is kept, even for items that aren't swords.
        decideHolyResID = (decideHolyResID == -1) ? m_margeItems[0].m_holyResID : decideHolyResID;


        // MergeTwoItems passes false, so the batch merge never touches the craft layer text.
        if (_isShowUI)
        {
            GameCommonManager.GetInstance().GetCraftLayer().ShowMargePotentialText(m_margePotentialStr, itemLevel);
        }

        var result = new Item();
        // The preview carries the first item's unique ID.
        result.m_itemUniqID = m_margeItems[0].m_itemUniqID;
        result.Setup(type, weapon);
        result.m_holyResID = decideHolyResID;
        result.m_swordExplainText = defaultExpText;
        result.AttachPotential(_allPotential, itemLevel);
        if (!String.IsNullOrEmpty(defaultName))
        {
            result.m_name = defaultName;
        }
        result.m_itemSpecialInfoOne = new Item.ColorSet(specialInfo);

        return result;
    }


    // 解説窓を出し終わるまで回すよう機能
    public void ShowExplainStoneBord(string _str)
    {
        // Starts the explain text reveal as a coroutine on this component, so the text keeps
        // appearing while the caller goes on.
        StartCoroutine(ShowExplainStoneBordCol(_str));
    }

    private IEnumerator ShowExplainStoneBordCol(string _str)
    {

        // Works only while a result popup from ShowCompCraftLayer is stored; m_objects[1] is the
        // explain panel and m_objects[2] holds its text.
        if (null == m_nowPopupItemUIInfo)
        {
            yield break;
        }

        GameObject explainButtonObj = m_nowPopupItemUIInfo.m_objects[1];
        Text explainText = m_nowPopupItemUIInfo.m_objects[2].GetComponent<Text>();
        explainText.text = string.Empty;
        explainButtonObj.SetActive(true);
        explainButtonObj.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);
        yield return new WaitForSeconds(1.0f);

        var sb = new System.Text.StringBuilder();
        // Takes the composed text from the word creation layer, removes newlines and splits it on
        // half-width spaces.
        string compStr = GameCommonManager.GetInstance().m_wordCreateLayer.compTextSb.ToString();
        compStr = compStr.Replace(GameCommonManager.STR_NEWLINE, string.Empty);   // 改行は消しとこ
        string[] compStrArr = compStr.Split(GameCommonManager.SPACE_HANKAKU);

        // 半角スペース挿入
        for (int j = 0; j < compStrArr.Length; ++j)
        {
            if (!String.IsNullOrEmpty(compStrArr[j]))
            {
                compStrArr[j] += " ";
            }
        }

        // Reveals two pieces per step, with a sound and 0.4 seconds apart. For example, "a b c"
        // shows "a b " and then "a b c ".
        for (int i = 0; i < compStrArr.Length; i += 2)
        {
            // Skips a pair when both pieces are empty, or when the last lone piece is empty, so no
            // silent step plays.
            if (String.IsNullOrEmpty(compStrArr[i]) &&
                (compStrArr.Length <= (i + 1) || String.IsNullOrEmpty(compStrArr[i + 1])))
            {
                continue;
            }

            sb.Append(compStrArr[i]);
            if ((i + 1) < compStrArr.Length)
            {
                sb.Append(compStrArr[i + 1]);
            }

            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.KANKAN_SEKIBAN, 1.0f, 0.5f);

            // Stops the reveal if the text component can't be found, as when the popup has been
            // destroyed.
            if (null == explainText)
            {
                break;
            }
            explainText.text = sb.ToString();
            GameUtility.Boyon(explainText.gameObject, 0.15f);

            yield return new WaitForSeconds(0.4f);
        }
    }

    public void ShowExplainButton()
    {
        if (null == m_nowPopupItemUIInfo)
        {
            return;
        }

        // m_objects[0] is the explain button that ShowCompCraftLayer also bounces to draw
        // attention to it.
        GameObject explainButtonObj = m_nowPopupItemUIInfo.m_objects[0];

        if (null == explainButtonObj)
        {
            return;
        }
        GameUtility.Boyon(explainButtonObj, 0.2f, 1.2f);
    }

    /// <summary>
    /// 文章作成窓を開くボタン
    /// </summary>
    public void OnClick_openWordCreateLayer(Item _targetItem)
    {
        m_nowPopupItemUIInfo.OpenWordCreateLayer(m_nowPopupItemUIInfo);

        // m_isWaiting keeps repeated presses from starting more than one waiting coroutine.
        if (!m_isWaiting)
        {
            StartCoroutine(WaitSettedExplainText(_targetItem));
        }

    }

    private IEnumerator WaitSettedExplainText(Item _targetItem)
    {
        m_isWaiting = true;
        WordCreateLayer wordCreateLayer = GameCommonManager.GetInstance().m_wordCreateLayer;

        // Waits while the word layer is in START or SHOW; any other state ends the wait.
        while (wordCreateLayer.m_state == BaseLayer.STATE_LAYER.SHOW ||
        wordCreateLayer.m_state == BaseLayer.STATE_LAYER.START)
        {
            yield return null;
        }

        // On CANCEL nothing is written or saved.
        if (wordCreateLayer.m_state == BaseLayer.STATE_LAYER.CANCEL)
        {
            m_isWaiting = false;
            yield break;
        }

        // The finished text goes to the target item, to the item selected in ItemLayer, and to the
        // owned copy with that selected item's ID, and the target item is then saved.
        string expString = wordCreateLayer.compTextSb.ToString();
        _targetItem.m_swordExplainText = expString;
        ItemLayer itemLayer = GameCommonManager.GetInstance().GetItemLayer();
        Item copyItem = itemLayer.m_selectItem;
        copyItem.m_swordExplainText = expString;
        Item saveItem = GameCommonManager.GetInstance().m_itemManager.SearchHaveItem(copyItem.m_itemUniqID);
        if (!object.ReferenceEquals(null, saveItem))
        {
            saveItem.m_swordExplainText = expString;
        }
        SaveLoad.SaveWeaponInfo(_targetItem, SaveLoad.SAVE_MODE_LIST);

        m_isWaiting = false;
    }

    /// <summary>
    /// 色数に応じて画像くるくるさせる
    /// </summary>
    private IEnumerator KurukuruUp(Item _item, ItemUIInfo _itemUIInfo, Dictionary<string, int> _addPointDic, bool _isShowUI = true)
    {
        // 普通のアイテムなら弾く
        if (_addPointDic == null)
        {
            // A null dictionary means nothing was added, so there is nothing to scale.
            yield break;
        }

        // デフォルトは黒
        Vector3 colorVec = new Vector3();

        var specialInfo = _item.m_itemSpecialInfoOne;

        // 装備強化がなかったら鬼強化チェックもやらなくていい
        if (specialInfo.num <= 0 || specialInfo.color == Weapon.COLOR.NONE)
        {
            yield break;
        }

        int num = specialInfo.num;
        // Each bonus point adds ten percent: num 3 gives a rate of 1.3.
        float rate = 1.0f + 0.1f * specialInfo.num;

        if (_isShowUI)
        {
            string texPath = Weapon.COLOR_TEXTURE[(int)specialInfo.color];
            // The rate text always uses the YELLOW entry, whatever the bonus color is; the ore
            // image uses the bonus color's texture.
            colorVec = Weapon.COLOR_TEXT[(int)Weapon.COLOR.YELLOW];
            Texture2D texture = GameCommonManager.GetInstance().m_resManager.GetResource<Texture2D>(texPath);
            GameObject resObj = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>(
                "Prefab/UI/OreImage");

            yield return new WaitForSeconds(0.3f);

            // At most ten ore images fly, even for larger num.
            int effectNum = Math.Min(num, 10);
            GameObject[] oreImageObj = new GameObject[effectNum];
            for (int i = 0; i < effectNum; ++i)
            {
                oreImageObj[i] = Instantiate(resObj);
                oreImageObj[i].transform.SetParent(GameCommonManager.GetInstance().m_mainCanvas.transform);
                oreImageObj[i].transform.localPosition = new Vector3(0, 0, 0)
                    + new Vector3(UnityEngine.Random.Range(-200, 200), -200, 0);
                oreImageObj[i].transform.localScale = new Vector3(1, 1, 1);
                oreImageObj[i].transform.localEulerAngles = new Vector3(0, 0, 0);
                GameUtility.ChangeTexture(oreImageObj[i].GetComponent<Image>(), texture);
            }

            for (int i = 0; i < effectNum; ++i)
            {
                Sequence seq = DOTween.Sequence();
                // Each image starts 0.1 seconds after the one before it, with its own sound, then
                // moves to the center while shrinking over 0.5 seconds.
                seq.AppendInterval(i * 0.1f);
                seq.AppendCallback(() =>
                {
                    GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.BUSYUN, 1.0f, 0.5f);
                });
                seq.Append(oreImageObj[i].transform.DOLocalMove(new Vector3(0, 0, 0), 0.5f));
                seq.Join(oreImageObj[i].transform.DOScale(new Vector3(0, 0, 0), 0.5f));
            }
            yield return new WaitForSeconds(0.1f * effectNum);
            foreach (var obj in oreImageObj)
            {
                Destroy(obj);
            }
        }

        // キー抜き出して参照
        List<string> keyList = new List<string>(_addPointDic.Keys);

        // 追加値の書き換え
        Dictionary<string, int> newAddPointDic = new Dictionary<string, int>();
        foreach (var key in keyList)
        {
            // The cast truncates toward zero. For an addition of 5 and a rate of 1.3, 6.5 becomes
            // 6, so the item gains 1 more.
            newAddPointDic.Add(key, (int)(_addPointDic[key] * rate));
        }

        // 変化分の算出
        Dictionary<string, int> diffPointDic = new Dictionary<string, int>();
        bool isShow = false;
        foreach (var key in keyList)
        {
            int diffVal = newAddPointDic[key] - _addPointDic[key];
            // A negative addition scales to a larger negative: -5 at 1.3 gives -6, a difference of
            // -1.
            diffPointDic.Add(key, diffVal);// マイナス切り替わることありえるし
            if (0 < diffVal)
            {
                isShow = true;
            }
        }

        // The difference is applied to the item on both paths, before the UI checks, so the silent
        // batch merge gets the bonus too.
        _item.RaiseAllPotentialsVal(diffPointDic);

        // 変化がなかった場合終わる
        if (!isShow)
        {
            yield break;
        }

        if (!_isShowUI)
        {
            yield break;
        }

        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.CURE, 1.0f, 0.5f);

        GameObject rateTextParent = _itemUIInfo.m_oreScoreUpRateTextList;
        Text[] rateText = rateTextParent.GetComponentsInChildren<Text>();
        rateText[0].text = "×" + rate.ToString("f1");
        foreach (Text text in rateText)
        {
            text.color = new Color(colorVec.x, colorVec.y, colorVec.z);
        }
        GameUtility.ShowCanvasObjAndFadeOut(rateTextParent, 2.0f, "ORE_FADE");

        _itemUIInfo.m_weaponTotalScore.text = _item.GetTotalScore().ToString();
        _itemUIInfo.m_potentialText.text = _item.GetPotentialTextOnlyStr(true);
        _itemUIInfo.m_potentialTextValue.text = _item.GetPotentialTextOnlyValue(true, false, newAddPointDic);
        // 加算分
        var diffText = new System.Text.StringBuilder();
        // Builds one line for each non-zero potential, in dictionary order. A line shows "+n" only
        // where the bonus rose that value and is blank otherwise.
        foreach (var pair in _item.GetPotentialDic())
        {
            if (0 == pair.Value)
            {
                continue;
            }

            string key = pair.Key;
            if (diffPointDic.ContainsKey(key) && 0 < diffPointDic[key])
            {
                diffText.Append("+");
                diffText.Append(diffPointDic[key].ToString());
            }
            diffText.Append(GameCommonManager.STR_NEWLINE);
        }
        _itemUIInfo.m_colorRaiseText.text = diffText.ToString();
        GameUtility.ShowCanvasObjAndFadeOut(_itemUIInfo.m_colorRaiseText.gameObject, 2.0f, "COLOR_POINT_TEXT");
    }

    public void MergAll()
    {
        // Starts the batch merge on this component; MergAllCol can also be started directly.
        StartCoroutine(MergAllCol());
    }

    public IEnumerator MergAllCol()
    {
        var allItemList = GameCommonManager.GetInstance().m_itemManager.GetHaveItemList();
        // With no owned items nothing happens and no popup is shown.
        int craftNum = allItemList.Count;
        if (craftNum <= 0)
        {
            yield break;
        }


        // レベルを低い順に並び替える
        allItemList.Sort((Item a, Item b) => { return a.m_level - b.m_level; });

        // 錬成情報の文字
        var mergeStr = new StringBuilder();

        GameCommonManager.GetInstance().m_loadingMarkManager.ActiveBlueLoadingMark();

        var targetLevel = 0;
        // Levels 0 to 99 are scanned from the lowest up, and the loop stops after the first level
        // where any pair merged. Each call therefore merges only one level: with one eligible item
        // at level 0 and five at level 1, two level 1 pairs merge and one item remains.
        for (targetLevel = 0; targetLevel < 100; ++targetLevel)
        {
            // The inventory is read again for each level, so items created by earlier merges are
            // found by their new level.
            var haveAllList = GameCommonManager.GetInstance().m_itemManager.GetHaveItemList();
            var findItems = haveAllList.FindAll((Item a) => { return a.m_level == targetLevel; });
            var findItemList = new List<Item>();
            foreach (var findItem in findItems)
            {
                if (!IsAllMergeItem(findItem))
                {
                    continue;
                }

                findItemList.Add(findItem);
            }

            bool isMerge = false;
            // Pairs items in list order; an odd item out is left unmerged.
            while (2 <= findItemList.Count)
            {
                mergeStr.Append(findItemList[0].m_name);
                mergeStr.Append(GameCommonManager.STR_LV);
                mergeStr.Append(findItemList[0].m_level.ToString());
                mergeStr.Append(" + ");
                mergeStr.Append(findItemList[1].m_name);
                mergeStr.Append(GameCommonManager.SPACE_HANKAKU);
                mergeStr.Append(GameCommonManager.STR_LV);
                mergeStr.Append(findItemList[1].m_level.ToString());

                // MergeTwoItems leaves m_preItemInfo set to the preview of the pair just merged.
                // Its name and level are logged before it is cleared for the next pair.
                yield return StartCoroutine(MergeTwoItems(findItemList[0], findItemList[1]));

                mergeStr.Append(" = ");
                mergeStr.Append(m_preItemInfo.m_name);
                mergeStr.Append(GameCommonManager.STR_LV);
                mergeStr.Append(m_preItemInfo.m_level.ToString());
                mergeStr.Append(GameCommonManager.STR_NEWLINE);
                m_preItemInfo = null;

                findItemList.RemoveAt(0);
                findItemList.RemoveAt(0);

                isMerge = true;
            }

            // 終わったら次のインターバルへ
            if (isMerge)
            {
                break;
            }
        }

        // An empty log means no level had two eligible items, so a message is shown and no layer
        // is reset.
        if (String.IsNullOrEmpty(mergeStr.ToString()))
        {
            GameUtility.ShowBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000);
            GameUtility.ShowPopup(GameUtility.SearchNormalText((int)GameCommonManager.ID_FIELD_TEXT.TEXT_97),
                string.Empty,
                delegate ()
                {
                    GameUtility.CloseBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000);
                    GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.MENU_CANCEL, 1.0f, 0.5f);
                });
            GameCommonManager.GetInstance().m_loadingMarkManager.DeactiveBlueLoadingMark();
            yield break;
        }

        // Resets the craft layer, the slots and the item layer. Then, after one frame's wait, it
        // reopens the item layer so it is rebuilt from the new inventory.
        GameCommonManager.GetInstance().GetCraftLayer().ResetLayer();
        GameCommonManager.GetInstance().m_craftManager.ResetMargeItem();
        GameCommonManager.GetInstance().GetItemLayer().ResetData();
        // 残骸をなくして初期化
        yield return null;
        GameCommonManager.GetInstance().OpenItemLayer();

        GameUtility.ShowBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000);
        {
            GameObject popup_LevelUP = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>(
                "Prefab/UI/Popup_mergeInfo");
            GameObject obj = Instantiate(popup_LevelUP);

            obj.transform.SetParent(GameCommonManager.GetInstance().m_mainCanvas.transform);
            obj.transform.localEulerAngles = new Vector3(0, 0, 0);
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localScale = popup_LevelUP.transform.localScale;
            Popup popup = obj.gameObject.GetComponent<Popup>();
            // The popup lists every merge line, and its title uses targetLevel, which still holds
            // the level where the loop stopped.
            popup.ShowPopup(mergeStr.ToString(), "合成了Lv." + targetLevel.ToString() + "的道具！",
                delegate ()
                {
                    GameUtility.CloseBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000);
                    GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.MENU_CANCEL, 1.0f, 0.5f);
                });
        }


        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.KANKAN, 1.0f, 0.5f);

        GameCommonManager.GetInstance().m_loadingMarkManager.DeactiveBlueLoadingMark();
    }

    /// <summary>
    /// 全合成できるかをチェックする
    /// 事情で一部ハードコーティング
    /// </summary>
    private bool IsAllMergeItem(Item _item)
    {

        // Housing items and weapons never join the batch merge, whatever the saved setting.
        if (_item.GetItemType() == Item.TYPE_ITEM.HOME_MEATS || _item.GetItemType() == Item.TYPE_ITEM.WEAPON)
        {
            return false;
        }
        // Bits 1 to 6 of the saved setting allow weeds, mushrooms, machines, ore, pitfalls and
        // fire places, in that order; bit 0 is not read. A setting of 2, for example, allows weeds
        // and excludes the other five. Types not listed here always pass.
        int allMergeSetting = SaveLoad.Load<int>(SaveLoad.SAVE_KEY.ALL_MERGE_SETTING);
        //雑草
        if (((allMergeSetting >> 1) & 1) == 0 &&
            _item.GetItemType() == Item.TYPE_ITEM.WARA)
        {
            return false;
        }
        //きのこ
        else if (((allMergeSetting >> 2) & 1) == 0 &&
            _item.GetItemType() == Item.TYPE_ITEM.MUSHROOM_COMEON)
        {
            return false;
        }
        //機械
        else if (((allMergeSetting >> 3) & 1) == 0 &&
            0 != (Item.TYPE_ITEM.MACHINE & _item.GetItemType()))
        {
            return false;
        }
        //鉱石
        else if (((allMergeSetting >> 4) & 1) == 0 &&
            _item.GetItemType() == Item.TYPE_ITEM.RAINBOW_ORE)
        {
            return false;
        }
        //落とし穴
        else if (((allMergeSetting >> 5) & 1) == 0 &&
            _item.GetItemType() == Item.TYPE_ITEM.PITFALLS)
        {
            return false;
        }
        //たき火
        else if (((allMergeSetting >> 6) & 1) == 0 &&
            _item.GetItemType() == Item.TYPE_ITEM.FIRE_PLACE)
        {
            return false;
        }

        return true;

    }

    private IEnumerator MergeTwoItems(Item _item1, Item _item2)
    {
        // Fills the slots directly, which skips PutItem's checks and slot marks, and leaves putNum
        // unchanged.
        if (object.ReferenceEquals(null, _item1) || object.ReferenceEquals(null, _item2))
        {
            yield break;
        }

        m_margeItems[0] = _item1;
        m_margeItems[1] = _item2;
        // Builds the preview without UI, as StartCraftItem requires, and sets m_isMargeOK and
        // possibly m_isDiffHolySword for this pair.
        m_preItemInfo = GetMargeItemInfo(ref m_margeItemPotentialAll, false);
        yield return StartCoroutine(StartCraftItem(_item1, _item2, false, false));

        // Clears the slots again after the silent craft, so the next pair starts with empty slots.
        ResetMargeItem();
    }
}
