/*
 * Wraps the game's NCMB cloud traffic. It saves the player's HighScore record and best weapon,
 * reads ranking pages and the player's own ranks, and collects server-side presents and purchase
 * info. It also fetches tuning values from the Version class and uploads island ownership. Each
 * request that reaches the server sets the shared static s_isNetwork flag and its callback clears
 * it, so callers poll IsWaitingNetwork or GetNetworkState before reading the cached lists or rank
 * fields. Record IDs from a first save are kept in static properties and persisted through
 * SaveLoad, so later calls update that same record. s_userName must be set before any upload.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using NCMB;

public class Network : MonoBehaviour
{
    /// <summary>
    /// Result of GetNetworkState: OFFLINE when SetOnLineMode found no connection, ONLINE when
    /// connected and a request is still pending, NONE when connected and idle.
    /// </summary>
    public enum MODE_ONLINE
    {
        NONE = 0,
        ONLINE,
        OFFLINE,
    }


    /// <summary>
    /// When empty, SendUserData creates a new HighScore record instead of fetching one.
    /// </summary>
    public static string s_userInfo_obj_id { get; set; } // Userデータ保存用Object ID
    public static string s_weaponScore_obj_id { get; set; } // 武器Object ID エンドレスモード用
    public static string s_weaponScore_obj_id_scoreAttack { get; set; } // 武器Object ID タイムアタック用
    public static string s_userName { get; set; } // プレイヤー名

    /// <summary>
    /// Single busy flag shared by every request; with two requests in flight, the first callback to
    /// finish clears it while the other is still running.
    /// </summary>
    private static bool s_isNetwork = false;
    private static List<NCMBObject> s_highScoreList = new List<NCMBObject> { }; // 上位スコアリスト
    /// <summary>
    /// Skip offset of the page now held in s_highScoreList, updated only when that query succeeds.
    /// </summary>
    public static int s_highScore_topIdx = 0;
    /// <summary>
    /// Endless-mode weapon ranking page, filled by SetWeaponList with class type 0.
    /// </summary>
    private static List<NCMBObject> s_weaponList = new List<NCMBObject>();
    public static int s_weaponScore_topIdx = 0;
    /// <summary>
    /// Filled from the ScoreAttackWeapon class by SetWeaponList with class type 1, and returned by
    /// GetWeaponList for any non-zero type.
    /// </summary>
    private static List<NCMBObject> s_highScoreScoreAttackList = new List<NCMBObject> { }; // 上位スコアリスト　タイムアタック用
    public static int s_highScore_scoreAttack_topIdx = 0;

    public static readonly int NUM_ISLAND = 25; // 島の数

    public static int s_myRank_score = 0; // 自身のスコア順位
    public static int s_myRank_weapon = 0; // エンドレスモード
    public static int s_myRank_scoreAttack = 0; // タイムアタック時

    private static IslandInfo[] s_islandInfoList = null; // 島情報
    private static IslandInfo[] s_islandInfoList2 = null;
    /// <summary>
    /// Read by IsWaitingNetwork and GetNetworkState; only SetOnLineMode changes it.
    /// </summary>
    private static bool s_isOnline = true; //　オフラインモード時はfalse
    /// <summary>
    /// Purchase info string passed between server callbacks and the purchase manager; SendUserData
    /// resets it to null after use, while GetPurchaseStr leaves its result here.
    /// </summary>
    public static string tmp_purchaseInfo;

    /// <summary>
    /// Built by GetMasterData from cached values, then overwritten field by field when the Version
    /// record arrives; null until GetMasterData runs.
    /// </summary>
    public static MasterData s_masterData = null;
    public class MasterData
    {
        public int isOpenScoreAttack; // タイムアタック制限解放条件　0：解放済 1：GameClear 2:HighScore 3:HighScore Or GameClear
        public float subSTARate_scoreAttack; // タイムアタック強化率
        public float addSTARate_scoreAttack; // 敵強化アップ率
        public float addSTARate_endless; // エンドレスモード敵強化率

        /// <summary>
        /// Rates start at 1; isOpenScoreAttack stays 0 unless the server supplies a value.
        /// </summary>
        public MasterData()
        {
            subSTARate_scoreAttack = 1f;
            addSTARate_scoreAttack = 1f;
            addSTARate_endless = 1f;
        }
    };
    private class Score
    {
        public string name;
        public int score;
    }


    void Start()
    {
               
    }

    void Update()
    {
      
    }

    /// <summary>
    /// Serialises the weapon with SaveLoad.CreateWeaponInfoStr and forwards to the string overload,
    /// leaving purchase info untouched.
    /// </summary>
    public static void SendUserData(float days, int _score, Item _item)
    {
        string weaponStr = SaveLoad.CreateWeaponInfoStr(_item);
        SendUserData(days, _score, weaponStr);
    }

    /// <summary>
    /// Default arguments are 'leave unchanged' markers for SetObjValue: a negative day count, a
    /// score of -1 and null strings are not written.
    /// </summary>
    public static void SendUserData(float _days=-1, int _score=-1, string _weaponStr=null, string _purchaseStr = null)
    {
        // Without a name nothing is sent and s_isNetwork is not raised.
        if (string.IsNullOrEmpty(s_userName))
        {
            Debug.Log("ユーザー名がセットされていない");
            return;
        }

        s_isNetwork = true;

        NCMBObject obj = new NCMBObject("HighScore");

        // First upload: create a new record and remember the ID the server assigns.
        if (string.IsNullOrEmpty(s_userInfo_obj_id))
        { 
            SendUserDataOne(obj, _days, _score, _weaponStr, _purchaseStr);
        }
        else
        {
            // The existing record is fetched first so the save updates it and its current
            // PurchaseInfo can be read.
            obj.ObjectId = s_userInfo_obj_id;

            obj.FetchAsync((NCMBException e) => {
                if (e != null)
                {
                    // When the fetch fails, a fresh record is created and its new ID replaces the
                    // stored one.
                    Debug.Log("NCMBエラー->再チャレンジ"+e);
                    {   // 再チャレンジ
                        NCMBObject objRep = new NCMBObject("HighScore");
                        SetObjValue(objRep, _days, _score, _weaponStr, _purchaseStr);
                        objRep.SaveAsync((NCMBException ex) => {
                            if (ex != null)
                            {
                                Debug.Log("NCMBエラー" + ex);
                            }
                            else
                            {
                                s_userInfo_obj_id = objRep.ObjectId;
                                SaveLoad.Save(SaveLoad.SAVE_KEY.OBJ_ID_USER_DATA, objRep.ObjectId);
                            }
                            s_isNetwork = false;
                        });
                    }
                }
                else
                {

                    // The save is started without a callback, so s_isNetwork is cleared below
                    // before it completes, and save errors are not reported.
                    SetObjValue(obj, _days, _score, _weaponStr, _purchaseStr);
                    obj.SaveAsync();
//課金情報取得
                    if (obj.ContainsKey("PurchaseInfo"))
                    {
                        tmp_purchaseInfo = obj["PurchaseInfo"].ToString();
                    }
                    else
                    {
                        tmp_purchaseInfo = string.Empty;

                    }
                    // Because SetObjValue ran first, a non-null _purchaseStr replaces the fetched
                    // PurchaseInfo and the purchase manager receives that string; with null it
                    // receives the server's stored value, or an empty string when the key is
                    // absent.
                    GameCommonManager.GetInstance().m_purchaseManger.CreatePurchaseInfo(tmp_purchaseInfo);
                    tmp_purchaseInfo = null;
                    s_isNetwork = false;
                }

            });
        }
           
    }

    /// <summary>
    /// Saves a new HighScore record; on success the assigned ObjectId is kept in memory and
    /// persisted, so the next SendUserData updates it. A failure only logs and leaves the ID empty,
    /// so the next call tries creating again.
    /// </summary>
    private static void SendUserDataOne(NCMBObject _obj, float _days=-1, int _score=-1,  string _weaponStr="", string _purchaseInfo = "")
    {
        SetObjValue(_obj, _days, _score, _weaponStr, _purchaseInfo);

        _obj.SaveAsync((NCMBException e) => {
            if (e != null)
            {
                Debug.Log("NCMBエラー" + e);
            }
            else
            {
                s_userInfo_obj_id = _obj.ObjectId;
                SaveLoad.Save(SaveLoad.SAVE_KEY.OBJ_ID_USER_DATA, _obj.ObjectId);
            }
            s_isNetwork = false;
        });
    }

    private static void SetObjValue(NCMBObject _obj, float _days = - 1, int _score = -1, string _weaponStr = null, string _purchaseInfo = null)
    {
        // Name is always written; the other fields only when given. Only -1 marks an absent score,
        // so any other negative score is written, while every negative day count is skipped.
        // Example: SendUserData(-1, 500) writes only Name and Score.
        _obj["Name"] = s_userName;
        if (0 <= _days)
        {
            _obj["Days"] = _days;
        }

        if (_score != -1)
        {
            _obj["Score"] = _score;
        }

        if (_weaponStr != null)
        {
            _obj["WeaponInfoStr"] = _weaponStr;
        }

        if( _purchaseInfo != null)
        {
            _obj["PurchaseInfo"] = _purchaseInfo;
        }
    }

    //武器最大のポイント、実際の武器、武器クラスタイプ（０：エンドレスモード、１：タイムアタックモード）
    public static void SendWeaponInfo(int _totalPoint, Item _item,int _classType = 0)
    {
        // An unnamed item is ignored silently, before the user-name check, and s_isNetwork is not
        // raised.
        string itemName = _item.m_name;
        if (string.IsNullOrEmpty(itemName))
        {
            return;
        }

        if (string.IsNullOrEmpty(s_userName))
        {
            Debug.Log("ユーザー名がセットされていない");
            return;
        }

        s_isNetwork = true;
        // Class type 1 targets the score-attack class and its stored ID; any other value uses the
        // endless Weapon class.
        string className = "Weapon";
        string ObjId = s_weaponScore_obj_id;

        // タイムアタック時
        if (_classType == 1)
        {
            className = "ScoreAttackWeapon";
            ObjId = s_weaponScore_obj_id_scoreAttack;
        }

        NCMBObject obj = new NCMBObject(className);
        if (string.IsNullOrEmpty(ObjId))
        { //新規作成

            SendNewWeapon(obj, _totalPoint, _item, _classType);
        }
        else
        {
            obj.ObjectId = ObjId;

            // On fetch failure a new record is created through SendNewWeapon, whose callback then
            // clears s_isNetwork.
            obj.FetchAsync((NCMBException e) =>
            {
                if (e != null)
                {
                    Debug.Log("NCMBエラー ->再チャレンジ" + e);
                    NCMBObject objRepeat = new NCMBObject(className);
                    SendNewWeapon(objRepeat, _totalPoint, _item, _classType);
                }
                else
                {
                    SetSendValueWeapon(obj, _totalPoint, _item);
                    // Not awaited: s_isNetwork is cleared as soon as the save is started.
                    obj.SaveAsync();
                    s_isNetwork = false;
                }
            });
        }
    }

    /// <summary>
    /// Creates the weapon record and stores its new ID under the key for the class type; for a
    /// class type other than 0 or 1 the record is saved but its ID is not kept.
    /// </summary>
    private static void SendNewWeapon(NCMBObject _obj, int _totalPoint, Item _item, int _classType)
    {
        SetSendValueWeapon(_obj,_totalPoint, _item);
        _obj.SaveAsync((NCMBException e) =>
        {
            if (e != null)
            {
                Debug.Log("NCMBエラー" + e);
            }
            else
            {
                if (_classType == 0)
                {
                    s_weaponScore_obj_id = _obj.ObjectId;
                    SaveLoad.Save(SaveLoad.SAVE_KEY.OBJ_ID_WEAPON_DATA, _obj.ObjectId);
                }
                else if (_classType == 1)
                {
                    s_weaponScore_obj_id_scoreAttack = _obj.ObjectId;
                    SaveLoad.Save(SaveLoad.SAVE_KEY.OBJ_ID_WEAPON_DATA_SCORE_ATTACK, _obj.ObjectId);
                }
            }
            s_isNetwork = false;
        });
    }

    private static void SetSendValueWeapon(NCMBObject _obj, int _totalPoint, Item _item)
    {
        _obj["TotalPoint"] = _totalPoint;
        _obj["Level"] = _item.m_level;
        _obj["WeaponName"] = _item.m_name;
        _obj["WeaponInfoStr"] = SaveLoad.CreateWeaponInfoStr(_item, false, true);
        _obj["CreatorName"] = s_userName;
        // Links the weapon to the player's HighScore record, using whatever s_userInfo_obj_id
        // holds at call time; it is unset before the first user save succeeds.
        _obj["CreateObjID"] = s_userInfo_obj_id;
    }

    /// <summary>
    /// Loads one page of the day ranking: up to max records sorted by Days descending, skipping the
    /// first _startNum and any marked ban = 1. Example: max 10 and _startNum 20 give ranks 21 to
    /// 30, with s_highScore_topIdx set to 20.
    /// </summary>
    public static void SetScoreList(int max, int _startNum = 0)
    {
        s_isNetwork = true;
        // Cleared before the query, so on failure the list stays empty and GetHighScoreList
        // returns null.
        s_highScoreList.Clear();
        NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>("HighScore");
        query.Limit = max;
        query.OrderByDescending("Days");
        query.WhereNotEqualTo("ban", 1);
        query.Skip = _startNum;

        query.FindAsync((List<NCMBObject> objList, NCMBException e) =>
        {
            if (e == null)
            {
                s_highScore_topIdx = _startNum;
                s_highScoreList = objList;
            }
            s_isNetwork = false;
        });
    }

    /// <summary>
    /// Same paging as SetScoreList, but ranked by TotalPoint on the weapon class chosen by
    /// _classType; only that type's list is cleared and replaced.
    /// </summary>
    public static void SetWeaponList(int max,int _startNum,int _classType)
    {
        s_isNetwork = true;

        string searchClassName = string.Empty;

        if (_classType == 0)
        {
            searchClassName = "Weapon";
            s_weaponList.Clear();
        }
        else if(_classType == 1)
        {
            searchClassName = "ScoreAttackWeapon";
            s_highScoreScoreAttackList.Clear();
        }

        NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(searchClassName);
        query.Limit = max;
        query.OrderByDescending("TotalPoint");
        query.WhereNotEqualTo("ban", 1);
        query.Skip = _startNum;

        query.FindAsync((List<NCMBObject> objList, NCMBException e) =>
        {
            if (e == null)
            {
                if (_classType == 0)
                {
                    s_weaponScore_topIdx = _startNum;
                    s_weaponList = objList;
                }
                else
                {
                    s_highScore_scoreAttack_topIdx = _startNum;
                    s_highScoreScoreAttackList = objList;
                }
            }
            s_isNetwork = false;
        });
    }

    /// <summary>
    /// 自身の日付からランクを取得
    /// </summary>
    public static void GetMyRank(float currentScore)
    {
        // Rank is one more than the number of HighScore records with strictly more Days, so ties
        // share a rank: with 3 records above, s_myRank_score becomes 4. On error the previous rank
        // is kept.
        s_isNetwork = true;
        NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>("HighScore");
        query.WhereGreaterThan("Days", currentScore);
        query.CountAsync((int count, NCMBException e) =>
        {
            if (e != null)
            {
            }
            else
            {
                s_myRank_score = count + 1;
            }
            s_isNetwork = false;
        });
    }


    //	サーバーからスコアポイントを受け取る
    public static void GetMyPresent()
    {
        // Reads the player's own record and consumes its PassInfo. The field is blanked on the
        // server first, and the entries are applied only after that save succeeds, so a failed
        // clear grants nothing.
        s_isNetwork = true;

        NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>("HighScore");

        query.WhereEqualTo("objectId", s_userInfo_obj_id);

        query.FindAsync((List<NCMBObject> objList, NCMBException e) =>
        {
            // Cleared at once; it is raised again below for each clearing save.
            s_isNetwork = false;
            if (e != null)
            {
                Debug.Log("objIDがありませんでした");
            }
            else
            {
                bool isMsg = false;
                foreach (NCMBObject obj in objList)
                {
                    if (obj.ContainsKey("PassInfo"))
                    {
                        string passInfoStr = obj["PassInfo"].ToString();
                        // isMsg is decided here, before the save returns, so the 'nothing
                        // received' popup below is skipped whenever PassInfo is non-empty, even if
                        // the save later fails.
                        isMsg = !string.IsNullOrEmpty(passInfoStr);

                        s_isNetwork = true;
                        NCMBObject saveObj = new NCMBObject("HighScore");
                        saveObj.ObjectId = s_userInfo_obj_id;
                        saveObj["PassInfo"] = string.Empty;

                        saveObj.SaveAsync((NCMBException ex) =>
                        {
                            s_isNetwork = false;

                            if (ex != null)
                            {
                                Debug.Log("NCMBエラー" + ex);
                            }
                            else
                            {
                                // Entries are separated by '@'. Example: 'GEM=5@MSG=Thanks' adds 5
                                // gems, shows popup text 102 and then shows 'Thanks'. A GEM value
                                // that fails to parse or is not positive is ignored.
                                string[] strList = passInfoStr.Split('@');
                                foreach (string passInfo in strList)
                                {
                                    string str = passInfo.Replace("@", string.Empty);

                                    if (str.Contains("GEM="))
                                    {

                                        string _str = str.Replace("GEM=", string.Empty);
                                        int _gemNum = 0;
                                        if (int.TryParse(_str, out _gemNum) && 0 < _gemNum)
                                        {
                                            PurchaseManager PM = GameCommonManager.GetInstance().m_purchaseManger;
                                            PM.UpdatePurchaseInfo(PurchaseManager.PURCHASE_INFO.GEM_NUM, _gemNum);
                                            GameCommonManager.GetInstance().m_text_gem.text = PM.GetPurchaseInfo().gem_num.ToString();
                                            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.REGI);

                                            GameUtility.ShowPopup(string.Format(GameUtility.SearchNormalText(102), _gemNum.ToString()));
                                            isMsg = true;
                                        }
                                    }
                                    if (str.Contains("MSG="))
                                    {
                                        string _str = str.Replace("MSG=", string.Empty);

                                        GameUtility.ShowPopup(_str);
                                        isMsg = true;
                                    }
                                }
                            }
                        });
                    }
                }
                // Runs right after the loop, not after the saves complete; text 104 is shown when
                // no record had a non-empty PassInfo.
                if (!isMsg)
                {
                    GameUtility.ShowPopup(GameUtility.SearchNormalText(104), null, delegate
                    {
                        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL);
                    });
                }
            }
        });
    }

    //	サーバーから開放状態の条件を取得
    public static void GetMasterData()
    {
        // Starts from the locally cached rates so they apply even if the request fails, then
        // overwrites them from the first Version record and caches the result.
        s_isNetwork = true;
        s_masterData = new MasterData();

        float minNum = 0.1f;

        {
            // A cached rate at or below 0.1 is replaced by 1: a stored 0.05 becomes 1, while 0.8
            // stays 0.8.
            s_masterData.subSTARate_scoreAttack = SaveLoad.Load<float>(SaveLoad.SAVE_KEY.RATE_SUB_STA_SCORE_ATTACK);
            s_masterData.subSTARate_scoreAttack = s_masterData.subSTARate_scoreAttack <= minNum ? 1f : s_masterData.subSTARate_scoreAttack;
        }

        {
            s_masterData.addSTARate_scoreAttack = SaveLoad.Load<float>(SaveLoad.SAVE_KEY.RATE_ADD_STA_SCORE_ATTACK);
            s_masterData.addSTARate_scoreAttack = s_masterData.addSTARate_scoreAttack <= minNum ? 1f : s_masterData.addSTARate_scoreAttack;
        }
        {
            s_masterData.addSTARate_endless = SaveLoad.Load<float>(SaveLoad.SAVE_KEY.RATE_ADD_STA_ENDLESS);
            s_masterData.addSTARate_endless = s_masterData.addSTARate_endless <= minNum ? 1f : s_masterData.addSTARate_endless;
        }

        NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>("Version");

        query.FindAsync((List<NCMBObject> objList, NCMBException e) =>
        {
            if (e == null)
            {
                if (objList != null && 0 < objList.Count)
                {
                    NCMBObject obj = objList[0];

                    if (obj.ContainsKey("OpenScoreAttack"))
                    {
                        int.TryParse(obj["OpenScoreAttack"].ToString(), out s_masterData.isOpenScoreAttack);
                    }

                    if (obj.ContainsKey("SubSTARateScoreAttack"))
                    {
                        // TryParse writes 0 on failure, so an unparsable server value sets the
                        // rate to 0. That 0 is saved below and turned back into 1 by the 0.1 rule
                        // on the next GetMasterData.
                        float.TryParse(obj["SubSTARateScoreAttack"].ToString(),out s_masterData.subSTARate_scoreAttack);
                    }

                    if (obj.ContainsKey("AddSTARateScoreAttack"))
                    {
                        float.TryParse(obj["AddSTARateScoreAttack"].ToString(), out s_masterData.addSTARate_scoreAttack);
                    }

                    if (obj.ContainsKey("AddSTARateEndless"))
                    {
                        float.TryParse(obj["AddSTARateEndless"].ToString(), out s_masterData.addSTARate_endless);
                    }

                    // Saved only when a Version record was read, so the cache keeps the last
                    // successfully fetched values.
                    SaveLoad.Save(SaveLoad.SAVE_KEY.RATE_SUB_STA_SCORE_ATTACK, s_masterData.subSTARate_scoreAttack);
                    SaveLoad.Save(SaveLoad.SAVE_KEY.RATE_ADD_STA_SCORE_ATTACK, s_masterData.addSTARate_scoreAttack);
                    SaveLoad.Save(SaveLoad.SAVE_KEY.RATE_ADD_STA_ENDLESS, s_masterData.addSTARate_endless);
                }
            }



            s_isNetwork = false;
        });
    }

    /// <summary>
    /// A non-positive score returns without any request. Otherwise the rank is one plus the count
    /// of records with strictly greater TotalPoint in the chosen class, stored in s_myRank_weapon
    /// for type 0 and in s_myRank_scoreAttack for any other type.
    /// </summary>
    public static void GetWeaponRank(int _potentialTotalScore, int _classType = 0)
    {

        if(_potentialTotalScore <= 0)
        {
            return;
        }

        s_isNetwork = true;

        string searchClassName = "Weapon";
        if (_classType == 1)
        {
            searchClassName = "ScoreAttackWeapon";
        }

        NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(searchClassName);
        query.WhereGreaterThan("TotalPoint", _potentialTotalScore);
        query.CountAsync((int count, NCMBException e) =>
        {
            if (e != null)
            {
            }
            else
            {
                if (_classType == 0)
                {
                    s_myRank_weapon = count + 1;
                }
                else
                {
                    s_myRank_scoreAttack = count + 1;
                }
            }
            s_isNetwork = false;
        });
    }

    public static void GetPurchaseStr()
    {
        // With no user record yet there is nothing to query, so a default purchase string is set
        // at once.
        if (string.IsNullOrEmpty(s_userInfo_obj_id))
        {
            tmp_purchaseInfo = "Video=0@Purchase=0@Ids=@";
            return;
        }

        // Skipped when the purchase manager already holds info, leaving tmp_purchaseInfo
        // unchanged.
        if (GameCommonManager.GetInstance().m_purchaseManger.IsGettedPurchaseInfo())
        {
            return;
        }

        s_isNetwork = true;

        NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>("HighScore");

        query.WhereEqualTo("objectId", s_userInfo_obj_id);

        query.FindAsync((List<NCMBObject> objList, NCMBException e) =>
        {
            if (e != null)
            {
                Debug.Log("objIDがありませんでした");
            }
            else
            {
                foreach (NCMBObject obj in objList)
                {
                    if (obj.ContainsKey("PurchaseInfo"))
                    {
                        tmp_purchaseInfo = obj["PurchaseInfo"].ToString();
                    }
                    else
                    {
                        tmp_purchaseInfo = string.Empty;

                    }
                }

            }
            s_isNetwork = false;

            // An empty or null result falls back to a default. This includes a failed query when
            // nothing was stored before.
            if (string.IsNullOrEmpty(tmp_purchaseInfo))
            {
                tmp_purchaseInfo = "Video=0@";
            }

        });

    }

    /// <summary>
    /// Offline mode always reports no pending request, whatever s_isNetwork holds.
    /// </summary>
    public static bool IsWaitingNetwork()
    {
        if(!s_isOnline)
        {
            Debug.LogWarning("オフラインモードなのにネットワーク待ち状態確認が走ってしまった");
            return false;
        }

        return s_isNetwork;
    }
    // オフライン/オンラインモードと上記関数チェックの兼ね合い
    /*
     
    　＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝
          NONE  ONLINE OFFLINE 
     true 1     1      0
    false 0     0      0
    　＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝
    */

    /// <summary>
    /// 特殊な関数の為基本でない結果が出す
    /// </summary>
    /// <returns></returns>
    public static MODE_ONLINE GetNetworkState()
    {
        // Example: online with a query in flight returns ONLINE; online and idle returns NONE;
        // offline returns OFFLINE even during a request.
        if (!s_isOnline)
        {
            return MODE_ONLINE.OFFLINE;
        }
        else if(IsWaitingNetwork())
        {
            return MODE_ONLINE.ONLINE;
            
        }

        return MODE_ONLINE.NONE;
    }

    /// <summary>
    /// Returns null both while any request is pending and when the last page was empty or failed.
    /// The flag is shared, so a weapon query also blocks this. Callers must treat null as either
    /// not ready or no data.
    /// </summary>
    public static List<NCMBObject> GetHighScoreList()
    {
        if (s_isNetwork)
        {
            Debug.Log("通信終わってないです");
            return null;
        }

        if (s_highScoreList == null || s_highScoreList.Count <= 0)
        {
            Debug.Log("リストが空です");
            return null;
        }

        return s_highScoreList;
    }

    /// <summary>
    /// Type 0 returns the endless list and any other value the score-attack list, with the same
    /// null rules as GetHighScoreList.
    /// </summary>
    public static List<NCMBObject> GetWeaponList(int _classType)
    {
        if (s_isNetwork)
        {
            Debug.Log("通信終わってないです");
            return null;
        }

        if (_classType == 0)
        {

            if (s_weaponList == null || s_weaponList.Count <= 0)
            {
                Debug.Log("リストが空です");
                return null;
            }

            return s_weaponList;
        }
        else
        {
            if (s_highScoreScoreAttackList == null || s_highScoreScoreAttackList.Count <= 0)
            {
                Debug.Log("リストが空です");
                return null;
            }

            return s_highScoreScoreAttackList;
        }
    }

    /// <summary>
    /// Uploads island ownership only for the player's own ID. The island is looked up by IslandID;
    /// if a record exists its ObjectId is reused so the save overwrites it, otherwise a new record
    /// is created. On query error nothing is saved.
    /// </summary>
    public static void SendIslandInfo(IslandInfo _islandInfo, string _masterObjID)
    {
        if(_masterObjID != s_userInfo_obj_id)
        {
            Debug.LogWarning("他人のデータ(島情報)をアップしようとした");
            return;
        }

        s_isNetwork = true;

        // Values are copied into locals before the async call, so reassigning _islandInfo fields
        // after this call does not change the upload.
        int islandID = _islandInfo.m_isLandID;
        string masterName = _islandInfo.m_islandMasterName;
        string masterObjID = _masterObjID;
        string swordInfoStr = SaveLoad.CreateWeaponInfoStr(_islandInfo.m_holySword);
        int enemyLevel = _islandInfo.m_level;
        int enemyNum = _islandInfo.m_maxEnemyNum;


        NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>("IslandInfo");

        query.WhereEqualTo("IslandID", islandID);

        query.FindAsync((List<NCMBObject> objList, NCMBException e) =>
        {
            NCMBObject obj = new NCMBObject("IslandInfo");
            obj["IslandID"] = islandID;
            obj["MasterName"] = masterName;
            obj["MasterObjID"] = masterObjID;
            obj["SwordInfoStr"] = swordInfoStr;
            obj["EnemyLevel"] = enemyLevel;
            obj["EnemyNum"] = enemyNum;

            if (e == null)
            {
                if (0 < objList.Count)
                {
                    obj.ObjectId = objList[0].ObjectId;
                }

                // Saved without a callback, so s_isNetwork is cleared before the upload finishes.
                obj.SaveAsync();
            }

            s_isNetwork = false;
        });
    }

    /// <summary>
    /// Reads Unity's reachability once and stores the result; carrier data and LAN both count as
    /// online. IsWaitingNetwork and GetNetworkState reflect offline mode only after this runs.
    /// </summary>
    public static bool SetOnLineMode()
    {
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                Debug.Log("ネットワークには到達不可");
                s_isOnline = false;
                break;

            case NetworkReachability.ReachableViaCarrierDataNetwork:
                Debug.Log("キャリアデータネットワーク経由で到達可能");
                s_isOnline = true;
                break;

            case NetworkReachability.ReachableViaLocalAreaNetwork:
                Debug.Log("Wifiまたはケーブル経由で到達可能");
                s_isOnline = true;
                break;
        }

        return s_isOnline;
    }
}
