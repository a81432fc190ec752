/*
 * Keeps the player's purchase record (stones unlocked by video or by gems, ad removal, gem count,
 * cat count) and handles buying items, watching reward videos and restoring store purchases. The
 * record is held in one PurchaseInfo object, rebuilt from a text string by CreatePurchaseInfo and
 * written back through CreatePurchaseString. Every change goes through UpdatePurchaseInfo, which
 * stores the new string both on the server and in local save. Buying starts at OnClick_purchase,
 * which asks for confirmation and then calls Purchase_Popup to check gems, limits and network
 * before granting the item. A separate timer path shows the video button (obj) again once 1800
 * seconds have passed since the last watch, counting down in infotext meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections;
using com.norriria.gameworks;

public class PurchaseManager : MonoBehaviour
{
    /// <summary>
    /// Video reward button object; CheckCrystalMovieButton hides it and CountDown shows it again
    /// when the wait ends.
    /// </summary>
    public GameObject obj;

    /// <summary>
    /// Shows the remaining wait time while the video button is hidden, and is cleared when the
    /// countdown ends.
    /// </summary>
    public Text infotext;

    /// <summary>
    /// Unix seconds string read from PlayerPrefs key "time111" on the last video request.
    /// </summary>
    private string oldTime;

    private string newTime;

    /// <summary>
    /// Seconds between the stored timestamp and now, passed into CountDown.
    /// </summary>
    private long time;

    /// <summary>
    /// アイテムの番号
    /// </summary>
    public enum ID_PURCHASE_ITEM
    {
        //課金
        GEM_500 = 0,
        /// <summary>
        /// Values are cast straight from the int a button passes to OnClick_purchase, so button
        /// numbers must match these; 99 is used for restore and has no member here.
        /// </summary>
        GEM_1500 = 1,
        GEM_3000 = 2,
        //ゲーム内課金 
        STONE_10 = 3,     //未解放石10個
        STONE_40 = 4,     //未解放石40個
        DELETE_ADS = 5,   //広告削除
        CAT_1 = 6,        //猫１匹
        CAT_3 = 7,        //猫３匹
        //それ以外
        DUMMY = 8,
        NONE = 9,
    }

    /// <summary>
    /// 課金情報
    /// </summary>
    public enum PURCHASE_INFO
    {
        /// <summary>
        /// Each member is mapped to a text key in INFO_KEY and to a field of PurchaseInfo; a new
        /// member needs entries in both, in CreatePurchaseString and in the parse switch of
        /// CreatePurchaseInfo.
        /// </summary>
        NUM_STONE_VIDEO = 0,    //動画で解放した石板の数
        NUM_STONE_PURCHASE = 1, //課金商品で解放してもらった石板の数
        DELETE_ADS = 2,         //広告削除
        GEM_NUM = 3,            //宝石の数
        CAT_NUM = 4,            //猫の数 
    }

    /// <summary>
    /// 追加でセーブしてほしい課金情報
    /// </summary>
    public class PurchaseInfo
    {
        /// <summary>
        /// Fields start at 0/false, which CreatePurchaseInfo leaves in place for any key that is
        /// missing or fails to parse.
        /// </summary>
        public int openStoneNum_video;
        public int openStoneNum_purchase;
        public bool deleteADs;
        public int gem_num;
        public int cat_num;
    }

    //課金情報からセーブ用文字列への変換に必要な情報
    private readonly string WORD_BREAK = "@";
    /// <summary>
    /// Parsing finds each key by plain substring search, so no key text may appear inside another
    /// entry's key or value.
    /// </summary>
    private static Dictionary<PURCHASE_INFO, string> INFO_KEY = new Dictionary<PURCHASE_INFO, string>()
    {
        { PURCHASE_INFO.NUM_STONE_VIDEO,"Video="},
        { PURCHASE_INFO.NUM_STONE_PURCHASE,"Purchase="},
        { PURCHASE_INFO.DELETE_ADS,"ADs="},
        { PURCHASE_INFO.GEM_NUM,"Gem="},
        { PURCHASE_INFO.CAT_NUM,"Cat="},
    };

    //課金アイテムの情報
    public class BILLING_INFO
    {
        /// <summary>
        /// Store product identifier compared against restore IDs in Restore.
        /// </summary>
        public string billingID = string.Empty;
        public ProductType productType;

        public BILLING_INFO(string _id, ProductType _type)
        {
            billingID = _id;
            productType = _type;
        }
    }

    //課金アイテムの情報参照
    public static Dictionary<ID_PURCHASE_ITEM, BILLING_INFO> BILLING_DIC = new Dictionary<ID_PURCHASE_ITEM, BILLING_INFO>()
    {
        //消費型
        { ID_PURCHASE_ITEM.GEM_500,  new BILLING_INFO("gem.500",ProductType.Consumable ) },
        { ID_PURCHASE_ITEM.GEM_1500, new BILLING_INFO("gem.1500",ProductType.Consumable) },
        { ID_PURCHASE_ITEM.GEM_3000, new BILLING_INFO("gem.3000",ProductType.Consumable) },
        //非消費型
        { ID_PURCHASE_ITEM.DELETE_ADS , new BILLING_INFO("delete.ads",ProductType.NonConsumable)},
        
    };

    /// <summary>
    /// Null until CreatePurchaseInfo runs; UpdatePurchaseInfo and IsGettedPurchaseInfo use null to
    /// mean the record was never fetched.
    /// </summary>
    private PurchaseInfo m_purchaseInfo;

    public PurchaseInfo GetPurchaseInfo()
    {
        return m_purchaseInfo;
    }

    // 最大所持石数（課金、動画問わず）
    private static int MAX_STONE_NUM = 500;

    //開始時処理
    private void Start()
    {
        // Decides at startup whether the video button is visible or a countdown is running.
        CheckCrystalMovieButton();
    }

    //毎フレーム処理
    private void Update()
    {

    }

    //動画再生されたとき
    public void OnClick_video()
    {
        Debug.Log("video再生おされた");

        // Offline players get a popup and no video, since the reward must be saved to the server.
        if (Network.GetNetworkState() == Network.MODE_ONLINE.OFFLINE)
        {
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);
            GameUtility.ShowPopup(GameUtility.SearchNormalText(98), null, null, null, true, new Vector2(0f, 0f));
            return;
        }

        // The video is shown only when the ad manager reports a loaded reward; otherwise the tap
        // is just logged.
        if (SingletonMono<GameAdManager>.Instance.getRewardOK())
        {
            //動画を再生
            SingletonMono<GameAdManager>.Instance.ShowVideo(() => Comp_video(), () => { });
        }
        else
        {
            Debug.Log("リワード動画のロードがされていなかった");
        }
    }

    private void Comp_video()
    {
        Debug.Log("視聴完了イベント");

        // Runs as a coroutine because the reward may have to wait for the server record first.
        StartCoroutine(Comp_videoCol());
    }

    /// <summary>
    /// Fetches the record if needed, then counts one video stone and, if the stone list is open,
    /// unlocks one stone there at once.
    /// </summary>
    private IEnumerator Comp_videoCol()
    {
        //--------------------------------
        // 課金情報を取れていなければもう一度取る
        // リクエスト結果が帰ってきたらボタン有効化
        yield return StartCoroutine(GetPurchaseInfoFromSearverCol());

        // 解放数増やす
        UpdatePurchaseInfo(PURCHASE_INFO.NUM_STONE_VIDEO, 1);

        // 石板リスト開いていたら
        WeaponListLayer weaponLayer = GameCommonManager.GetInstance().GetOpeningLayer().m_weaponList.GetComponent<WeaponListLayer>();
        // When the list is closed the count is saved but no stone is opened in the UI here.
        if (weaponLayer.m_isOpen)
        {
            // 石板を解放する
            weaponLayer.OpenStone(1);
            //売切レベル以外だったらボタンを閉じる
            weaponLayer.CloseVideoButton();
        }
    }


    /// <summary>
    /// 文字列作製ここから追加されていったら、setupもいじって
    /// 作製するための文字列
    /// </summary>
    /// <param name="_info"></param>
    /// <returns></returns>
    public string CreatePurchaseString(PurchaseInfo _info)
    {
        // Writes each field as key, value and "@"; e.g. video 2, purchase 10, gems 500, ads off,
        // cats 1 gives "Video=2@Purchase=10@Gem=500@ADs=False@Cat=1@". Field order differs from
        // INFO_KEY, which does not matter because parsing searches for each key.
        StringBuilder sb = new StringBuilder();

        sb.Append(INFO_KEY[PURCHASE_INFO.NUM_STONE_VIDEO]);
        sb.Append(_info.openStoneNum_video);
        sb.Append(WORD_BREAK);

        sb.Append(INFO_KEY[PURCHASE_INFO.NUM_STONE_PURCHASE]);
        sb.Append(_info.openStoneNum_purchase);
        sb.Append(WORD_BREAK);

        sb.Append(INFO_KEY[PURCHASE_INFO.GEM_NUM]);
        sb.Append(_info.gem_num);
        sb.Append(WORD_BREAK);

        sb.Append(INFO_KEY[PURCHASE_INFO.DELETE_ADS]);
        // A bool appends as "True"/"False", which bool.TryParse reads back case-insensitively.
        sb.Append(_info.deleteADs);
        sb.Append(WORD_BREAK);

        sb.Append(INFO_KEY[PURCHASE_INFO.CAT_NUM]);
        sb.Append(_info.cat_num);
        // The trailing "@" lets the parser find an end marker after the last value too.
        sb.Append(WORD_BREAK);

        return sb.ToString();
    }

    /// <summary>
    /// 保存からロードして課金情報を作製
    /// </summary>
    public void CreatePurchaseInfoFromSave()
    {
        //保存からロード
        string saveStr = SaveLoad.Load<string>(SaveLoad.SAVE_KEY.PURCHASE_ALL_INFO);

        // Local save is only a fallback source; GetPurchaseInfoFromSearverCol overwrites it with
        // the server string when they differ.
        CreatePurchaseInfo(saveStr);
    }

    /// <summary>
    /// 課金情報の作製
    /// </summary>
    /// <param name="_purchaseStr">セーブ文字列</param>
    /// <returns>作製完了したかどうか</returns>
    public bool CreatePurchaseInfo(string _purchaseStr)
    {
        // The record is replaced before the empty check, so even on empty input
        // IsGettedPurchaseInfo reports true with all values zero.
        m_purchaseInfo = new PurchaseInfo();

        if (string.IsNullOrEmpty(_purchaseStr))
        {
            Debug.Log("課金情報strが空でしたので情報作れませんでした");

            return false;
        }

        //ここから最新版チェック
        foreach (var item in INFO_KEY)
        {
            // For "Gem=" in "Video=2@Gem=500@", index is 8, startIndex 12, and the next "@" at 15
            // gives the substring "500".
            int index = _purchaseStr.IndexOf(item.Value);
            if (index == -1)
            {
                // A missing key keeps the default value, so older strings with fewer fields still
                // load.
                continue;
            }
            int startIndex = index + item.Value.Length;
            string _data = _purchaseStr.Substring(startIndex, _purchaseStr.IndexOf(WORD_BREAK, startIndex) - startIndex);

            if (string.Empty == _data)
            {
                continue;
            }
            switch (item.Key)
            {
                case PURCHASE_INFO.NUM_STONE_VIDEO:
                    int video = 0;
                    // Values that fail to parse are skipped, leaving that field at its default.
                    if (int.TryParse(_data, out video))
                    {
                        m_purchaseInfo.openStoneNum_video = video;
                    }
                    break;
                case PURCHASE_INFO.NUM_STONE_PURCHASE:
                    int purchase = 0;
                    if (int.TryParse(_data, out purchase))
                    {
                        m_purchaseInfo.openStoneNum_purchase = purchase;
                    }
                    break;
                case PURCHASE_INFO.GEM_NUM:
                    int gem = 0;
                    if (int.TryParse(_data, out gem))
                    {
                        m_purchaseInfo.gem_num = gem;
                    }
                    break;
                case PURCHASE_INFO.DELETE_ADS:
                    bool ad = false;
                    if (bool.TryParse(_data, out ad))
                    {
                        m_purchaseInfo.deleteADs = ad;
                    }
                    break;
                case PURCHASE_INFO.CAT_NUM:
                    int cat = 0;
                    if (int.TryParse(_data, out cat))
                    {
                        m_purchaseInfo.cat_num = cat;
                    }
                    break;
                default:
                    break;
            }
        }

        // The gem counter on screen is refreshed only when a non-empty string was parsed.
        GameCommonManager.GetInstance().m_text_gem.text = m_purchaseInfo.gem_num.ToString();

        return true;
    }

    /// <summary>
    /// 課金情報を変更 
    /// ゲーム内通貨も含める
    /// </summary>
    /// <param name="_INFO_ID">情報ID</param>
    /// <param name="_addVal">増減させる値 ボタンのみの時放置</param>
    /// <param name="_useGem">使用する宝石 段落ボタンの時放置</param>
    /// <returns></returns>
    public bool UpdatePurchaseInfo(PURCHASE_INFO _INFO_ID, int _addVal, int _useGem = 0)
    {
        // Returns false without saving when no record has been built yet.
        if (m_purchaseInfo == null)
        {
            Debug.Log("課金情報取得してないです");
            return false;
        }

        // _addVal may be negative to lower a count; it is added without any bound check.
        switch (_INFO_ID)
        {
            case PURCHASE_INFO.NUM_STONE_VIDEO:
                m_purchaseInfo.openStoneNum_video += _addVal;
                break;
            case PURCHASE_INFO.NUM_STONE_PURCHASE:
                m_purchaseInfo.openStoneNum_purchase += _addVal;
                break;
            case PURCHASE_INFO.DELETE_ADS:
                // Ad removal can only be turned on here; any value other than 1 leaves it
                // unchanged.
                if (1 == _addVal)
                {
                    m_purchaseInfo.deleteADs = true;
                }
                break;
            case PURCHASE_INFO.GEM_NUM:
                m_purchaseInfo.gem_num += _addVal;
                break;
            case PURCHASE_INFO.CAT_NUM:
                m_purchaseInfo.cat_num += _addVal;
                break;
            default:
                break;
        }

        // Gems are spent after the item count is raised, so one call both grants and pays; callers
        // check the balance first through CanSubGems.
        if (0 < _useGem)
        {
            m_purchaseInfo.gem_num -= _useGem;
        }

        // The full record is serialized after every change, so the server and local copies always
        // hold the complete current state.
        string saveStr = CreatePurchaseString(m_purchaseInfo);

        //サーバーにセーブ 逐一行うとかかるので一時的
        Network.SendUserData(-1, -1, null, saveStr);

        //ローカルセーブ
        SaveLoad.Save<string>(SaveLoad.SAVE_KEY.PURCHASE_ALL_INFO, saveStr);

        return true;
    }
    /// <summary>
    /// 課金情報を取得済みか
    /// </summary>
    /// <returns>取得済みなら true </returns>
    public bool IsGettedPurchaseInfo()
    {
        // True after any CreatePurchaseInfo call, even one that failed on an empty string.
        return null != m_purchaseInfo;
    }

    /// <summary>
    /// 課金情報をサーバーから取得する
    /// </summary>
    public IEnumerator GetPurchaseInfoFromSearverCol()
    {
        // Once a record exists the server is not asked again in this session.
        if (null != m_purchaseInfo)
        {
            yield break;
        }

        Debug.Log("課金情報取得要求");
        Network.GetPurchaseStr();

        // Polls once per frame until the network layer fills tmp_purchaseInfo; if it never does,
        // this coroutine and its caller wait forever.
        while (null == Network.tmp_purchaseInfo)
        {
            yield return null;
        }
        Debug.Log("課金情報取得完了");

        bool ret = CreatePurchaseInfo(Network.tmp_purchaseInfo);

        // Copied before clearing so the comparison below still sees the server string.
        string netStr = Network.tmp_purchaseInfo;

        // 作成成功したならclear
        if (ret)
        {
            // The shared buffer is left set when parsing failed, so a later call would reuse the
            // same string without a new request.
            Network.tmp_purchaseInfo = null;
        }

        //セーブ改竄確認
        string saveStr = SaveLoad.Load<string>(SaveLoad.SAVE_KEY.PURCHASE_ALL_INFO);
        // The server string wins: any difference from local save is treated as tampering and local
        // save is overwritten.
        if ((saveStr != netStr))
        {
            //改竄有
            Debug.LogWarning("不正検知 強制セーブ");
            SaveLoad.Save<string>(SaveLoad.SAVE_KEY.PURCHASE_ALL_INFO, netStr);
        }
    }

    /// <summary>
    /// 課金ボタン押してpopupで収集する場合
    /// OKで処理呼び出し
    /// </summary>
    /// <param name="_num"></param>
    private void Purchase_Popup(int _num)
    {
        // The cast is done before the check for 99, so the restore case logs a number with no enum
        // name.
        ID_PURCHASE_ITEM itemID = (ID_PURCHASE_ITEM)_num;

        // Checked again here because the confirmation popup can be accepted after the connection
        // drops.
        if (Network.GetNetworkState() == Network.MODE_ONLINE.OFFLINE)
        {
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);
            GameUtility.ShowPopup(GameUtility.SearchNormalText(98), null, null, null, true, new Vector2(0f, 0f));
            return;
        }

        Debug.Log("課金 id=" + _num + " " + itemID);

        // 全部の課金復旧
        // 個々の課金とは別にするため
        if (_num == 99)
        {
            Restore();
            return;
        }

        // useGems is read but the balance check is done inside CanSubGems.
        int useGems = GetPurchaseInfo().gem_num;

        int needGems;
        // 課金できるか
        if (!CanSubGems(itemID, out needGems))
        {

            // 宝石増やすUIへ
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);
            string popupTxt = "宝石不够。要打开购买宝石的界面吗？";
            GameUtility.ShowPopup(popupTxt, string.Empty, new UnityAction(() =>
            {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);
                Debug.Log("OK押された");
                // OK moves the opening layer to the purchase page with index 0.
                GameCommonManager.GetInstance().GetOpeningLayer().OnClick_purchaseChange(0);
            }), new UnityAction(() =>
            {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);
                Debug.Log("キャンセル押された");
            }), false);
            return;
        }

        int nowCatNum = m_purchaseInfo.cat_num;
        int buyCat = 0;
        // Only cat items add to the count; for others buyCat stays 0 and the check only blocks
        // when the player already has over 15.
        if (ID_PURCHASE_ITEM.CAT_1 == itemID)
        {
            buyCat = 1;
        }
        else if (ID_PURCHASE_ITEM.CAT_3 == itemID)
        {
            buyCat = 3;
        }

        // Limit of 15 cats: 12 owned plus CAT_3 gives 15 and is allowed, 13 plus 3 gives 16 and is
        // refused.
        if (15 < nowCatNum + buyCat)
        {
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);
            string popupTxt = "十分抱歉。\n最多只能养15只猫。";
            GameUtility.ShowPopup(popupTxt, string.Empty, null, null, true);
            return;
        }

        // 石板数限界確認
        if (ID_PURCHASE_ITEM.STONE_10 == itemID || ID_PURCHASE_ITEM.STONE_40 == itemID)
        {
            // Stone packs are refused once the total reaches MAX_STONE_NUM, however many the pack
            // would add.
            if (IsOverMaxStone())
            {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);
                string popupTxt = "十分抱歉。\n拿不下更多石板。";
                GameUtility.ShowPopup(popupTxt, string.Empty, null, null, true);
                return;
            }
        }


        switch (itemID)
        {
            case ID_PURCHASE_ITEM.GEM_500:
            case ID_PURCHASE_ITEM.GEM_1500:
            case ID_PURCHASE_ITEM.GEM_3000:
            // Real-money items go to the billing object and return early; their reward arrives
            // later through SuccessRealMonneyPurchase.
            case ID_PURCHASE_ITEM.DELETE_ADS:
                // これは別課金サービス ここに組み込むと同時課金でバグが起こります
                GameCommonManager.GetInstance().m_billingObj.Purchasing(itemID);
                return;
            case ID_PURCHASE_ITEM.STONE_10:
                // Adds 10 purchased stones and takes needGems (500) in the same save.
                UpdatePurchaseInfo(PURCHASE_INFO.NUM_STONE_PURCHASE, 10, needGems);
                // 石板リスト開いていたら
                WeaponListLayer weaponLayer_10 = GameCommonManager.GetInstance().GetOpeningLayer().m_weaponList.GetComponent<WeaponListLayer>();
                if (weaponLayer_10.m_isOpen)
                {
                    // 石板を解放する
                    weaponLayer_10.OpenStone(10);
                }
                break;
            case ID_PURCHASE_ITEM.STONE_40:
                // Adds 40 purchased stones and takes 1500 gems.
                UpdatePurchaseInfo(PURCHASE_INFO.NUM_STONE_PURCHASE, 40, needGems);
                // 石板リスト開いていたら
                WeaponListLayer weaponLayer_40 = GameCommonManager.GetInstance().GetOpeningLayer().m_weaponList.GetComponent<WeaponListLayer>();
                if (weaponLayer_40.m_isOpen)
                {
                    // 石板を解放する
                    weaponLayer_40.OpenStone(40);
                }
                break;
            case ID_PURCHASE_ITEM.CAT_1:
                // Cats are only counted; no UI is updated here.
                UpdatePurchaseInfo(PURCHASE_INFO.CAT_NUM, 1, needGems);
                break;
            case ID_PURCHASE_ITEM.CAT_3:
                UpdatePurchaseInfo(PURCHASE_INFO.CAT_NUM, 3, needGems);
                break;
            default:
                Debug.Log("知らないアイテムIDです" + itemID);
                return;
        }

        // The purchase sound plays only for items granted here, not for the store items that
        // returned above.
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.REGI);
    }

    /// <summary>
    /// 取引ボタンを押したときの処理
    /// </summary>
    /// <param name="_num">この数字はItemIDを入れます</param>
    public void OnClick_purchase(int _num)
    {
        // The int comes from the button and must match an ID_PURCHASE_ITEM value or 99.
        ID_PURCHASE_ITEM id = (ID_PURCHASE_ITEM)_num;

        if (Network.GetNetworkState() == Network.MODE_ONLINE.OFFLINE)
        {
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);
            GameUtility.ShowPopup(GameUtility.SearchNormalText(98), null, null, null, true, new Vector2(0f, 0f));
            return;
        }

        int needGems = 0;
        // Only the price is used here; whether the player can pay is checked later in
        // Purchase_Popup.
        CanSubGems(id, out needGems);

        StringBuilder sb = new StringBuilder("使用了");
        sb.Append(needGems.ToString());
        sb.Append("个宝石");

        // Only the four gem-priced items get a confirmation; real-money items, restore and unknown
        // IDs go straight to Purchase_Popup.
        bool purchase = false;

        switch (id)
        {
            case ID_PURCHASE_ITEM.STONE_10:
                sb.Append("要增加10个石板吗？");
                purchase = true;
                break;
            case ID_PURCHASE_ITEM.STONE_40:
                sb.Append("要增加40个石板吗？");
                purchase = true;
                break;
            case ID_PURCHASE_ITEM.CAT_1:
                sb.Append("要增加1只猫吗？");
                purchase = true;
                break;
            case ID_PURCHASE_ITEM.CAT_3:
                sb.Append("要增加3只猫吗？");
                purchase = true;
                break;
            default:
                break;
        }

        if (purchase)
        {
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);
            GameUtility.ShowPopup(
                sb.ToString(),
                null,
                () =>
                {
                    // OK runs the real purchase checks; cancel only plays a sound.
                    Purchase_Popup(_num);
                },
                () =>
                {
                    GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL);
                },
                false,
                new Vector2(0f, 0f));
        }
        else
        {
            Purchase_Popup(_num);
        }
    }
    /// <summary>
    /// 宝石減らせるか？
    /// </summary>
    /// <param name="_purchaseID">商品id</param>
    /// <param name="_needGems">必要な宝石</param>
    /// <returns>true 使える </returns>
    private bool CanSubGems(ID_PURCHASE_ITEM _purchaseID, out int _needGems)
    {
        // Reads the record without a null check, so the record must already be loaded.
        int haveGem = GetPurchaseInfo().gem_num;
        int needGem = 0;

        switch (_purchaseID)
        {
            // 実課金
            case ID_PURCHASE_ITEM.GEM_500:
            case ID_PURCHASE_ITEM.GEM_1500:
            case ID_PURCHASE_ITEM.GEM_3000:
                needGem = 0;
                break;

            // 石板解放
            case ID_PURCHASE_ITEM.STONE_10:
                needGem = 500;
                break;
            // 石板解放
            case ID_PURCHASE_ITEM.STONE_40:
                needGem = 1500;
                break;
            // 広告削除
            case ID_PURCHASE_ITEM.DELETE_ADS:
                needGem = 0;
                break;
            // 猫
            case ID_PURCHASE_ITEM.CAT_1:
                needGem = 1500;
                break;
            case ID_PURCHASE_ITEM.CAT_3:
                needGem = 3000;
                break;

            // Unknown IDs cost 0 gems and therefore count as affordable.
            default:
                break;
        }

        _needGems = needGem;

        // Equal counts are enough: 1500 gems buys CAT_1 and leaves 0.
        return needGem <= haveGem;

    }

    /// <summary>
    /// いま所持している石板の総数
    /// 動画解放 + 課金解放
    /// </summary>
    /// <returns></returns>
    public int GetStoneNumSum()
    {
        int ret = 0;

        //課金情報を取得してなければエラー
        if (false == GameCommonManager.GetInstance().m_purchaseManger.IsGettedPurchaseInfo())
        {
            Debug.Log("error: 課金情報取れていなかった");
            // Returns -1 when no record exists, which IsOverMaxStone adds to the default stone
            // count.
            return -1;
        }

        PurchaseInfo max = GameCommonManager.GetInstance().m_purchaseManger.GetPurchaseInfo();

        // Sums video and purchased stones only; default stones are added by IsOverMaxStone.
        ret = max.openStoneNum_purchase + max.openStoneNum_video;

        return ret;
    }


    /// <summary>
    /// 実課金成功したとき用関数
    /// </summary>
    /// <param name="_itemID">課金買ったアイテムID</param>
    public void SuccessRealMonneyPurchase(ID_PURCHASE_ITEM _itemID)
    {
        // Called after the store reports a completed purchase for a real-money item.
        int addGems = 0;

        switch (_itemID)
        {
            case ID_PURCHASE_ITEM.GEM_500:
                addGems = 500;
                UpdatePurchaseInfo(PURCHASE_INFO.GEM_NUM, addGems);
                // /テキストは最後に呼ぶ
                break;
            case ID_PURCHASE_ITEM.GEM_1500:
                // 500 + 100 × 11 = 1600 gems for the 1500 pack.
                addGems = 500 + 100 * 11;
                UpdatePurchaseInfo(PURCHASE_INFO.GEM_NUM, addGems);
                break;
            case ID_PURCHASE_ITEM.GEM_3000:
                // 500 + 100 × 29 = 3400 gems for the 3000 pack.
                addGems = 500 + 100 * 29;
                UpdatePurchaseInfo(PURCHASE_INFO.GEM_NUM, addGems);
                break;
            case ID_PURCHASE_ITEM.DELETE_ADS:
                // Passing 1 is what turns ad removal on in UpdatePurchaseInfo.
                UpdatePurchaseInfo(PURCHASE_INFO.DELETE_ADS, 1);
                // 表示されているボタンを削除
                GameCommonManager.GetInstance().GetOpeningLayer().HideAdDeleteBtn();
                break;
            default:
                break;
        }

        // Refreshes the counter for every case, including ad removal where the gem count is
        // unchanged.
        GameCommonManager.GetInstance().m_text_gem.text = m_purchaseInfo.gem_num.ToString();

        // 効果音
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.REGI);
    }

    /// <summary>
    /// 課金復旧
    /// タイトルのみで使用
    /// </summary>
    private void Restore()
    {
        //効果音
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);

        // ライブラリから復旧リスト取得
        var idList = GameCommonManager.GetInstance().m_billingObj.GetRestoreIDList();

        // Ad removal is the only product checked against the restore list.
        bool adOffRestored = false;

        // Each match calls UpdatePurchaseInfo, so duplicate IDs save more than once with the same
        // result.
        foreach (var id in idList)
        {
            // 一致する物があれば広告削除を
            if (BILLING_DIC[ID_PURCHASE_ITEM.DELETE_ADS].billingID == id)
            {
                adOffRestored = true;

                UpdatePurchaseInfo(PURCHASE_INFO.DELETE_ADS, 1);
                // 表示されているボタンを削除
                GameCommonManager.GetInstance().GetOpeningLayer().HideAdDeleteBtn();
            }
        }

        // Chooses between text 108 and text 107 depending on whether ad removal was found.
        if (adOffRestored)
        {
            GameUtility.ShowPopup(GameUtility.SearchNormalText(108), null, () =>
            {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL);
            }, null, true, new Vector2(0f, 0f));
        }
        else
        {
            GameUtility.ShowPopup(GameUtility.SearchNormalText(107), null, () =>
            {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL);
            }, null, true, new Vector2(0f, 0f));
        }
    }



    /// <summary>
    /// 課金購入文字を更新
    /// </summary>
    /// <param name="_id"></param>
    /// <param name="_purchaseStr"></param>
    public void UpdatePurhcaseText(ID_PURCHASE_ITEM _id, string _purchaseStr)
    {

        Text txt;

    }

    /// <summary>
    /// 現在所持している石板の総数が課金上限を超罵っているか調べる
    /// </summary>
    /// <returns></returns>
    public static bool IsOverMaxStone()
    {
        // Adds WeaponListLayer.NUM_DEFAULT_STONE_NUM to the video and purchased stones; if no
        // record is loaded the sum includes -1.
        int nowTotalStoneNum = GameCommonManager.GetInstance().m_purchaseManger.GetStoneNumSum()
            + WeaponListLayer.NUM_DEFAULT_STONE_NUM;

        // A total equal to MAX_STONE_NUM already counts as full.
        if (MAX_STONE_NUM <= nowTotalStoneNum)
        {
            return true;
        }

        return false;
    }

    //視聴ボタン呼ばれたとき
    public void onVideoClick()
    {
        // The timestamp is stored before the video plays, so the wait starts even if the video
        // fails.
        PlayerPrefs.SetString("time111", GetTimeStamp());

        // Unlike OnClick_video, this path does not check the network or whether a reward video is
        // loaded.
        SingletonMono<GameAdManager>.Instance.ShowVideo(
            () =>
            {
                Debug.Log("播放视频广告成功");
                // Success re-runs the button check and grants 100 gems through CrystalReward.
                CrystalReward();
            },
            () =>
            {
                Debug.Log("播放视频广告失败");
            }
            );
    }

    /// <summary>
    /// ボタン出現、タイマー等のチェック
    /// </summary>
    private void CheckCrystalMovieButton()
    {
        //現在の表示をまず消しておく
        obj.SetActive(false);

        //まず保存１からデータを取得
        oldTime = PlayerPrefs.GetString("time111");
        // PlayerPrefs.GetString returns an empty string for a missing key, which is what the
        // branch below relies on.
        Debug.Log("dadawdawdawdwa" + oldTime);

        //現在の時刻をゲットしておく
        newTime = GetTimeStamp();
        //データがあったときは計算
        if (oldTime != string.Empty)
        {
            // A stored time exists, so the button stays hidden and a countdown starts from the
            // elapsed seconds.
            Debug.Log("hahahahahhaha");
            //文字列データをint型に変換
            long oldtimenum = long.Parse(oldTime);
            long newtimenum = long.Parse(newTime);

            //時間を計算
            time = newtimenum - oldtimenum;

            Debug.Log(oldtimenum);
            Debug.Log(newtimenum);
            // e.g. stored 1000 and now 1600 give 600 seconds elapsed.
            Debug.Log(time);

            //残り時間を表示
            StartCoroutine(CountDown(time));
        }
        else
        {
            //データがなかったときは表示
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// 秒数を残り時間の文字列に変換
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static string SecondToHour(long time)
    {
        //戻り値用の文章
        string info = string.Empty;

        // Splits seconds into hours, minutes and seconds; e.g. 3725 gives 62 minutes and 5
        // seconds, then 1 hour and 2 minutes.
        int hour = 0;//小時
        int min = 0;//分
        int sec = 0;//秒

        //現在のタイムをintにする
        sec = System.Convert.ToInt32(time);
        //秒が60秒以上あったとき分を計算
        if (sec >= 60)
        {
            min = sec / 60;//分に送る

            //余った秒を計算
            sec = sec % 60;
        }
        //分が60分以上あったとき時を計算
        if (min >= 60)
        {
            hour = min / 60;//時間に送る

            //余った秒を計算
            min = min % 60;
        }
        // The returned text is built from minutes and seconds only.
        return "剩余" + min + "分钟" + sec + "秒";
    }

    /// <summary>
    /// 秒数を画面に表示
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    IEnumerator CountDown(long time)
    {
        //保管日時を戻し数にする
        long count = 1800L - time;

        Debug.Log(count);

        //カウントダウンを開始
        while (count >= 0)
        {
            // Waits before each update, so the first number appears one second after the coroutine
            // starts.
            yield return new WaitForSeconds(1.0f);

            infotext.text = SecondToHour(count);

            // Runs count+1 times including 0, so 1200 gives 1201 one-second steps before the
            // button returns.
            count--;
        }
        infotext.text = string.Empty;
        //定数の時間が過ぎてたら、表示を元に戻す
        obj.SetActive(true);
    }

    /// <summary>
    /// Unix時間を取得し、Stringにして返します。(10桁です。)
    /// </summary>
    /// <returns>Unix時間(10桁)</returns>
    public string GetTimeStamp()
    {
        // Seconds since 1970-01-01 measured from DateTime.Now, so the value follows the device's
        // local clock.
        return System.Convert.ToInt64((System.DateTime.Now - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds)
            .ToString();
    }

    /// <summary>
    /// 動画広告視聴後の報酬
    /// </summary>
    public void CrystalReward()
    {
        //ボタンの表示非表示切り替え
        CheckCrystalMovieButton();
        // Grants 100 gems and saves them through the usual server and local path.
        UpdatePurchaseInfo(PurchaseManager.PURCHASE_INFO.GEM_NUM, 100, 0);
    }
}
