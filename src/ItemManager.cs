/*
 * Tracks the items lying in the world and the items the player holds, and turns a world item into
 * a held copy when the player comes close enough. UpdateLocal runs each frame over the world list
 * to expire timed items, drop fallen ones and collect items in range. Collected items are cloned
 * onto new GameObjects with IDs from a shared counter. Equipping a held weapon spawns a fresh
 * object, rebuilds its collider and applies the item's range and speed values to the scale and
 * animation. The file also holds search, delete and sort helpers for the held list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using System.Linq;
using UnityEngine.Events;

public class ItemManager : MonoBehaviour
{
    /// <summary>
    /// Prefix for weapon prefab paths; CreateWeaponObj appends a number string from
    /// GameUtility.CreateNumStr to it.
    /// </summary>
    [SerializeField] string BASE_OBJ_PATH = "Prefab/Weapon/Series000/Sword_016 ";

    /// <summary>
    /// Items currently placed in the world; UpdateLocal walks it and DeleteWorldItem removes from
    /// it.
    /// </summary>
    private List<Item> m_itemList = new List<Item>();
    /// <summary>
    /// Held items, each a separate Item on its own GameObject, created by AddItemToHaveList or
    /// added directly by AddHaveItem.
    /// </summary>
    private List<Item> m_haveItemList = new List<Item>();
    /// <summary>
    /// Shared counter for unique IDs; AddItemToHaveList and GetUniqID both post-increment it, so
    /// from the default of 100 the first ID handed out is 100 and the counter moves to 101.
    /// </summary>
    private uint m_nextUniqID = 100;
    private CharaBase m_playerRef;
    private Item m_playerEquipItem;
    public static readonly int VALUE_HOLY  = 3;     // 強化可能な聖剣タイプ(大きい武器が好みで選べないように)

    private int popIdx = 0;

    public uint GetUniqIDBase()
    {
        return m_nextUniqID;
    }
    /// <summary>
    /// Set only by SortItemsCol, before the item and craft layers are reset.
    /// </summary>
    public int m_lastSortType { get; private set; }   // ソートタイプ

    /// <summary>
    /// Restarts the ID counter, so IDs handed out next begin at _var.
    /// </summary>
    public void SetUniqIDStartNum(uint _var){m_nextUniqID = _var;}
    public List<Item> GetHaveItemList(){return m_haveItemList;}
    /// <summary>
    /// Clearing before reassigning empties the list object a caller may still hold from
    /// GetHaveItemList; the new list is a separate copy, so later changes to _value do not reach
    /// it.
    /// </summary>
    public void SetHaveItemList(List<Item> _value)
    {
        m_haveItemList.Clear();
        m_haveItemList = new List<Item>(_value);
    }
    public List<Item> GetWorldItemList(){return m_itemList;}
    public Item GetPlayerEquipItem() { return m_playerEquipItem; }
    /// <summary>
    /// 装備中のアイテムを外す
    /// </summary>
    public void UnEquipPlayerItem() { m_playerEquipItem = null; }

    // 聖なる言葉取得
    public static string GetHolyWord(Item.TYPE_WEAPON _weaponType)
    {
        // SPEAR_001 gets a fixed literal, while both sword types and any other weapon type fall
        // back to normal text 116.
        string ret = string.Empty;
        switch(_weaponType)
        {
            case Item.TYPE_WEAPON.SPEAR_001: ret = "圣枪"; break;

            case Item.TYPE_WEAPON.SWORD_001:
            case Item.TYPE_WEAPON.SWORD_HOLY_001:ret = GameUtility.SearchNormalText(116); break;

            default:ret = GameUtility.SearchNormalText(116); break;
        }
        return ret;
    }

    // Use this for initialization
    void Start()
    {
        // Cached once; UpdateLocal measures pickup distance from this player, so Start must run
        // before the first UpdateLocal.
        m_playerRef = GameCommonManager.GetInstance().GetPlayer();
    }

    public void ClearItems()
    {
        // ReferenceEquals filters true nulls, and Unity's overloaded null check then skips objects
        // that were already destroyed, so Destroy is called only on live objects.
        foreach(var e in m_itemList)
        {
            if(!ReferenceEquals(null,e))
            {
                if(null != e)
                {
                    Destroy(e.gameObject);
                }
            }
        }
        foreach(var i in m_haveItemList)
        {
            if(!ReferenceEquals(null,i))
            {
                if(null!= i)
                {
                    Destroy(i.gameObject);
                }
            }
        }
        // Both lists are emptied after the loops, so the removal does not happen while they are
        // being enumerated.
        m_itemList.Clear();
        m_haveItemList.Clear();
    }
    /// <summary>
    /// Cap on the attack speed computed in SetPotentialToWeapon.
    /// </summary>
    public static float MAX_VALUE_SPEED = 8f;
    /// <summary>
    /// Cap on the weapon scale returned by GetRange.
    /// </summary>
    public static float MAX_VALUE_RANGE = 5f;
    public void UpdateLocal(float _deltaTime)
    {
        // Runs backwards because DeleteWorldItem removes entries from m_itemList during the loop;
        // removing index i leaves the indices still to be visited unchanged.
        for (int i = m_itemList.Count-1; 0 <= i; i--)
        {
            Item item = m_itemList[i];
            if (null == item)
            {
                continue;
            }
            // 肉の場合はタイマーがある
            if (!ReferenceEquals(null, item.m_remainTimeGage) && item.m_remainTimeGage.GetRemainTime() <= 0f)
            {
                // An expired item is removed from the world list here and skips the fall and
                // pickup checks.
                DeleteWorldItem(item);
                Sequence s = DOTween.Sequence();

                if (item.GetItemType() == Item.TYPE_ITEM.MEAT || item.GetItemType()== Item.TYPE_ITEM.HOME_MEATS)
                {
                    //死亡演出
                    EffectManager.PlayEffectNew(item.gameObject, EffectManager.PARTICLE.ENEMY_DEATH, new Vector3(0f, 3f, 0f), null, false, new Vector3(0.7f, 0.7f, 0.7f),0.8f);
                }
                s.Append(item.transform.DOScale(0f, 0.2f));
                s.AppendCallback(() =>
                {
                    Destroy(item.gameObject);
                });
                continue;
            }


            //アイテムが下に落下してたら削除
            if(item.transform.position.y <= -5f)
            {
                // The island ID is read before deletion so the pop manager can refill that island
                // via PopIfNumUnder.
                Debug.LogWarning("アイテムが奈落落ちしてたので消しました" + item.m_name);
                int _islandID = item.m_islandID;
                DeleteWorldItem(item,false);
                GameCommonManager.GetInstance().m_ItemPopManager.PopIfNumUnder(_islandID, false);
            }

            // 取れるか判定を終えたアイテムはスキップ
            if (!item.m_canGet)
            {
                continue;
            }

            // Squared distance avoids a square root; the value from GetDirMag is compared directly
            // against it and acts as a threshold on the squared distance.
            float distance = (item.transform.position - m_playerRef.transform.position).sqrMagnitude;
            if (item.GetDirMag() < distance)
            {
                continue;
            }

            // 所持リストに格納
            if(!item.IsFood())
            {
                // Cloned before the world object is deleted; the held item is a new object, not
                // the world one.
                AddItemToHaveList(item);
            }
            item.Done();
            // アイテムゲット
            item.GetItem(m_playerRef.gameObject);
            DeleteWorldItem(item);
            GameCommonManager.GetInstance().m_ItemPopManager.DelPopItem(item);

            Island playerIs = GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland();
            if (IslandInfo.IslandType.ITEM_IDLAND == playerIs.m_islandInfo.m_islandType)
            {
                int islandID = playerIs.m_islandInfo.m_isLandID;
                int itemNum = GameCommonManager.GetInstance().m_ItemPopManager.GetItemNum(islandID);
                int islandItemMax = GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland().m_islandInfo.m_itemMaxNum;
                // Fires only when the remaining count equals exactly 20% of the island's maximum,
                // truncated: with a maximum of 12, 12 × 0.2 = 2.4 becomes 2, so the text shows
                // when the count drops to 2. The start island is excluded.
                if (itemNum == (int)(islandItemMax * 0.2f) && islandID != OpeningScene.IDX_START_ISLAND)  // アイテム最大数に肉のような一緒に消える物が含まれてる場合考慮
                {
                    GameUtility.ShowFlavorText(GameUtility.SearchNormalText(117), 1f);
                }
            }
            // Each placeable type tells its own manager to refresh after pickup; home meat instead
            // raises the home meat count by one.
            if (item.GetItemType() == Item.TYPE_ITEM.MUSHROOM_COMEON)
            {
                GameCommonManager.GetInstance().m_mushroomManager.UpdateMushroomInfo();
            }
            else if(item.GetItemType() == Item.TYPE_ITEM.PITFALLS)
            {
                GameCommonManager.GetInstance().m_pitfallsBtnManager.UpdateMushroomInfo();
            }
            else if(item.GetItemType() == Item.TYPE_ITEM.FIRE_PLACE)
            {
                GameCommonManager.GetInstance().m_firePlaceManager.UpdateMushroomInfo();
            }
            else if(item.GetItemType() == Item.TYPE_ITEM.WARA)
            {
                GameCommonManager.GetInstance().m_waraManager.UpdateMushroomInfo();
            }
            else if (item.GetItemType() == Item.TYPE_ITEM.HOME_MEATS)
            {
                GameCommonManager.GetInstance().m_homeManager.IncHomeMeats(1);
                GameUtility.ShowPopupNoneBtnAtConstPos(3, GameUtility.SearchNormalText(89), 3f, 0f, 1, string.Empty);
                // The tutorial popup appears only outside DAYS_LIMIT mode and when
                // FlgManager.InputFlg returns true for its path. The game stays paused until the
                // popup's close callback plays a sound and resumes.
                if (GameCommonManager.s_gameMode != GameCommonManager.GAME_MODE.DAYS_LIMIT && FlgManager.InputFlg("Prefab/UI/Tutorial_meat"))
                {
                    GameCommonManager.GetInstance().Pause();
                    GameUtility.ShowPopupByName("Prefab/UI/Tutorial_meat", "hoge", null, null, () =>
                    {
                        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL, 1f, 0.5f);
                        GameCommonManager.GetInstance().Resume();
                    }, new Vector3(), GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000);
                }
            }
        }
    }

    /// <summary>
    /// 所持アイテムリストにアイテムを追加
    /// </summary>
    /// <param name="_isUniqIDCopy">IDを固有のものを使うかどうか</param>
    public Item AddItemToHaveList(Item _item, bool _isUniqIDCopy = false)
    {
        // The held copy lives on a new empty GameObject, so deleting the world object does not
        // affect it.
        GameObject obj = new GameObject();
        Item item = obj.AddComponent<Item>();
        Debug.Log("get item ID" + _item.m_itemUniqID);
        item.Clone(_item);
        if(!_isUniqIDCopy)
        {
            // Post-increment: with the counter at 100, this item gets 100 and the counter becomes
            // 101. With _isUniqIDCopy true, the ID cloned from _item is kept and the counter is
            // untouched.
            item.m_itemUniqID = m_nextUniqID++;
        }
        m_haveItemList.Add(item);
        // The craft manager is handed the ID of the newest held item, and the item layer's scroll
        // view is resized to the new count.
        GameCommonManager.GetInstance().m_craftManager.m_margedItemId = item.m_itemUniqID;
        GameCommonManager.GetInstance().GetItemLayer().FitScrollViewSize(m_haveItemList.Count);
        return item;
    }

    /// <summary>
    /// Uses the same counter as AddItemToHaveList, so IDs from both paths do not overlap.
    /// </summary>
    public uint GetUniqID()
    {
        return m_nextUniqID++;
    }
    private void OnDestroy()
    {
       
    }

    public void AddItem(Item _item)
    {
        m_itemList.Add(_item);
    }
    public void AddHaveItem(Item _item)
    {
        m_haveItemList.Add(_item);
    }
    /// <summary>
    /// Contains no yield return, so when started as a coroutine it all runs in the first step. A
    /// null item or an item whose weapon type is NONE is ignored.
    /// </summary>
    public IEnumerator EquipWeapon(Item _item)
    {
        if (ReferenceEquals(null, _item))
        {
            yield break;
        }
        if (Item.TYPE_WEAPON.NONE == _item.m_weaponType)
        {
            Debug.Log("武器じゃないアイテムを装備しようとしました");
            yield break;
        }
        GameObject obj = GameCommonManager.GetInstance().m_ItemPopManager.PopObj(
                            GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland(),
                            _item.GetItemType(),
                            _item.m_weaponType, false, false,null,new Vector3(0f,0f,0f),false,true,_item.m_holyResID);
        // The spawned object gets its own Item cloned from the held one. m_canGet is false so the
        // pickup check in UpdateLocal skips it.
        Item spawnItem = obj.AddComponent<Item>();
        spawnItem.Clone(_item);
        spawnItem.m_canGet = false;
        // Must come before SetPotentialToWeapon, because ChangeWeaponScale reads the new
        // m_trailObj's parent and TrailRenderer.
        SetWeaponColider(obj);

        // プレイヤーに装備させる
        GameCommonManager.GetInstance().GetPlayer().EquipWeapon(obj);

        // アイテムの装備によるプレイヤーのステータスの変化
        SetPotentialToWeapon(_item, obj);

        GameCommonManager.GetInstance().GetPlayer().SetTotalScoreText(spawnItem.GetTotalScore());

        // The equipped reference is the held list entry with the same unique ID, not the spawned
        // clone; it is null if no entry matches.
        m_playerEquipItem = m_haveItemList.Find((Item a) => { return a.m_itemUniqID == _item.m_itemUniqID; });
    }

    
    /// <summary>
    /// Replaces any existing m_trailObj with a fresh collider cube under the child named
    /// ColiderParent, copying the prefab's local position, scale and rotation, then calls
    /// InitColider.
    /// </summary>
    public void SetWeaponColider(GameObject _swordObj)
    {
        Weapon swordScr = _swordObj.GetComponent<Weapon>();

        if (null != swordScr.m_trailObj)
        {
            Destroy(swordScr.m_trailObj.gameObject);
        }
        GameObject colObj = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/Weapon/ColiderCube");
        GameObject newCube = Instantiate(colObj, Vector3.zero, Quaternion.identity);
        Transform parent = _swordObj.transform.Find("ColiderParent");
        newCube.transform.SetParent(parent);
        newCube.transform.localPosition = colObj.transform.localPosition;
        newCube.transform.localScale = colObj.transform.localScale;
        newCube.transform.localRotation = colObj.transform.localRotation;

        swordScr.m_trailObj = newCube;

        swordScr.InitColider();
    }

    public void SetPotentialToWeapon(Item _item, GameObject _obj)
    {
        // Looks up the size and speed table entry for this weapon type. The potential values below
        // are truncated to int before use.
        GameCommonManager.CWeaponSizeMap weaponMap = GameCommonManager.WEAPON_PARAM_MAP.Find((GameCommonManager.CWeaponSizeMap a) => { return a.itemType == _item.m_weaponType; });

        // 剣の大きさ変化

        int range = (int)_item.pote_attackRange;
        float calcScale = GetRange(weaponMap, range);
        ChangeWeaponScale(calcScale, _obj);

        // 攻撃速度
        float speedUp = (int)_item.pote_attackSpeed;
        CharaBase player = GameCommonManager.GetInstance().GetPlayer();
        // Example: default speed 1, atkSpeedUp 0.5 and potential 3 give 1 + 4 × 0.5 = 3, which is
        // then capped at MAX_VALUE_SPEED.
        float calcSpeed = weaponMap.defaultAtkSpeed + (speedUp + 1) * weaponMap.atkSpeedUp;
        ChangeWeaponAtkSpeed(Mathf.Min(MAX_VALUE_SPEED, calcSpeed), weaponMap.anim);
        // 攻撃アニメーションの時間
        float calcAnimTime = weaponMap.defaultAnimTimeAtk - (speedUp + 1) * weaponMap.animTimeDown;
        // Floor of 0.3: default 1.0, animTimeDown 0.2 and potential 3 give 1.0 − 0.8 = 0.2, which
        // is raised to 0.3.
        calcAnimTime = calcAnimTime < 0.3f ? 0.3f : calcAnimTime;
        player.ChangeAnimTime(weaponMap.anim, calcAnimTime); //武器各自に用意したいので、ゲームコモンマネージャの配列のセットは入れなかった
        Debug.Log("animTime = " + calcAnimTime);
    }

    // アイテムのレアリティから剣の大きさを変更 
    public static float GetRange(GameCommonManager.CWeaponSizeMap _map, int _itemRange)
    {
        // The +1 means even potential 0 adds one step: defaultScale 1, scaleUp 0.5 and range 2
        // give 1 + 3 × 0.5 = 2.5, capped at MAX_VALUE_RANGE.
        float calcScale = _map.defaultScale + ((_itemRange + 1) * _map.scaleUp);
        return Mathf.Min(calcScale, MAX_VALUE_RANGE);
    }

    /// <summary>
    /// 剣の大きさを変更
    /// </summary>
    public void ChangeWeaponScale(float _scale, GameObject _obj)
    {
        Weapon weapon = _obj.GetComponent<Weapon>();
        // Scaling acts on the collider's parent, the ColiderParent set up by SetWeaponColider.
        GameObject colParent = weapon.m_trailObj.transform.parent.gameObject;

        // X is set to _scale, while Y and Z are added to the parent's current scale. A parent at
        // (1,1,1) with scale 2 becomes (2, 1.6, 2), and a second call on the same object would
        // build on that.
        float calcZ = colParent.transform.localScale.z + (_scale * 0.5f);
        float calcY = colParent.transform.localScale.y + (_scale * 0.3f);
        colParent.transform.localScale = new Vector3(_scale, calcY, calcZ);

        //TrailRendererサイズ
        float calcSwordTrailSize = Mathf.Log10(_scale) + 1.7f;
        var trail = weapon.m_trailObj.GetComponent<TrailRenderer>();
        trail.endWidth = 0f;
        trail.startWidth = calcSwordTrailSize;
    }

    /// <summary>
    /// 剣の攻撃速度を変更
    /// </summary>
    public void ChangeWeaponAtkSpeed(float _speed, CharaBase.STATE_PLAYER _anim)
    {
        GameCommonManager.GetInstance().GetPlayer().SetAnimSpeed(_anim, _speed);
    }

    public void DeleteHaveItem(uint _uniqId)
    {
        Debug.Log("削除 " + _uniqId);
        int index = 0;
        // A linear search for the first matching ID; if the loop ends with index equal to Count,
        // nothing matched and the method returns.
        for (index = 0; index < m_haveItemList.Count; index++)
        {
            if (m_haveItemList[index].m_itemUniqID == _uniqId)
            {
                break;
            }
        }
        if (index >= m_haveItemList.Count)
        {
            return;
        }
        var item = m_haveItemList[index];
        m_haveItemList.RemoveAt(index);
       
        // Unity's null check skips entries whose object was already destroyed; the list entry is
        // removed either way.
        if(null != item)
        {
            Destroy(item.gameObject);
        }     
    }

    public void DeleteHaveItem(Item _item)
    {
        DeleteHaveItem(_item.m_itemUniqID);
    }

    public void DeleteWorldItem(Item _item,bool _isAnim = true)
    {
        // The pop manager is updated before the membership check, so it drops the item even when
        // the world list does not contain it.
        GameCommonManager.GetInstance().m_ItemPopManager.DelPopItem(_item);
        if (!m_itemList.Contains(_item))
        {
            Debug.LogWarning("削除しようとしたアイテムがワールドアイテムリストになかった " + _item.m_itemUniqID);
            return;
        }
        m_itemList.Remove(_item);
        Debug.Log("削除 " + _item.m_itemUniqID);
        if(_isAnim)
        {
            // The object shrinks to zero over 0.2 seconds before being destroyed; with _isAnim
            // false it is destroyed at once.
            Sequence s = DOTween.Sequence();
            s.Append(_item.transform.DOScale(0f, 0.2f));
            s.AppendCallback(() =>
            {
                Destroy(_item.gameObject);
            });
        }
        else
        {
            Destroy(_item.gameObject);
        }
    }

    /// <summary>
    /// Returns the first held item with the ID, or null.
    /// </summary>
    public Item SearchHaveItem(uint _uniqId)
    {
        foreach(var e in m_haveItemList)
        {
            if (_uniqId == e.m_itemUniqID)
            {
                return e;
            }
        }
        return null;
    }

    public bool IsHaveItem(Item.TYPE_ITEM _type)
    {
        int index = m_haveItemList.FindIndex((Item n) => { return _type == n.GetItemType(); });
        // FindIndex returns -1 when no held item has the type.
        return (-1 == index) ? false : true;
    }

    public int CountItemNum(Item.TYPE_ITEM _type)
    {
        return m_haveItemList.FindAll((Item n) => { return _type == n.GetItemType(); }).Count;
    }

    public Item GetItemByType(Item.TYPE_ITEM _type)
    {
        return m_haveItemList.Find((Item n) => { return _type == n.GetItemType(); });
    }

    /// <summary>
    /// Without _itemList, the search uses world items of _type; a supplied list is used as given
    /// and _type is not applied to it. Distances are compared squared, so the default 10 becomes
    /// 100. With strict comparison, the first of equally near items wins, and null comes back when
    /// nothing is in range.
    /// </summary>
    public Item SearchNearItem(Vector3 _myPos, Item.TYPE_ITEM _type,float _maxDistanse = 10f,List<Item> _itemList = null)
    {
        List<Item> itemList = null;
        if (null == _itemList)
        {
            itemList = GetWorldItemList().FindAll((Item a) => { return a.GetItemType() == _type; });
        }
        else{
            itemList = _itemList;
        }
        float minDist = float.MaxValue;
        Item nearItem = null;

        float maxDist= _maxDistanse*_maxDistanse;
        foreach (Item a in itemList)
        {
            float distance = (a.transform.position - _myPos).sqrMagnitude;
            if(maxDist < distance)
            {
                continue;
            }
            if (distance < minDist)
            {
                minDist = distance;
                nearItem = a;
            }
        }
        return nearItem;
    }

    public void SearchAndChangeWeaponName(uint _uniqID, string _name)
    {
        // The equipped reference from EquipWeapon is this same list entry, so a rename also shows
        // through GetPlayerEquipItem.
        Item item = m_haveItemList.Find((Item a) => { return a.m_itemUniqID == _uniqID; });
        if(!ReferenceEquals(null,item))
        {
            item.m_name = _name;
        }
    }

    /// <summary>
    /// 呪術師用の武器彩色仕様攻撃用
    /// </summary>
    public GameObject CreateWeaponObj(int _resID, Vector3 _pos)
    {
        string path = BASE_OBJ_PATH + GameUtility.CreateNumStr(_resID, 1, -1);
        GameObject orign = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>(path);
        // Returns null when the resource path does not resolve.
        if(null == orign)
        {
            return null;
        }
        GameObject weapon = Instantiate(orign, _pos, Quaternion.identity);
        weapon.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
        weapon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        // The Rigidbody and Item are removed so the display copy is neither driven by physics nor
        // treated as an item.
        Destroy(weapon.GetComponent<Rigidbody>());
        Destroy(weapon.GetComponent<Item>());
        return weapon;
    }

    public void PlayAllItemEffect(int _islandID)
    {
        Dictionary<int, List<Item>> popItemInfo = GameCommonManager.GetInstance().m_ItemPopManager.GetPopItemByIsland();
        foreach (KeyValuePair<int, List<Item>> islandItems in popItemInfo)
        {
            // Effects play only on items of the given island and are stopped on every other island
            // in the pop manager's map.
            bool isPlayer = (islandItems.Key == _islandID);
            foreach (Item clone in islandItems.Value)
            {
                if (isPlayer)
                {
                    clone.m_effect.Play();
                }
                else
                {
                    clone.m_effect.Stop();
                }
            }
        }
    }

    /// <summary>
    /// 装備した武器強度データ
    /// </summary>
    public Item SearchMostStrongSword()
    {
        Item outItem = null;
        int nowScore = 0;
        foreach (Item data in GameCommonManager.GetInstance().m_itemManager.GetHaveItemList())
        {
            // Only held weapons of type SWORD_HOLY_001 are considered, and those with negative
            // pote_strong are skipped.
            if (data.m_itemType != Item.TYPE_ITEM.WEAPON || data.m_weaponType != Item.TYPE_WEAPON.SWORD_HOLY_001)
            {
                continue;
            }
            if(data.pote_strong < 0f)
            {
                continue;
            }
            int score = data.GetTotalScore();
            // nowScore starts at 0, so swords scoring 0 or less are never chosen; on a tie the
            // earlier item stays, and null comes back when none qualify.
            if (nowScore < score)
            {
                nowScore = score;
                outItem = data;
            }
        }
        return outItem;
    }

    // アイテム整列
    public void SortItems(int _sortType)
    {
        StartCoroutine(SortItemsCol(_sortType));
    }

    /// <summary>
    /// A black background covers the frame-by-frame rebuild: it waits a frame, records the type,
    /// resets the craft layer, the merge state and the item layer, waits again, then reopens the
    /// item layer and removes the cover.
    /// </summary>
    private IEnumerator SortItemsCol(int _sortType)
    {
        GameUtility.ShowBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000);
        yield return null;
        m_lastSortType = _sortType;
        GameCommonManager.GetInstance().GetCraftLayer().ResetLayer();
        GameCommonManager.GetInstance().m_craftManager.ResetMargeItem();

        GameCommonManager.GetInstance().GetItemLayer().ResetData();
        yield return null;
        GameCommonManager.GetInstance().OpenItemLayer();
        GameUtility.CloseBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000);
    }


    public void SortItemData(int _sortType)
    {
        // Cases 0 and 3 sort in place by level, ascending and descending. Cases 1 and 2 build a
        // new list with LINQ, so references taken earlier from GetHaveItemList keep the old order.
        // Any other value leaves the list unchanged.
        switch (_sortType)
        {
            case 0:// レベル順（名前なんか昔の遺産で他のソートも含んぢゃう、、（泣
                m_haveItemList.Sort((Item a, Item b) => { return a.m_level - b.m_level; });
                break;
            case 1:
                m_haveItemList = m_haveItemList.OrderBy(x => x.m_itemSpecialInfoOne.color).ThenBy(x => x.m_itemSpecialInfoOne.num).ToList();
                break;
            case 2:
                m_haveItemList = m_haveItemList.OrderBy(x => x.m_itemType).ThenBy(x => x.m_level).ToList();
                break;
            case 3:
                m_haveItemList.Sort((Item a, Item b) => { return b.m_level - a.m_level; });
                break;
        }
        
    }
}
