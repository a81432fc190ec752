/*
 * Spawns item and weapon objects from prefabs and keeps a per-island list of the items it has
 * placed in the world. StartPop must run first, because every later lookup indexes the
 * dictionaries it fills: the type-to-prefab-path tables, the spawn weights and one empty list per
 * island. PopAllItems and PopIfNumUnder roll item types by weight through PopItemRand. PopItemRand
 * picks a fall position and hands off to PopObj, which instantiates, registers, animates and tags
 * the object. CreateHaveItem builds an inventory item without spawning anything, while
 * DeleteIslandAllItems and DelPopItem shrink the per-island lists.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class ItemPopManager : MonoBehaviour
{
    public static int MAX_NUM_ITEM = 8;

    /// <summary>
    /// Spawn weights per item type, set in StartPop; PopItemRand rolls only these eleven types. The
    /// weights add up to 100 (19+20+16+17+10 plus six ores at 3 each).
    /// </summary>
    private Dictionary<Item.TYPE_ITEM, int> m_firstPopItems;
    private float m_popCnt;

    /// <summary>
    /// Maps each non-weapon item type to the resource path that PopObj and CreateHaveItem load;
    /// looking up a type not added in StartPop throws KeyNotFoundException.
    /// </summary>
    private Dictionary<Item.TYPE_ITEM, string> m_popResIDList =
        new Dictionary<Item.TYPE_ITEM, string>();

    /// <summary>
    /// Resource paths for weapons, keyed by weapon type and filled only in StartPop.
    /// </summary>
    private Dictionary<Item.TYPE_WEAPON, string> m_popWeaponIDList =
        new Dictionary<Item.TYPE_WEAPON, string>();

    //島ごとに現在生成しているアイテムリスト
    private Dictionary<int, List<Item>> m_popItemByIsland =
        new Dictionary<int, List<Item>>();

    public GameObject m_retObj;
    private readonly float CNT_ITEM_POP = 0.5f;

    public GameObject GetRetObj()
    {
        return m_retObj;
    }

    public Dictionary<int, List<Item>> GetPopItemByIsland()
    {
        return m_popItemByIsland;
    }

    //アイテム生成開始（リソースを登録）
    public void StartPop()
    {
        // Clearing first lets StartPop run more than once, since Dictionary.Add throws on a
        // duplicate key.
        m_popResIDList.Clear();
        m_popWeaponIDList.Clear();
        //種類IDから、アイテムのリソースパス名を取得できるようにしておく
        m_popResIDList.Add(Item.TYPE_ITEM.FRUIT, "Prefab/Food/Apple");
        m_popResIDList.Add(Item.TYPE_ITEM.MEAT, "Prefab/Food/Meat_001");
        m_popResIDList.Add(Item.TYPE_ITEM.HOME_MEATS, "Prefab/Food/Home_meat");
        m_popResIDList.Add(Item.TYPE_ITEM.STONE, "Prefab/CraftMaterial/Stone_001");
        m_popResIDList.Add(Item.TYPE_ITEM.BLANCH, "Prefab/Island/Branch_001");
        m_popResIDList.Add(Item.TYPE_ITEM.STONE_BLOCK, "Prefab/CraftMaterial/StoneBlock");
        m_popResIDList.Add(Item.TYPE_ITEM.WARA, "Prefab/CraftMaterial/Wara");
        m_popResIDList.Add(Item.TYPE_ITEM.WOOD, "Prefab/CraftMaterial/BigWood");
        m_popResIDList.Add(Item.TYPE_ITEM.FIRE_PLACE, "Prefab/OtherItem/FirePlace");
        m_popResIDList.Add(Item.TYPE_ITEM.PITFALLS, "Prefab/OtherItem/Pitfalls");
        m_popResIDList.Add(Item.TYPE_ITEM.MUSHROOM_COMEON, "Prefab/OtherItem/Mushroom_comeon");
        m_popResIDList.Add(Item.TYPE_ITEM.MUSHROOM_RED, "Prefab/CraftMaterial/Mushroom_red");
        m_popResIDList.Add(Item.TYPE_ITEM.MUSHROOM_YELLOW, "Prefab/CraftMaterial/Mushroom_yellow");
        m_popResIDList.Add(Item.TYPE_ITEM.RAINBOW_ORE, "Prefab/CraftMaterial/Jewel001");
        m_popResIDList.Add(Item.TYPE_ITEM.ORE_YELLOW, "Prefab/CraftMaterial/ore/ore_yellow01");
        m_popResIDList.Add(Item.TYPE_ITEM.ORE_LIGHTBLUE, "Prefab/CraftMaterial/ore/ore_lightblue01");
        m_popResIDList.Add(Item.TYPE_ITEM.ORE_PURPLE, "Prefab/CraftMaterial/ore/ore_purple01");
        m_popResIDList.Add(Item.TYPE_ITEM.ORE_RED, "Prefab/CraftMaterial/ore/ore_red01");
        m_popResIDList.Add(Item.TYPE_ITEM.ORE_BLACK, "Prefab/CraftMaterial/ore/ore_black01");
        m_popResIDList.Add(Item.TYPE_ITEM.ORE_BLUE, "Prefab/CraftMaterial/ore/ore_blue01");
        m_popResIDList.Add(Item.TYPE_ITEM.ORE_GREEN, "Prefab/CraftMaterial/ore/ore_green01");

        m_popWeaponIDList.Add(Item.TYPE_WEAPON.SPEAR_001, "Prefab/Weapon/Spear");
        m_popWeaponIDList.Add(Item.TYPE_WEAPON.SWORD_001, "Prefab/Weapon/Sword_base");
        // The holy sword path is only a prefix: PopObj and CreateHaveItem append the number string
        // built from _holyID.
        m_popWeaponIDList.Add(Item.TYPE_WEAPON.SWORD_HOLY_001, "Prefab/Weapon/Series000/Sword_016 ");

        //初期get用アイテムと確率
        m_firstPopItems = new Dictionary<Item.TYPE_ITEM, int>
        {
            { Item.TYPE_ITEM.WARA, 19 },
            { Item.TYPE_ITEM.STONE, 20 },
            { Item.TYPE_ITEM.BLANCH, 16 },
            { Item.TYPE_ITEM.FRUIT, 17 },
            { Item.TYPE_ITEM.MUSHROOM_COMEON, 10 },

            { Item.TYPE_ITEM.RAINBOW_ORE, 3 },
            { Item.TYPE_ITEM.ORE_BLUE, 3 },
            { Item.TYPE_ITEM.ORE_GREEN, 3 },
            { Item.TYPE_ITEM.ORE_BLACK, 3 },
            { Item.TYPE_ITEM.ORE_RED, 3 },
            { Item.TYPE_ITEM.ORE_YELLOW, 3 },
        };

        // One list per island index from 0 to Network.NUM_ISLAND - 1, so GetItemNum, PopIfNumUnder
        // and PopObj can index by island ID directly; an ID outside that range throws there.
        m_popItemByIsland.Clear();
        for (int i = 0; i < Network.NUM_ISLAND; i++)
        {
            m_popItemByIsland.Add(i, new List<Item>());
        }
    }

    public void PopAllItems()
    {
        // Only islands of type ITEM_IDLAND that are not the starting island get items.
        foreach (var crtIsland in GameCommonManager.GetInstance().m_islandManager.m_createIslandList)
        {
            if (crtIsland.m_islandInfo.m_isLandID == OpeningScene.IDX_START_ISLAND)
            {
                continue;
            }

            //Item生成部分
            if (crtIsland.m_islandInfo.m_islandType != IslandInfo.IslandType.ITEM_IDLAND)
            {
                continue;
            }

            CreateItemByIsland(crtIsland);
        }
    }

    private void CreateItemByIsland(Island _island)
    {
        // Spawns the island's full m_itemMaxNum, regardless of how many items it already holds,
        // unlike PopIfNumUnder.
        PopItemRand(_island.m_islandInfo.m_itemMaxNum, _island);
    }

    //斜め上の位置から降ってくる
    private void PopItemRand(int _num, Island _island = null)
    {
        // Weights are copied in dictionary enumeration order, so the index from GetProbIdx can be
        // mapped back to a key below.
        List<int> weightList = new List<int>();

        foreach (var entry in m_firstPopItems)
        {
            weightList.Add(entry.Value);
        }

        for (int i = 0; i < _num; i++)
        {
            Item.TYPE_ITEM itemType = Item.TYPE_ITEM.NONE;
            int idx = GameUtility.GetProbIdx(weightList);

            // Maps the rolled index back to a key by walking the dictionary in the same order that
            // built weightList. Both loops must see the same, unmodified dictionary or the weights
            // shift to other keys.
            int entryIdx = 0;
            foreach (var entry in m_firstPopItems)
            {
                if (idx != entryIdx++)
                {
                    continue;
                }

                itemType = entry.Key;
                break;
            }

            Island crtIsland = _island;
            // With no island given, each item goes to its own randomly chosen island from the
            // island manager.
            if (null == _island)
            {
                crtIsland = GameCommonManager.GetInstance().m_islandManager.GetIslandRandom();
            }

            // The offset spans the fall size centred on zero, plus the field offset; for
            // m_itemFallSize 8 and field offset x 1, posX lands in [-3, 5] before the island
            // position is added.
            float popArea = crtIsland.m_itemFallSize;
            float posX = popArea;
            posX = UnityEngine.Random.Range(-posX * 0.5f, posX * 0.5f);//X軸
            posX += GameCommonManager.GetInstance().m_fieldOffset.x;//フィールドの中心から

            float posZ = popArea;
            posZ = UnityEngine.Random.Range(-posZ * 0.5f, posZ * 0.5f);//Z軸
            posZ += GameCommonManager.GetInstance().m_fieldOffset.z;//フィールドの中心から

            Vector3 islandPos = crtIsland.GetPosition();
            // Height is a fixed world Y of 5 and the island's own Y is not added, unlike PopObj's
            // default of island Y plus 10.
            Vector3 pos = new Vector3(islandPos.x + posX, 5.0f, islandPos.z + posZ);
            // Spawned items are collectable, have _isAddPotentialRand set, and use PopObj's
            // defaults for manager registration and animation.
            PopObj(crtIsland, itemType, Item.TYPE_WEAPON.NONE, true, true, null, pos);
        }
    }

    //アイテムを対象島に生成する メイン関数
    public GameObject PopObj(
        Island _island,
        Item.TYPE_ITEM _type,
        Item.TYPE_WEAPON _weaponType,
        bool _canGet,
        bool _isAddPotentialRand,
        Dictionary<string, int> _potentialDic = null,
        Vector3? _pos = null,
        bool _isAddManager = true,
        bool _isAnim = true,
        int _holyID = -1)
    {
        // A missing load is only logged; execution continues into the resource lookup.
        if (!GameCommonManager.GetInstance().m_resManager.IsResLoaded())
        {
            Debug.Log("リソースのロードが終わってないものが呼ばれました");
        }

        float popArea, posX, posY, posZ;
        // Without an explicit position, the object is placed over a random point of the island's
        // fall area, 10 units above the island's own Y.
        if (null == _pos)
        {
            popArea = _island.m_itemFallSize;
            posX = popArea;
            posX = UnityEngine.Random.Range(-posX * 0.5f, posX * 0.5f);//X軸
            posX += GameCommonManager.GetInstance().m_fieldOffset.x;//フィールドの中心から

            posZ = popArea;
            posZ = UnityEngine.Random.Range(-posZ * 0.5f, posZ * 0.5f);//Z軸
            posZ += GameCommonManager.GetInstance().m_fieldOffset.z;//フィールドの中心から

            posY = 10.0f;
            Vector3 islandPos = _island.GetPosition();
            posX += islandPos.x;
            posY += islandPos.y;
            posZ += islandPos.z;
        }
        else   //ポスが指定された場合
        {
            posX = _pos.Value.x;
            posY = _pos.Value.y;
            posZ = _pos.Value.z;
        }

        string res_id = string.Empty;
        // A weapon type other than NONE wins, and _type is then ignored for the path.
        if (Item.TYPE_WEAPON.NONE != _weaponType)
        {
            res_id = m_popWeaponIDList[_weaponType];
            if (Item.TYPE_WEAPON.SWORD_HOLY_001 == _weaponType)
            {
                res_id += GameUtility.CreateNumStr(_holyID, 1, -1);
            }
        }
        else
        {
            res_id = m_popResIDList[_type];
        }

        GameObject resObj = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>(res_id);
        // Passing Quaternion.identity discards the prefab's rotation, so the prefab's local angles
        // and scale are copied back onto the clone.
        var newObj = Instantiate(resObj, new Vector3(posX, posY, posZ), Quaternion.identity);
        newObj.transform.localEulerAngles = resObj.transform.localEulerAngles;
        newObj.transform.localScale = resObj.transform.localScale;

        //Initialize item info
        Item item_info = newObj.GetComponent<Item>();
        // Setup reads the type from the prefab's own Item component, not from _type or
        // _weaponType.
        item_info.Setup(item_info.GetItemType(), item_info.m_weaponType);

        // Managed spawns join the item manager and the island's pop list; unmanaged ones are
        // turned into a weapon model held by the player.
        if (_isAddManager)
        {
            GameCommonManager.GetInstance().m_itemManager.AddItem(item_info);
            if (_isAddPotentialRand)
            {
                item_info.AttachPotentialRandom();
            }

            m_popItemByIsland[_island.m_islandInfo.m_isLandID].Add(item_info);
        }
        else
        {
            // Removing the Rigidbody and Item leaves a plain weapon model; this branch needs a
            // Weapon component on the prefab. Unity's Destroy is deferred to the end of the frame,
            // so item_info stays usable for the rest of this method.
            Destroy(newObj.GetComponent<Rigidbody>());
            Destroy(newObj.GetComponent<Item>());
            newObj.GetComponent<Weapon>().parent = GameCommonManager.GetInstance().GetPlayer().gameObject;

            if (Item.TYPE_WEAPON.SWORD_001 == _weaponType ||
                Item.TYPE_WEAPON.SWORD_HOLY_001 == _weaponType)
            {
                // Swords get a fixed local rotation and position; other weapon types keep the
                // spawn transform.
                newObj.transform.localEulerAngles = new Vector3(-67.2f, -123.61f, 0.0f);
                newObj.transform.localPosition = new Vector3(-0.05f, 0.36f, 0.02f);
            }
        }

        // The sequence is created even with no steps. With _isAnim and a potential dictionary, the
        // object spins 720 degrees over 0.4 s, waits 0.2 s, then moves to the player in 0.1 s, 0.7
        // s in total.
        var seq = DOTween.Sequence();
        if (_isAnim)
        {
            seq.Append(newObj.transform.DOLocalRotate(new Vector3(0, 720, 0), 0.4f, RotateMode.FastBeyond360).SetRelative());
        }

        //生成時にポテンシャルをつける
        if (null != _potentialDic)
        {
            var craftManager = GameCommonManager.GetInstance().m_craftManager;

            // The potential level comes from the craft manager's pre-merge item info.
            item_info.AttachPotential(_potentialDic, craftManager.GetPreMargeItemInfo().m_level);
            seq.AppendInterval(0.2f);
            // The target is the player's position at the moment the tween is created.
            seq.Append(newObj.transform.DOMove(GameCommonManager.GetInstance().GetPlayer().transform.position, 0.1f));
        }

        if (_isAddManager)
        {
            // Only managed items get an effect, with the particle chosen by IsRare.
            if (item_info.IsRare())
            {
                item_info.m_effect = EffectManager.PlayEffectNoneTime(
                    newObj,
                    EffectManager.PARTICLE.ITEM_EFFECT_RARE);
            }
            else
            {
                item_info.m_effect = EffectManager.PlayEffectNoneTime(
                    newObj,
                    EffectManager.PARTICLE.ITEM_EFFECT_NORMAL);
            }
        }

        item_info.m_canGet = _canGet;
        // _island must be non-null in every call, even when _pos is given, because its ID is read
        // here.
        item_info.m_islandID = _island.m_islandInfo.m_isLandID;
        return newObj;
    }

    /// <summary>
    /// Builds an inventory item straight from the prefab's Item component, with no GameObject
    /// instantiated, and returns whatever AddItemToHaveList returns. The path is chosen as in
    /// PopObj, and null is returned after a log when the resource is not found.
    /// </summary>
    public Item CreateHaveItem(
        Item.TYPE_ITEM _type,
        Item.TYPE_WEAPON _weaponType,
        Dictionary<string, int> _potentialDic = null,
        int _holyID = -1,
        uint _uniqID = 0,
        int _level = 0,
        string _itemName = "")
    {
        if (!GameCommonManager.GetInstance().m_resManager.IsResLoaded())
        {
            Debug.Log("リソースのロードが終わってないものが呼ばれました");
        }

        string res_id = string.Empty;
        if (Item.TYPE_WEAPON.NONE != _weaponType)
        {
            res_id = m_popWeaponIDList[_weaponType];
            if (Item.TYPE_WEAPON.SWORD_HOLY_001 == _weaponType)
            {
                res_id += GameUtility.CreateNumStr(_holyID, 1, -1);
            }
        }
        else
        {
            res_id = m_popResIDList[_type];
        }

        var resObj = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>(res_id);
        if (null == resObj)
        {
            Debug.Log("なぜかリソース読めなかった " + res_id);
            return null;
        }

        //Initialize item info
        var item_Resource = resObj.GetComponent<Item>();
        Item item_info = new Item(item_Resource);
        item_info.Setup(item_Resource.GetItemType(), item_Resource.m_weaponType);

        //生成時にポテンシャルをつける
        if (null != _potentialDic)
        {
            var craftManager = GameCommonManager.GetInstance().m_craftManager;
            var margeItemInfo = craftManager.GetPreMargeItemInfo();
            // When there is no pre-merge info, _level supplies the potential level;
            // ReferenceEquals tests for a real null and bypasses any == overload.
            var lv = object.ReferenceEquals(margeItemInfo, null) ? _level : margeItemInfo.m_level;
            item_info.AttachPotential(_potentialDic, lv);
        }

        // Inventory items are always collectable; the holy ID and unique ID are stored as given,
        // so the defaults -1 and 0 pass through unchanged.
        item_info.m_canGet = true;
        item_info.m_holyResID = _holyID;
        item_info.m_itemUniqID = _uniqID;

        // An empty or null name leaves m_name as the constructor set it.
        if (!string.IsNullOrEmpty(_itemName))
        {
            item_info.m_name = _itemName;
        }

        return GameCommonManager.GetInstance().m_itemManager.AddItemToHaveList(item_info, true);
    }

    /// <summary>
    /// Tops up an island. With a max of 10 and 7 items, _isAll spawns 3 and otherwise 1 is spawned;
    /// at or above the max nothing is spawned.
    /// </summary>
    public void PopIfNumUnder(int _islandID, bool _isAll = true)
    {
        var crtIsland = GameCommonManager.GetInstance().m_islandManager.GetIsland(_islandID);
        int itemCnt = m_popItemByIsland[_islandID].Count;
        if (crtIsland.m_islandInfo.m_itemMaxNum <= itemCnt)
        {
            return;
        }

        int sub = _isAll ? crtIsland.m_islandInfo.m_itemMaxNum - itemCnt : 1;
        PopItemRand(sub, crtIsland);
    }

    /// <summary>
    /// 対象の島に配置しているアイテムを全て消す
    /// </summary>
    public void DeleteIslandAllItems(int _islandIdx)
    {
        if (!m_popItemByIsland.ContainsKey(_islandIdx))
        {
            return;
        }

        var allItemList = m_popItemByIsland[_islandIdx];
        // Each world item is deleted through the item manager, last first, and then the list
        // itself is emptied.
        for (int i = allItemList.Count - 1; 0 <= i; i--)
        {
            var delItem = allItemList[i];
            GameCommonManager.GetInstance().m_itemManager.DeleteWorldItem(delItem, true);
        }

        allItemList.Clear();
    }

    public void DelPopItem(Item _item)
    {
        bool isRemoved = false;
        foreach (var islandPopList in m_popItemByIsland)
        {
            // Matches by == on Item; only the first island list containing the item is changed.
            var delItem = islandPopList.Value.Find(a => a == _item);
            if (null == delItem)
            {
                continue;
            }

            islandPopList.Value.Remove(delItem);
            isRemoved = true;
            break;
        }

        if (!isRemoved)
        {
            // A miss is only logged.
            Debug.Log("島POP管理リストから消そうとしたアイテムがすでに無い");
        }
    }

    public int GetItemNum(int _islandID)
    {
        return m_popItemByIsland[_islandID].Count;
    }
}
