/*
 * Builds the grid of islands that make up the world, keeps track of them and drives the island
 * parts of the HUD. CreateIslandByRand picks one of five fixed ID layouts. CreateIslandInfo turns
 * that layout into IslandInfo records with random types, enemy caps and holy swords. CreateIsland
 * then instantiates each island that is missing, so LoadIslandTemplate must run first to fill the
 * prefab slots. m_createIslandList holds the live Island objects and m_createIslandInfoList holds
 * the planned records; ID lookups, the player's current island and the level, enemy and sword
 * texts all read them. Update checks the player's island every half second for special events and
 * the sword button, and DestroyAllIslandWithout trims both lists back to the home island plus one
 * kept island.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class IslandManager : MonoBehaviour
{
    public enum IslandID
    {
        IslandID_11 = 11,
    }

    /// <summary>
    /// Base enemy cap for a new island; CreateIslandInfo adds 0 to 3 to it, so with the default of
    /// 3 the caps range from 3 to 6.
    /// </summary>
    static public int NUM_DEFAULT_ENEMY = 3;
    static public int LEVEL_DEFAULT_ENEMY = 0;

    /// <summary>
    /// Added to every island's grid position in CreateIsland; x shifts world X and y shifts world
    /// Z.
    /// </summary>
    [SerializeField] private Vector2 OFFSET_ISLANDPOS;
    /// <summary>
    /// World Y shared by every island created.
    /// </summary>
    [SerializeField] private int ISLAND_POS_Y;
    /// <summary>
    /// Grid cell pitch in world units; CreateIsland adds each prefab's m_sizeOffset to it per axis.
    /// </summary>
    [SerializeField] private int ISLAND_SIZE = 100;

    [SerializeField] private Island m_demoIsland;
    private Island m_homeIsland;

    /// <summary>
    /// Four prefab slots filled by LoadIslandTemplate; an IslandInfo.m_modelType of 0 to 3 picks
    /// one of them, while -1 picks m_homeIsland instead.
    /// </summary>
    private Island[] m_islandTemplate = new Island[4];

    /// <summary>
    /// Islands instantiated so far, in creation order; GetIsland and the other lookups search it by
    /// m_isLandID.
    /// </summary>
    public List<Island> m_createIslandList = new List<Island>();

    public bool m_isHolyCraftMode { get; set; } = false;

    //オブジェクトリスト
    [SerializeField] public Text m_islandLevelText;
    [SerializeField] public Text m_islandEnemyNum;
    [SerializeField] public Text m_islandMasterText;
    [SerializeField] Text m_islandSwrodNameText;
    [SerializeField] Text m_holyText;
    [SerializeField] Image m_swordImage;
    [SerializeField] Text m_islandInfoTotalScoreText;

    [SerializeField] GameObject m_itemLandUI;
    [SerializeField] GameObject m_monsterLandUI;

    /// <summary>
    /// Records planned by the last CreateIslandByRand run and later cut down by
    /// DestroyAllIslandWithout; null until the first run.
    /// </summary>
    public IslandInfo[] m_createIslandInfoList { get; private set; }

    /// <summary>
    /// Seconds accumulated since the last throttled pass in Update.
    /// </summary>
    private float m_cntTime = 0;
    /// <summary>
    /// Last island level written to the level text; AddExp compares against it so it announces only
    /// rises.
    /// </summary>
    private int oldLevel = 0;

    /// <summary>
    /// Resolves each prefab through the resource manager and keeps its Island component; must run
    /// before CreateIslandInfo and CreateIsland, which index these slots.
    /// </summary>
    public void LoadIslandTemplate()
    {
        m_islandTemplate[0] = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/Island/IslandNew004_s").GetComponent<Island>();
        m_islandTemplate[1] = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/Island/IslandNew006_s").GetComponent<Island>();
        m_islandTemplate[2] = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/Island/IslandNew002_s").GetComponent<Island>();
        m_islandTemplate[3] = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/Island/IslandNew005_s").GetComponent<Island>();
        m_homeIsland = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/Island/IslandNew001_home").GetComponent<Island>();
    }

    /// <summary>
    /// Returns true once at least as many islands are live as were planned, with reused islands
    /// counted. Requires m_createIslandInfoList to have been set by CreateIslandByRand.
    /// </summary>
    public bool IsLoadedAllIsland()
    {
        if (m_islandTemplate == null)
        {
            return false;
        }
        else
        {
            if (m_createIslandInfoList.Length <= m_createIslandList.Count)
            {
                // 生成した島数が生成すべき島の数以上
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Returns the first live island with the given ID, or null when none matches.
    /// </summary>
    public Island GetIsland(int _islandID)
    {
        return m_createIslandList.Find(a => a.m_islandInfo.m_isLandID == _islandID);
    }

    public Island GetDemoIsland()
    {
        return m_demoIsland;
    }

    /// <summary>
    /// An unknown ID counts as being outside.
    /// </summary>
    public bool IsInIsland(int _idx, Vector3 _pos)
    {
        Island island = GetIsland(_idx);
        if(null == island)
        {
            return false;
        }

        return island.IsInLand(_pos);
    }

    void Start()
    {

    }

    /// <summary>
    /// Reloads saved dictionary data, clears the world down to the kept island, then rebuilds it in
    /// a coroutine, so the new islands appear over the following frames rather than all at once.
    /// </summary>
    public void ReCreateIslands()
    {
        SaveLoad.LoadDictionaryData();
        GameCommonManager.GetInstance().m_islandManager.DestroyAllIsland();
        StartCoroutine(CreateIslandByRand());
    }

    /// <summary>
    /// Scans for the island nearest to _pos by squared distance, which orders the same as true
    /// distance without a square root. Returns -1 when no island exists. On a tie the earlier
    /// island wins, since only a strictly smaller distance replaces it.
    /// </summary>
    public int SearchInIslandID(Vector3 _pos)
    {
        float sqMin = float.MaxValue;
        int minID = -1;
        foreach (Island island in m_createIslandList)
        {
            Vector3 sub = island.GetPosition() - _pos;
            float sq = sub.sqrMagnitude;
            if(sq < sqMin)
            {
                sqMin = sq;
                minID = island.m_islandInfo.m_isLandID;
            }
        }
        return minID;
    }

    /// <summary>
    /// Does nothing on game over or in the boss scene, then runs at most once per 0.5 s. The timer
    /// resets to zero rather than subtracting, so a long frame does not cause catch-up passes.
    /// </summary>
    void Update()
    {
        if (GameCommonManager.GetInstance().IsGameOver())
        {
            return;
        }
        if (GameCommonManager.GetInstance().m_nowScene == GameCommonManager.NOW_SCENE.BOSS)
        {
            // ボスステージでは更新しない
            return;
        }

        m_cntTime += Time.deltaTime;
        if (m_cntTime < 0.5f)
        {
            // 0.5秒更新
            return;
        }

        m_cntTime = 0;
        Island nowIsland = GetPlayerIsland();
        // With no current island both checks read 0, so no special event fires.
        int isNearCenter = (null == nowIsland) ? 0 : nowIsland.IsNearCenterObject();
        int isNearSwordStone = (null == nowIsland) ? 0 : nowIsland.IsNearSwordStone();

        if (isNearCenter == 1)
        {
            // 特定の位置に近づいた場合に行う処理
            if(!nowIsland.m_islandInfo.m_isDoneSpecial && nowIsland.m_islandInfo.m_isLandID != OpeningScene.IDX_START_ISLAND)
            {
                // Setting the flag before acting means each island's event fires at most once, and
                // the start island never gets one.
                nowIsland.m_islandInfo.m_isDoneSpecial = true;
                switch (nowIsland.m_islandInfo.m_islandType)
                {
                    case IslandInfo.IslandType.APPLE_LAND:
                        GameCommonManager.GetInstance().m_audioManager.PlaySE(
                            GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.HOLY, 1f, 0.5f);

                        // An apple land plays a sound, shows text and spawns 8 fruits spread over
                        // 1.6 s through PopAppleCol.
                        GameUtility.ShowFlavorText(GameUtility.SearchNormalText(119), 3.0f);
                        // フルーツ祭り
                        StartCoroutine(PopAppleCol(nowIsland, 8));
                        break;

                    case IslandInfo.IslandType.MONSTER_HOUSE:
                        // A monster house calls 8 enemies in sequence and then switches the
                        // background music.
                        GameUtility.ShowFlavorText(GameUtility.SearchNormalText(120), 3.0f);
                        GameCommonManager.GetInstance().m_audioManager.PlaySE(
                            GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.WIND, 1f, 0.5f);

                        // モンスターハウス
                        GameUtility.CallEnemiesSeqByNum(10f, 8);
                        // 敵が集まってくるBGMに切り替え
                        GameCommonManager.GetInstance().m_audioManager.PlayBGMwithFadeOut(AudioManager.ID_BGM.BGM8, 0.5f, 0.3f);
                        break;
                }
            }
        }
        if(isNearSwordStone == (int)SwordStone.NEAR_SWORD_STATE.IN)
        {
            // 必要な位置ピッタシで乗りは２
            if (!GameCommonManager.GetInstance().GetButtonManager().m_swordInButton.activeSelf)
            {
                // The button is activated and bounced only while it is hidden, so a player
                // standing still on the stone does not restart the animation every half second.
                GameCommonManager.GetInstance().GetButtonManager().ActiveSwordBtn();
                GameUtility.Boyon(GameCommonManager.GetInstance().GetButtonManager().m_swordInButton.gameObject, 0.2f, 1.1f, 1.0f, 0.0f, 1.0f);
            }
        }
        else
        {
            if (GameCommonManager.GetInstance().GetButtonManager().m_swordInButton.activeSelf)
            {
                // Shrinks the button to zero over 0.2 s and only then deactivates it.
                var hideSeq = DOTween.Sequence();
                hideSeq.Append(GameCommonManager.GetInstance().GetButtonManager().m_swordInButton.transform.DOScale(Vector3.zero, 0.2f));
                hideSeq.AppendCallback(() => {
                    GameCommonManager.GetInstance().GetButtonManager().m_swordInButton.SetActive(false);
                    });
            }
        }
    }

    /// <summary>
    /// Spawns _num fruits on the island, waiting 0.2 s before each one, so 8 fruits finish after
    /// 1.6 s.
    /// </summary>
    IEnumerator PopAppleCol(Island _island, int _num)
    {
        for (int i = 0; i < _num; i++)
        {
            yield return new WaitForSeconds(0.2f);
            GameCommonManager.GetInstance().m_ItemPopManager.PopObj(_island, Item.TYPE_ITEM.FRUIT, Item.TYPE_WEAPON.NONE, true, false, null, null, true, true, -1);
        }
    }

    /// <summary>
    /// Adds experience to the player's current island. When the returned level exceeds the last one
    /// shown, it updates the text at once and queues a drum sound and a message one second later.
    /// The player must be on a known island.
    /// </summary>
    public void AddExp(int _addVal)
    {
        Island nowIsland = GetPlayerIsland();
        int islandLevel = nowIsland.m_islandInfo.AddExp(_addVal);
        //   島レベルの変化
        if (oldLevel < islandLevel)
        {
            UpdateIslandLevelText(islandLevel);

            var seq = DOTween.Sequence();
            seq.AppendInterval(1.0f);
            // The callback captures islandLevel, so the message shows the level reached by this
            // call, plus one; an internal level 2 reads as level 3.
            seq.AppendCallback(() => {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.TAIKO_DON, 1f, 0.7f);
                GameUtility.ShowFlavorText("この島の獣が強くなった\n[レベル " + (islandLevel + 1).ToString() + "]", 2.0f);
                });
        }
    }

    /// <summary>
    /// Shows the level counted from one and records the raw value as the comparison base for
    /// AddExp.
    /// </summary>
    private void UpdateIslandLevelText(int _newLevel)
    {
        m_islandLevelText.text = (_newLevel+1).ToString();
        oldLevel = _newLevel;
    }
    public void UpdateIslandEnemyNumText(int _newNum)
    {
        m_islandEnemyNum.text = _newNum.ToString();
    }
    private void UpdateIslandName(string _masterName)
    {
        m_islandMasterText.text = _masterName + "の島";
    }

    /// <summary>
    /// Returns the raw m_level of the player's island, without the +1 added for display.
    /// </summary>
    public int GetNowIslandLevel()
    {
        int islandID = GameCommonManager.GetInstance().GetPlayer().GetCharaStatus().IslandID;
        return GetIsland(islandID).m_islandInfo.m_level;
    }

    /// <summary>
    /// Resets only the current counts, not the m_maxEnemyNum caps.
    /// </summary>
    public void ResetAllIslandEnemyNum()
    {
        foreach (Island island in m_createIslandList)
        {
            island.m_islandInfo.m_nowEnemyNum = 0;
        }
    }

    public Island GetPlayerIsland()
    {
        //ここを通るときは、プレイヤーは位置しているので正しく取得できる
        return GetIsland(GameCommonManager.GetInstance().GetPlayer().GetCharaStatus().IslandID);
    }

    /// <summary>
    /// Coroutine that instantiates one island from its record. The ID sets its cell on a grid five
    /// wide: ID 12 gives x = 12 % 5 = 2 and y = -12 / 5 = -2, so with ISLAND_SIZE 100 and zero
    /// offsets it lands at X 200, Z -200. Rows therefore run toward negative Z.
    /// </summary>
    IEnumerator CreateIsland(IslandInfo _islandInfo)
    {
        //既に同じ島のIDがあったら早期リターン
        if (null != m_createIslandList.Find(a => a.m_islandInfo.m_isLandID == _islandInfo.m_isLandID))
        {
            Debug.Log("既に作られている島" + _islandInfo.m_isLandID);
            yield break;
        }

        int idx = _islandInfo.m_isLandID;
        int x = idx % 5;
        int y = -idx / 5;

        GameObject baseObj;

        //島のモデル指定
        if (_islandInfo.m_modelType == -1)
        {
            baseObj = m_homeIsland.gameObject;
        }
        else
        {
            baseObj = m_islandTemplate[_islandInfo.m_modelType].gameObject;
        }

        // The template's own offsets change the pitch and the origin for each model.
        Vector2 posOffset = baseObj.GetComponent<Island>().m_posOffset;
        Vector2 sizeOffset = baseObj.GetComponent<Island>().m_sizeOffset;
        Vector3 pos = new Vector3((ISLAND_SIZE+ sizeOffset.x) * x + OFFSET_ISLANDPOS.x+ posOffset.x, ISLAND_POS_Y, (ISLAND_SIZE+ sizeOffset.y) * y + OFFSET_ISLANDPOS.y+ posOffset.y);
        GameObject islandObj = Instantiate(baseObj, pos, Quaternion.identity);
        // Instantiate was given Quaternion.identity, so the template's rotation is restored here;
        // its scale is copied as well.
        islandObj.transform.localEulerAngles = baseObj.transform.localEulerAngles;
        islandObj.transform.localScale = baseObj.transform.localScale;

        //オブジェクト表示
        islandObj.SetActive(true);

        Island island = islandObj.GetComponent<Island>();
        island.m_islandInfo = _islandInfo;

        //-------START----SwordStone生成
        //sortしたらIDが変わっちゃうので、SwordStoneは生成のタイミングで作らなくてはいけない
        if (_islandInfo.m_isLandID != OpeningScene.IDX_START_ISLAND && _islandInfo.m_islandType == IslandInfo.IslandType.ITEM_IDLAND)
        {
            // Waits one frame before building the sword stone. The island joins the list only
            // after the stone coroutine has finished, so ID lookups cannot find it while it is
            // being built.
            yield return null;
            yield return island.CreateSwordStoneCol();
        }

        m_createIslandList.Add(island);

        // The start island also registers its House_01 child as the global home manager.
        if(_islandInfo.m_isLandID == OpeningScene.IDX_START_ISLAND)
        {
            var house = island.transform.Find("House_01");
            GameCommonManager.GetInstance().m_homeManager = house.GetComponent<HomeManager>();
        }

        // Every warp point inside the island is stamped with the island's ID.
        WarpSystem[] warpSystemList = island.GetComponentsInChildren<WarpSystem>();
        foreach (WarpSystem warp in warpSystemList)
        {
            warp.m_islandID = _islandInfo.m_isLandID;
        }
        Debug.Log("島完成" + _islandInfo.m_isLandID);
        yield break;
    }

    /// <summary>
    /// Picks a uniform index over the live islands; the list must not be empty.
    /// </summary>
    public Island GetIslandRandom()
    {
        int rnd = Random.Range(0, m_createIslandList.Count);
        return m_createIslandList[rnd];
    }

    /// <summary>
    /// Turns an ID into a label of row number plus column letter. For ID 12, the row is 12 / 5 + 1
    /// = 3 and the column is 12 % 5 = 2, which maps to char 65 + 2 = 'C', giving "3C". ID 0 gives
    /// "1A".
    /// </summary>
    public string CreatePosWord(int _id)
    {
        int x = _id % 5;
        return (_id / 5 + 1).ToString() + (System.Convert.ToChar(x + 65));
    }

    /// <summary>
    /// A null island leaves the UI untouched. Item and apple islands show the item panel and a
    /// popup, animal and monster islands show the monster panel, and any other type leaves both
    /// panels as they were. The holy sword area is refreshed for every non-null island.
    /// </summary>
    public void UpdateIslandUIInfo(Island _island)
    {
        if (null == _island)
        {
            return;
        }

        if (_island.m_islandInfo.m_islandType == IslandInfo.IslandType.ITEM_IDLAND
            || _island.m_islandInfo.m_islandType == IslandInfo.IslandType.APPLE_LAND)
        {
            m_itemLandUI.SetActive(true);
            m_monsterLandUI.SetActive(false);

            GameUtility.ShowPopupNoneBtnAtConstPos(3, GameUtility.SearchNormalText(87), 5.0f);
        }
        else if (_island.m_islandInfo.m_islandType == IslandInfo.IslandType.ANIMAL_ISLAND
        || _island.m_islandInfo.m_islandType == IslandInfo.IslandType.MONSTER_HOUSE)
        {
            m_itemLandUI.SetActive(false);
            m_monsterLandUI.SetActive(true);
        }

        UpdateHolySwordInfoUI();
    }

    /// <summary>
    /// Shows the sword image, score, name and holy label only when the equipped item is a
    /// SWORD_HOLY_001 weapon; otherwise it clears the texts and hides the image and label.
    /// </summary>
    public void UpdateHolySwordInfoUI()
    {

        //自機情報を格納したUIを作る
        Item holyItem = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
        if (!object.ReferenceEquals(null, holyItem) && holyItem.m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001)
        {
            //強化した聖剣を持ってる
            m_swordImage.gameObject.SetActive(true);
            GameUtility.UpdateHolyWeaponImage(holyItem.m_holyResID, m_swordImage);
            m_islandInfoTotalScoreText.text = holyItem.GetTotalScore().ToString();
            m_islandSwrodNameText.text = holyItem.m_name.ToString();
            m_holyText.gameObject.SetActive(true);
        }
        else
        {
            //聖剣を持ってない、もしくは弱い聖剣を持ってる
            m_swordImage.gameObject.SetActive(false);
            m_islandInfoTotalScoreText.text = string.Empty;
            m_islandSwrodNameText.text = string.Empty;
            m_holyText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds a log line from the update time, the grid label and the master name. Spaces become
    /// non-breaking spaces so text wrapping does not break the line at them.
    /// </summary>
    public string CreateRobbedWord(IslandInfo _islandInfo)
    {
        string flavorText = string.Format("{0} [{1}]の島が {2} に奪われた", _islandInfo.m_updateTime, CreatePosWord(_islandInfo.m_isLandID), _islandInfo.m_islandMasterName);
        flavorText = flavorText.Replace(" ", "\u00A0");
        return flavorText;
    }

    /// <summary>
    /// Keeps the text up to and including its fifth newline: "a\nb\nc\nd\ne\nf" returns
    /// "a\nb\nc\nd\ne\n". With fewer than five newlines, IndexOf returns -1, the loop stops and the
    /// whole string is returned, an empty string included.
    /// </summary>
    public string CutIslandLogStr(string _logStr)
    {
        int strIndex = 0;
        for (int i = 0; i < 5; i++)
        {
            strIndex = _logStr.IndexOf('\n', strIndex);
            if (strIndex == -1)
            {
                break;
            }
            strIndex++;
        }
        if (0 < strIndex)
        {
            return _logStr.Substring(0, strIndex);
        }
        else
        {
            return _logStr;
        }
    }

    /// <summary>
    /// Changes the enemy cap of the player's island by _addNum, which may be negative and is not
    /// clamped, then refreshes the text and shows a popup.
    /// </summary>
    public void UpdateIslandEnemyNum(int _addNum)
    {
        int newMaxEnemyNum = GetPlayerIsland().m_islandInfo.m_maxEnemyNum + _addNum;
        GetPlayerIsland().m_islandInfo.m_maxEnemyNum = newMaxEnemyNum;
        UpdateIslandEnemyNumText(newMaxEnemyNum);
        GameUtility.ShowPopupNoneBtnAtConstPos(1, GameUtility.SearchNormalText(88), 3.5f);
    }

    /// <summary>
    /// Builds one record per ID, in list order. Index 0 always becomes the home island with model
    /// -1, so the home ID must come first. Each record starts at level 1 with an enemy cap of
    /// NUM_DEFAULT_ENEMY plus 0 to 3 and an item cap of MAX_NUM_ITEM plus 0 to 4, because integer
    /// Random.Range excludes its upper bound.
    /// </summary>
    IslandInfo[] CreateIslandInfo(List<int> _islandIDList, int _level, bool _isLastDay = false)
    {
        IslandInfo[] retInfos = new IslandInfo[_islandIDList.Count];

        int cnt = 0;
        foreach (int id in _islandIDList)
        {
            IslandInfo islandInfo = new IslandInfo();
            islandInfo.m_isLandID = id;
            islandInfo.m_level = 1;
            islandInfo.m_maxEnemyNum = NUM_DEFAULT_ENEMY + Random.Range(0, 4);
            islandInfo.m_itemMaxNum = ItemPopManager.MAX_NUM_ITEM + Random.Range(0, 5);

            if (cnt == 0)
            {
                //最初の要素はホーム
                islandInfo.m_modelType = -1;
                islandInfo.m_islandType = IslandInfo.IslandType.HOME;
            }
            else if (cnt == 1)
            {
                // ２番目の要素は未踏の大陸
                islandInfo.m_modelType = Random.Range(0, m_islandTemplate.Length);

                if (_isLastDay)
                {
                    islandInfo.m_islandType = IslandInfo.IslandType.ITEM_IDLAND;
                }
                else
                {
                    islandInfo.m_islandType = IslandInfo.IslandType.ANIMAL_ISLAND;
                }
            }
            else
            {
                islandInfo.m_modelType = Random.Range(0, m_islandTemplate.Length);

                // Base roll: 0 to 49 gives an item island and 50 to 99 an animal island.
                int randType = Random.Range(0, 100);
                if (randType < 50)
                {
                    islandInfo.m_islandType = IslandInfo.IslandType.ITEM_IDLAND;
                }
                else
                {
                    islandInfo.m_islandType = IslandInfo.IslandType.ANIMAL_ISLAND;
                }

                // The event roll overrides the type roll: 4% become a monster house and 4% an
                // islandObj land, whatever type was rolled above.
                int randEvent = Random.Range(0, 100);
                if (randEvent < 4)
                {
                    islandInfo.m_islandType = IslandInfo.IslandType.MONSTER_HOUSE;
                }
                else if (randEvent < 8)
                {
                    islandInfo.m_islandType = IslandInfo.IslandType.APPLE_LAND;
                }
            }

            // Every record gets the same placeholder master name.
            islandInfo.m_islandMasterName = "テストマスター名";

            // 聖剣を設定する
            if (islandInfo.m_islandType == IslandInfo.IslandType.ITEM_IDLAND)
            {
                // アイテム島
                bool isSetSword = false;
                // Only a roll below 10, about one item island in ten, tries to place a real holy
                // sword; every other roll falls through to the empty placeholder.
                int randSword = Random.Range(0, 100);
                if (randSword < 10)
                {
                    // 既に秘宝をセットしてある場合は弱い聖剣を設定する
                    string setHolyKey = SaveLoad.GetWeaponByRand();
                    // A null key from GetWeaponByRand also falls back to the placeholder.
                    if (null == setHolyKey)
                    {
                        // 秘宝すべて設定してある
                        isSetSword = true;
                    }
                    else
                    {
                        Item holySword = new Item();
                        holySword.Setup(Item.TYPE_ITEM.WEAPON, Item.TYPE_WEAPON.SWORD_HOLY_001);
                        holySword.m_name = SaveLoad.GetWeaponInfo(setHolyKey, SaveLoad.WEAPON_STR_KEY.NAME);
                        holySword.m_holyResID = int.Parse(SaveLoad.GetWeaponInfo(setHolyKey, SaveLoad.WEAPON_STR_KEY.RESOURCE_ID));

                        Item setHolyItem = SaveLoad.CreateItemInfo(setHolyKey);

                        // デイズモードだったら聖剣を弱くする
                        if (!object.ReferenceEquals(null, setHolyItem) && GameCommonManager.s_gameMode == GameCommonManager.GAME_MODE.DAYS_LIMIT)
                        {
                            Dictionary<string, int> potDic = setHolyItem.GetPotentialDic();
                            Dictionary<string, int> setPotDic = new Dictionary<string, int>();
                            // In day-limit mode each potential is capped at 10: a value of 25
                            // becomes 10 while 7 stays 7. Changing potDic while enumerating it
                            // would throw, so the capped values go into setPotDic, which then
                            // replaces the item's dictionary.
                            int limit = 10;
                            foreach (KeyValuePair<string, int> pair in potDic)
                            {
                                setPotDic.Add(pair.Key, ((limit < pair.Value) ? limit : pair.Value));
                            }
                            setHolyItem.SetPotentialDic(setPotDic);
                        }
                        islandInfo.m_holySword = setHolyItem;
                        holySword.m_dummyTotalScore = islandInfo.m_holySword.GetTotalScore();
                    }
                }
                else
                {
                    isSetSword = true;
                }

                if (isSetSword)
                {
                    // なかった場合のプラグひのきのぼうを作成
                    Item holySword = new Item();
                    holySword.Setup(Item.TYPE_ITEM.WEAPON, Item.TYPE_WEAPON.SWORD_HOLY_001);
                    holySword.m_name = string.Empty;
                    holySword.m_holyResID = 0;

                    islandInfo.m_holySword = holySword;
                    holySword.m_dummyTotalScore = 0;
                }
            }

            retInfos[cnt++] = islandInfo;
        }

        return retInfos;
    }

    /// <summary>
    /// Lets only one CreateIslandByRand run build islands at a time; a second call waits frame by
    /// frame until the first run clears the flag.
    /// </summary>
    bool creating = false;
    public IEnumerator CreateIslandByRand()
    {
        while(creating)
        {
            yield return null;
        }
        creating = true;
        List<int> islandIDXList = null;

        // Each of the five layouts has six IDs, starts with 12 and includes 7 and 11.
        switch (Random.Range(0, 5))
        {
            case 0:
                islandIDXList = new List<int>() { 12, 6, 7, 8, 11, 16 };
                break;
            case 1:
                islandIDXList = new List<int>() { 12, 2, 7, 10, 11, 16 };
                break;
            case 2:
                islandIDXList = new List<int>() { 12, 6, 7, 11, 16, 17 };
                break;
            case 3:
                islandIDXList = new List<int>() { 12, 5, 6, 7, 10, 11 };
                break;
            case 4:
                islandIDXList = new List<int>() { 12, 2, 7, 8, 11, 17 };
                break;
        }

        //島のレベル計算
        int enemyLevel = GameCommonManager.GetInstance().m_passDay / 3;

        bool isLastDay = false;
        // The final day and every day after it both trigger this. isLastDay then makes ID 11 an
        // item island in CreateIslandInfo.
        if (GameCommonManager.s_gameMode == GameCommonManager.GAME_MODE.DAYS_LIMIT
            && GameCommonManager.MAX_DAY_SCORE_ATTACK <= GameCommonManager.GetInstance().m_passDay)
        {
            //最終日聖剣獲得チャレンジは世界に自分の島と聖剣島だけ生成
            islandIDXList.Clear();
            islandIDXList.Add(12);
            islandIDXList.Add(11);
            isLastDay = true;
        }

        //作るべきリストの取得
        m_createIslandInfoList = CreateIslandInfo(islandIDXList, enemyLevel, isLastDay);

        // リストに合わせて島を作る
        for (int idx = 0; idx < m_createIslandInfoList.Length; idx++)
        {
            // An island already live with a planned ID is shown again instead of rebuilt, which
            // also brings back the home island hidden by DestroyAllIslandWithout.
            bool find = false;
            foreach (Island island in m_createIslandList)
            {
                if (null != island && island.m_islandInfo.m_isLandID == m_createIslandInfoList[idx].m_isLandID)
                {
                    find = true;
                    island.gameObject.SetActive(true);
                    break;
                }
            }
            if (find)
            {
                Debug.Log("既にできてたから何もしない" + idx);
                continue;
            }
            // Waiting on the nested coroutine completes each island, sword stone included, before
            // the 0.3 s pause and the next island.
            yield return CreateIsland(m_createIslandInfoList[idx]);
            yield return new WaitForSeconds(0.3f);
        }

        creating = false;
    }

    /// <summary>
    /// Keeps ID 12, the first ID of every layout, as the exception.
    /// </summary>
    public void DestroyAllIsland()
    {
        DestroyAllIslandWithout(12);
    }

    /// <summary>
    /// Removes enemies outside the kept island, then walks the list backwards: the kept island is
    /// skipped, the start island is hidden and every other island is destroyed. The list is rebuilt
    /// as the start island followed by the kept island, and the planned records are cut down to
    /// match.
    /// </summary>
    public void DestroyAllIslandWithout(int _withoutID)
    {
        //全てのモンスターを削除
        GameCommonManager.GetInstance().m_enemyManager.DeleteAnotherIslandEnemy(new int[] { _withoutID });

        for (int i = m_createIslandList.Count - 1; 0 <= i; i--)
        {
            // ホームだけは消さず、非表示にする
            // 任意のidも保存
            if (_withoutID == m_createIslandList[i].m_islandInfo.m_isLandID)
            {
                continue;
            }
            if (m_createIslandList[i].m_islandInfo.m_isLandID == OpeningScene.IDX_START_ISLAND)
            {
                m_createIslandList[i].gameObject.SetActive(false);
                continue;
            }
            // Destroy takes effect at the end of the frame; the list is cleared below, so nothing
            // keeps referring to the destroyed islands.
            Destroy(m_createIslandList[i].gameObject);
        }
        Island home = m_createIslandList.Find(a => a.m_islandInfo.m_isLandID == OpeningScene.IDX_START_ISLAND);
        Island exceptIsland = m_createIslandList.Find(a => a.m_islandInfo.m_isLandID == _withoutID);
        m_createIslandList.Clear();
        // If no start island was live, the list stays empty even when the kept island exists.
        if (null != home)
        {
            m_createIslandList.Add(home);
            if (_withoutID != OpeningScene.IDX_START_ISLAND)
            {
                m_createIslandList.Add(exceptIsland);
            }
        }

        // Records are trimmed the same way: the home record alone when the kept ID is the start
        // island, otherwise the home record and then the kept record.
        if (null != m_createIslandInfoList)
        {
            // 作られる島の情報も全てリセットする
            List<IslandInfo> removeInfo = new List<IslandInfo>(m_createIslandInfoList);
            IslandInfo removeHome = removeInfo.Find(a => a.m_isLandID == OpeningScene.IDX_START_ISLAND);
            IslandInfo removeExceptIsland = removeInfo.Find(a => a.m_isLandID == _withoutID);
            if (_withoutID != OpeningScene.IDX_START_ISLAND)
            {
                m_createIslandInfoList = new IslandInfo[] { removeHome, removeExceptIsland };
            }
            else
            {
                m_createIslandInfoList = new IslandInfo[] { removeHome };
            }
        }
    }
}
