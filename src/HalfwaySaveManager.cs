/*
 * Saves and restores a game in progress through SaveLoad keys: items as one JSON string each, the
 * day count, stamina and food stock, TRD, weapon hand-over records, ending flags and the unique
 * item ID base. SaveHalfwayData clears earlier halfway data before writing, and LoadHalwayData
 * restores only when IS_HALFWAY_DATA is true. On load, the item list is restored before the
 * building managers refresh and before home meats are counted from HOME_MEATS items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HalfwaySaveManager
{
    /// <summary>
    /// Returns false and leaves game state untouched when no halfway flag is stored; otherwise it
    /// applies every section and returns true.
    /// </summary>
    public static bool LoadHalwayData()
    {
        bool isHalfwayData = SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.IS_HALFWAY_DATA);
        if (!isHalfwayData)
        {
            return false;
        }

        //アイテムリスト関係のロード
        List<string> itemDataJsonList = SaveLoad.LoadList<string>(SaveLoad.SAVE_KEY.HALFWAY_ITEMLIST);
        List<Item> pushItemList = new List<Item>();
        if (0 < itemDataJsonList.Count)
        {
            foreach (var itemDataJson in itemDataJsonList)
            {
                // A malformed item JSON is logged and skipped, so the remaining items still load.
                try
                {
                    ItemData itemData = JsonUtility.FromJson<ItemData>(itemDataJson);
                    Item item = new Item();
                    ItemData.ConvertToItemObj(itemData, ref item);
                    pushItemList.Add(item);
                }
                catch (System.Exception e)
                {
                    Debug.Log("json->Item error " + e);
                }
            }
        }
        GameCommonManager.GetInstance().m_itemManager.SetHaveItemList(pushItemList);
        // Restores the counter value that SaveHalfwayData stored from GetUniqIDBase.
        uint baseID = SaveLoad.Load<uint>(SaveLoad.SAVE_KEY.HALFWAY_UNIQ_ID_BASE);
        GameCommonManager.GetInstance().m_itemManager.SetUniqIDStartNum(baseID);


        //経過日数ロード
        GameCommonManager.GetInstance().m_passDay = SaveLoad.Load<int>(SaveLoad.SAVE_KEY.HALFWAY_PASS_DAY);

        //食料関係のロード
        GameCommonManager.GetInstance().GetPlayer().GetCharaStatus().STA = SaveLoad.Load<float>(SaveLoad.SAVE_KEY.HALFWAY_STA);
        // Assigned straight to the property, so AddStock's 2.0 cap, popup and display refresh are
        // not applied here.
        GameCommonManager.GetInstance().m_foodManager.m_stockNumFloat = SaveLoad.Load<float>(SaveLoad.SAVE_KEY.HALFWAY_STA_STOCK);
        // The gauge rate is STA / MaxSTA, so 30 of 100 gives 0.3.
        GameCommonManager.GetInstance().m_gageManager.GetSTAGage().SetGageRate(GameCommonManager.GetInstance().GetPlayer().GetCharaStatus().STA / GameCommonManager.GetInstance().GetPlayer().GetCharaStatus().MaxSTA);

        //攻撃力関係のロード
        GameCommonManager.GetInstance().GetPlayer().GetCharaStatus().TRD = SaveLoad.Load<float>(SaveLoad.SAVE_KEY.HALFWAY_TRD);

        //武器受け渡しセーブロード
        List<int> swordUseList = SaveLoad.LoadList<int>(SaveLoad.SAVE_KEY.HALFWAY_OLD_USE_SWORD_LIST);
        SaveLoad.m_usedWeaponIdxList = new HashSet<int>(swordUseList);
        SaveLoad.m_uniqIDDic.Clear();
        List<uint> keys = SaveLoad.LoadList<uint>(SaveLoad.SAVE_KEY.HALFWAY_THIS_GAME_WEAPON_LIST_KEY);
        List<int> values = SaveLoad.LoadList<int>(SaveLoad.SAVE_KEY.HALFWAY_THIS_GAME_WEAPON_LIST_VALUE);
        // Keys and values come from two parallel lists, and index i of each forms one entry, so
        // the lists must have the same length. Clearing first keeps entries from an earlier game
        // out of the map.
        for (int i = 0; i < keys.Count; i++)
        {
            SaveLoad.m_uniqIDDic.Add(keys[i], values[i]);
        }


        //建物関係のロード
        //きのこ
        GameCommonManager.GetInstance().m_mushroomManager.UpdateMushroomInfo();
        //落とし穴
        GameCommonManager.GetInstance().m_pitfallsBtnManager.UpdateMushroomInfo();
        //ワラ
        GameCommonManager.GetInstance().m_waraManager.UpdateMushroomInfo();
        //かがり火
        GameCommonManager.GetInstance().m_firePlaceManager.UpdateMushroomInfo();

        //家の肉関連
        int meatNum = GameCommonManager.GetInstance().m_itemManager.CountItemNum(Item.TYPE_ITEM.HOME_MEATS);
        // The home meat count is derived from the restored items rather than read from its own
        // key.
        GameCommonManager.GetInstance().m_homeManager.IncHomeMeats(meatNum);

        //エンディング関連のフラグロード
        EndingFlgManager.m_isShowEnding = SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.HALFWAY_IS_SHOW_ENDING);
        EndingFlgManager.m_endTrueEnding = SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.HALFWAY_DONE_TRUE);

        //ロードはできたのでtureを返す
        return true;
    }

    /// <summary>
    /// Coroutine that does all its work synchronously and then ends, so it runs only when iterated,
    /// for example by StartCoroutine.
    /// </summary>
    public static IEnumerator SaveHalfwayData()
    {
        // Old halfway keys are removed first so that nothing from a previous save survives.
        SaveLoad.DeleteAllHalfwaySaveData();

        SaveLoad.Save<bool>(SaveLoad.SAVE_KEY.IS_HALFWAY_DATA, true);

        //アイテムデータのセーブ
        List<Item> itemList = GameCommonManager.GetInstance().m_itemManager.GetHaveItemList();
        List<string> saveDataList = new List<string>();
        foreach (var haveItem in itemList)
        {
            ItemData saveItemData = new ItemData();
            ItemData.ConvertToItemData(ref saveItemData, haveItem);
            string saveJson = JsonUtility.ToJson(saveItemData);
            saveDataList.Add(saveJson);
        }
        //アイテムにかかわるセーブを行う
        SaveLoad.SaveList<string>(SaveLoad.SAVE_KEY.HALFWAY_ITEMLIST, saveDataList);

        //経過日数のセーブ
        SaveLoad.Save<int>(SaveLoad.SAVE_KEY.HALFWAY_PASS_DAY, GameCommonManager.GetInstance().m_passDay);

        //食料関係のセーブ
        SaveLoad.Save<float>(SaveLoad.SAVE_KEY.HALFWAY_STA, GameCommonManager.GetInstance().GetPlayer().GetCharaStatus().STA);
        SaveLoad.Save<float>(SaveLoad.SAVE_KEY.HALFWAY_STA_STOCK, GameCommonManager.GetInstance().m_foodManager.m_stockNumFloat);

        //攻撃力関係のセーブ
        SaveLoad.Save<float>(SaveLoad.SAVE_KEY.HALFWAY_TRD, GameCommonManager.GetInstance().GetPlayer().GetCharaStatus().TRD);

        //武器受け渡しセーブ
        List<int> swordUseList = SaveLoad.m_usedWeaponIdxList.ToList();
        SaveLoad.SaveList(SaveLoad.SAVE_KEY.HALFWAY_OLD_USE_SWORD_LIST, swordUseList);

        // Dictionary Keys and Values enumerate in the same order, so the two saved lists stay
        // paired by index for the load.
        var keys = SaveLoad.m_uniqIDDic.Keys.ToList();
        SaveLoad.SaveList(SaveLoad.SAVE_KEY.HALFWAY_THIS_GAME_WEAPON_LIST_KEY, keys);
        var values = SaveLoad.m_uniqIDDic.Values.ToList();
        SaveLoad.SaveList(SaveLoad.SAVE_KEY.HALFWAY_THIS_GAME_WEAPON_LIST_VALUE, values);
        var item = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
        // uint.MaxValue marks that no item is equipped.
        uint saveID = uint.MaxValue;
        if (!object.Equals(null, item))
        {
            saveID = item.m_itemUniqID;
        }
        SaveLoad.Save<uint>(SaveLoad.SAVE_KEY.HALFWAY_EQUIP_ID, saveID);

        //エンディング関連のフラグセーブ
        SaveLoad.Save<bool>(SaveLoad.SAVE_KEY.HALFWAY_IS_SHOW_ENDING, EndingFlgManager.m_isShowEnding);
        SaveLoad.Save<bool>(SaveLoad.SAVE_KEY.HALFWAY_DONE_TRUE, EndingFlgManager.m_endTrueEnding);

        SaveLoad.Save(SaveLoad.SAVE_KEY.HALFWAY_UNIQ_ID_BASE, GameCommonManager.GetInstance().m_itemManager.GetUniqIDBase());

        yield break;
    }
    
}
