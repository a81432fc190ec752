/*
 * Serves as a serializable flat mirror of Item, used when saving and loading items.
 * ConvertToItemData copies an Item's fields into an existing ItemData, splits its ColorSet into
 * two plain fields, and stores a weapon string built by SaveLoad.CreateWeaponInfoStr.
 * ConvertToItemObj goes the other way. It rebuilds a new Item from that stored string through
 * SaveLoad.CreateItemInfo, calls Setup, and then overwrites the fields with the saved values. The
 * two methods form a round trip through m_potentialStringForHalfSaveData.
 */
using System;
using UnityEngine;

/// <summary>
///  Itemで扱うデータ(主に演出に使用される変数群)
///   ※ほかのクラスとの関わりは非常に薄い
/// </summary>
[Serializable]
public class ItemData
{
    public Item.TYPE_ITEM   m_itemType;
    public Item.TYPE_WEAPON m_weaponType;
    public float            m_value;                //アイテムパラメーター
    public int              m_dummyTotalScore;      //前に聖剣へ入れついでにつけていたポテンシャルを引継ぐスコア
    public uint             m_itemUniqID;           //アイテムの一意のID
    public int              m_level;                //レベル
    /// <summary>
    /// -1 is the default when no rare item index has been set.
    /// </summary>
    public int              m_rareItemIdx = -1;          //レアアイテムのインデックス番号
    /// <summary>
    /// Item.m_itemSpecialInfoOne is stored as this color plus the following count, and rebuilt into
    /// an Item.ColorSet on load.
    /// </summary>
    public Weapon.COLOR     itemSpecialInfoOne_color;
    public int              itemSpecialInfoOne_num;
    public string           m_name;                 //名前
    public string           m_baseTexPath;          //ベースになるテクスチャパス
    public int              m_holyResID;            //聖剣のリソースID
    public string           m_potentialTextBySave;  //保存されたポテンシャル
    public bool             m_canGet;               //入手できるか(ネットから拾っただけのものだったら無理)
    public bool             m_activePotential;      //このポテンシャルが発動しているかどうかのフラグ
    public string           m_swordExplainText;     //聖剣の説明(ネット用)
    public int              m_islandID;             //聖剣が刺さっていた島のID(ネット用)
    public int              m_holySaveIdx;          //聖剣がネットに用いられていた時の保存インデックス(ネット用)

    /// <summary>
    /// Produced by ConvertToItemData and consumed by ConvertToItemObj; it is not copied onto the
    /// Item itself.
    /// </summary>
    public string m_potentialStringForHalfSaveData; // セーブ時の文字列

    public static void ConvertToItemObj(ItemData _itemData, ref Item _outItemObj)
    {
        // Whatever _outItemObj referred to is replaced by the object created from the saved
        // string, so the caller's variable points to a new Item afterwards.
        _outItemObj = SaveLoad.CreateItemInfo(_itemData.m_potentialStringForHalfSaveData);
        // Setup runs before the field copies, so the saved values below take precedence over
        // anything Setup assigns to the same fields.
        _outItemObj.Setup(_itemData.m_itemType, _itemData.m_weaponType);
        _outItemObj.m_itemType          = _itemData.m_itemType;
        _outItemObj.m_weaponType        = _itemData.m_weaponType;
        _outItemObj.m_value             = _itemData.m_value;
        _outItemObj.m_dummyTotalScore = _itemData.m_dummyTotalScore;
        _outItemObj.m_itemUniqID        = _itemData.m_itemUniqID;
        _outItemObj.m_level             = _itemData.m_level;
        _outItemObj.m_rareItemIdx = _itemData.m_rareItemIdx;
        _outItemObj.m_name              = _itemData.m_name;
        _outItemObj.m_holyResID         = _itemData.m_holyResID;
        _outItemObj.m_potentialTextBySave = _itemData.m_potentialTextBySave;
        _outItemObj.m_canGet            = _itemData.m_canGet;
        _outItemObj.m_activePotential   = _itemData.m_activePotential;
        _outItemObj.m_swordExplainText  = _itemData.m_swordExplainText;
        _outItemObj.m_islandID          = _itemData.m_islandID;
        _outItemObj.m_holySaveIdx       = _itemData.m_holySaveIdx;
        // Recombines the two flattened fields into a new ColorSet.
        _outItemObj.m_itemSpecialInfoOne = new Item.ColorSet(_itemData.itemSpecialInfoOne_color, _itemData.itemSpecialInfoOne_num);
    }
    /// <summary>
    /// Writes into the object _outItemData already refers to without creating one, so the caller
    /// must pass a non-null ItemData.
    /// </summary>
    public static void ConvertToItemData(ref ItemData _outItemData, Item _ItemObj)
    {
        _outItemData.m_itemType = _ItemObj.m_itemType;
        _outItemData.m_weaponType = _ItemObj.m_weaponType;
        _outItemData.m_value = _ItemObj.m_value;
        _outItemData.m_dummyTotalScore = _ItemObj.m_dummyTotalScore;
        _outItemData.m_itemUniqID = _ItemObj.m_itemUniqID;
        _outItemData.m_level = _ItemObj.m_level;
        _outItemData.m_rareItemIdx = _ItemObj.m_rareItemIdx;
        _outItemData.itemSpecialInfoOne_color = _ItemObj.m_itemSpecialInfoOne.color;
        _outItemData.itemSpecialInfoOne_num = _ItemObj.m_itemSpecialInfoOne.num;
        _outItemData.m_name = _ItemObj.m_name;
        _outItemData.m_holyResID = _ItemObj.m_holyResID;
        _outItemData.m_potentialTextBySave = _ItemObj.m_potentialTextBySave;
        _outItemData.m_canGet = _ItemObj.m_canGet;
        _outItemData.m_activePotential = _ItemObj.m_activePotential;
        _outItemData.m_swordExplainText = _ItemObj.m_swordExplainText;
        _outItemData.m_islandID = _ItemObj.m_islandID;
        _outItemData.m_holySaveIdx = _ItemObj.m_holySaveIdx;
        // This string is what ConvertToItemObj later passes to SaveLoad.CreateItemInfo to rebuild
        // the Item.
        _outItemData.m_potentialStringForHalfSaveData = SaveLoad.CreateWeaponInfoStr(_ItemObj,false,false,null);
    }
}
