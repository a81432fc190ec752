/*
 * Models one game item both as a scene object and as a plain data record. Awake resets its state
 * and GetItem animates the pickup and destroys the object; Clone copies one item into another, and
 * Setup fills in the name, explanation and texture from the item and weapon types. Weapon stats
 * live in a string-keyed potential dictionary, and its enumeration positions act as indices for
 * the holy bonus (m_holySaveIdx), the display rows and the rare pick. The "strong" entry is
 * durability: at zero it halves every other stat. CheckHoly must run again after potentials
 * change, because CalcPoteValue only reads the stored index.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Item : MonoBehaviour
{
    /// <summary>
    /// Done switches on this value; only STA_HEAL has an effect there, while HP_HEAL and NONE do
    /// nothing.
    /// </summary>
    public enum TYPE_EFFICACY
    {
        STA_HEAL, //スタミナ回復
        HP_HEAL,  //体力回復
        NONE,
    }

    /// <summary>
    /// Each kind is a single bit, so the composite values below can be tested with a bitwise AND,
    /// as IsFood does. Setup's switch matches exact values only, so a composite or unlisted kind
    /// falls through to its default case.
    /// </summary>
    public enum TYPE_ITEM
    {
        NONE    = 1 << 0,
        WARA    = 1 << 1,
        STONE   = 1 << 2,
        STONE_BLOCK = 1 << 3,
        BLANCH      = 1 << 4,
        WOOD        = 1 << 5,
        WEAPON      = 1 << 6,
        FRUIT  = 1 << 7,
        MUSHROOM  = 1 << 8,
        MEAT  = 1 << 9,
        FIRE_PLACE = 1 << 10,
        //キノコ系。武器に使うと効果発動する
        MUSHROOM_COMEON = 1 << 11,
        MUSHROOM_RED = 1 << 12,
        MUSHROOM_YELLOW = 1 << 13,

        RAINBOW_ORE = 1 << 14,
        ORE_BLUE  = 1 << 15,
        ORE_GREEN = 1 << 16,
        ORE_BLACK = 1 << 17,
        ORE_NONECOLOR = 1 << 18,
        ORE_RED = 1 << 19,
        ORE_YELLOW = 1 << 20,
        ORE_LIGHTBLUE = 1 << 22,
        ORE_PURPLE = 1 << 23,

        PITFALLS = 1 << 24,
        HOME_MEATS = 1 << 25,
        MUSHROOM_REPAIR = 1 << 26,
        MAGNET = 1 << 27,
        MACHINE = 1 << 28,

        /// <summary>
        /// The item groups are ORs of single kinds. For example, MEAT (1 &lt;&lt; 9) ANDed with
        /// FOOD is nonzero, while MUSHROOM_RED is not part of FOOD.
        /// </summary>
        FOOD  = MUSHROOM | MEAT | FRUIT,
        ELEMENT_MUSHROOM  = MUSHROOM_RED | MUSHROOM_YELLOW,
        COLOR_ORE = ORE_BLUE | ORE_GREEN | ORE_BLACK | ORE_NONECOLOR | ORE_RED | ORE_YELLOW | ORE_LIGHTBLUE | ORE_PURPLE,
    }

    public enum TYPE_WEAPON
    {
        NONE        = 0,
        SPEAR_001   = 1,
        SWORD_001   = 2,
        SWORD_HOLY_001 = 3,
    }

    [SerializeField]
    private TYPE_EFFICACY m_itemEfficacy;

    [SerializeField]
    public TYPE_ITEM m_itemType;
    public TYPE_WEAPON m_weaponType;

    [SerializeField]
    public float m_value;

    [SerializeField]
    public Text m_scoreUIText;

    /// <summary>
    /// Exposed only through GetDirMag and copied by Clone.
    /// </summary>
    [SerializeField]
    private float m_getDir = 2.0f;

    /// <summary>
    /// A value of -1 means not rare. AttachPotentialRandom sets it to the enumeration index of the
    /// boosted potential.
    /// </summary>
    public int m_rareItemIdx = -1;

    /// <summary>
    /// Keyed by stat name. Several methods address entries by their position in enumeration order,
    /// so adding keys shifts those positions.
    /// </summary>
    private Dictionary<string, int> m_potential;

    [SerializeField]
    public string m_potentialTextBySave;

    [SerializeField]
    public bool m_activePotential;

    private string m_baseTexPath = string.Empty;

    /// <summary>
    /// Label tables indexed by potential key. GetPotentialText reads m_potentioalJapanese when
    /// saving and m_potentioalTexts otherwise, so both must hold every key before those methods
    /// run.
    /// </summary>
    public static Dictionary<string, string> m_potentioalTexts;
    public static Dictionary<string, string> m_potentioalJapanese = null;

    public static Dictionary<string, string> m_potentioalTextsLocalize; 

    public class ColorSet
    {
        public Weapon.COLOR color;
        public int num;

        /// <summary>
        /// Copies the color and count into a new set, so the clone does not share the instance.
        /// </summary>
        public ColorSet(ColorSet _set)
        {
            this.color = _set.color;
            this.num = _set.num;
        }

        public ColorSet(Weapon.COLOR _color, int _num)
        {
            this.color = _color;
            this.num = _num;
        }
    }

    /// <summary>
    /// Seeds the five potentials at zero. If enumeration follows this insertion order, "strong"
    /// sits at index 3.
    /// </summary>
    public Item()
    {
        m_potential = new Dictionary<string, int>();
        m_potential.Add("power", 0);
        m_potential.Add("attackSpeed", 0);
        m_potential.Add("attackRange", 0);
        m_potential.Add("strong", 0);
        m_potential.Add("nockBack", 0);
    }

    /// <summary>
    /// This does not chain to the parameterless constructor; Clone builds the potential dictionary
    /// itself.
    /// </summary>
    public Item(Item _item)
    {
        this.Clone(_item);
    }

    public int m_dummyTotalScore { get; set; }

    public uint m_itemUniqID { get; set; }

    public int m_level { get; set; }

    public Dictionary<string, int> GetPotentialDic()
    {
        return m_potential;
    }

    /// <summary>
    /// Stores a copy, so later changes to the caller's dictionary do not reach this item.
    /// </summary>
    public void SetPotentialDic(Dictionary<string, int> _var)
    {
        m_potential = new Dictionary<string, int>(_var);
    }
    
    public bool IsRare()
    {
        return 0 <= m_rareItemIdx;
    }

    /// <summary>
    /// This is a bit test rather than equality, so any kind sharing a bit with FOOD counts as food.
    /// </summary>
    public bool IsFood()
    {
        return 0 != (this.m_itemType & TYPE_ITEM.FOOD);
    }

    public ColorSet m_itemSpecialInfoOne { get; set; }

    public string m_explainText { get; private set; }

    public string m_name { get; set; }

    /// <summary>
    /// Only the holy sword gets a number suffix: the base path is followed by the text
    /// GameUtility.CreateNumStr builds from m_holyResID. The setter discards its value, so the path
    /// can only change through m_baseTexPath.
    /// </summary>
    public string m_texPath
    {
        get
        {
            if (this.m_weaponType == TYPE_WEAPON.SWORD_HOLY_001)
            {
                return this.m_baseTexPath + GameUtility.CreateNumStr(this.m_holyResID, 1, -1);
            }
            return this.m_baseTexPath;
        }
        set {}
    }

    public int m_holyResID { get; set; }

    public bool m_canGet { get; set; }

    public CircleGage m_remainTimeGage { get; set; }

    public string m_swordExplainText { get; set; }

    public int m_islandID { get; set; }

    public int m_holySaveIdx { get; set; }

    /// <summary>
    /// Converts the holy index into a count of the entries before it that would be displayed,
    /// skipping non-positive values and, if asked, "strong". Example: power 3, attackSpeed 0,
    /// attackRange 2, strong 6, nockBack 4 with holy index 4 gives 2 when skipping strong and 3
    /// without. It returns -1 when the index is never reached, such as -1.
    /// </summary>
    public int CheckHolyIdxWithoutZero(bool _isSkipStrong)
    {
        int result = 0;
        int keyIdx = 0;
        foreach (KeyValuePair<string, int> pair in this.m_potential)
        {
            // The index is compared before the value filters, so the holy entry itself is never
            // counted.
            if (keyIdx++ == this.m_holySaveIdx)
            {
                return result;
            }
            if (pair.Value <= 0)
            {
                continue;
            }
            if ((_isSkipStrong) && ("strong" == pair.Key))
            {
                continue;
            }
            result++;
        }
        return -1;
    }

    public ParticleSystem m_effect { get; set; }

    public float GetDirMag()
    {
        return this.m_getDir;
    }

    public TYPE_ITEM GetItemType()
    {
        return this.m_itemType;
    }
    
    //potential

    public float pote_power
    {
        get
        {
            return this.CalcPoteValue("power");
        }
    }

    public float pote_attackSpeed
    {
        get
        {
            // Speed and range are scaled to a fifth of the adjusted value. Example: 4 with the
            // holy bonus gives 4 × 1.5 × 0.2 = 1.2.
            return this.CalcPoteValue("attackSpeed") * 0.2f;
        }
    }

    public float pote_attackRange
    {
        get
        {
            return this.CalcPoteValue("attackRange") * 0.2f;
        }
    }

    public float pote_strong
    {
        get
        {
            return this.CalcPoteValue("strong");
        }
    }

    public float pote_nockBack
    {
        get
        {
            return this.CalcPoteValue("nockBack");
        }
    }

    /// <summary>
    /// A nonzero dummy score overrides the real sum. Otherwise it adds every potential except
    /// durability; for example, power 3, attackSpeed 1, strong 7 and the rest 0 gives 4.
    /// </summary>
    public int GetTotalScore()
    {
        if (this.m_dummyTotalScore != 0)
        {
            return this.m_dummyTotalScore;
        }

        int result = 0;
        foreach (var item in this.m_potential)
        {
            if ("strong" == item.Key)
            {
                continue;
            }
            result += item.Value;
        }
        return result;
    }

    public void SetPotential(string _key, int _val)
    {
        this.m_potential[_key] = _val;
    }

    public void RaiseAllPotentials(float _rate)
    {
        // The keys are snapshotted so the loop does not enumerate the same dictionary it writes
        // to.
        List<string> keyList = new List<string>(m_potential.Keys);
        foreach (var key in keyList)
        {
            // The cast truncates toward zero, so 3 × 1.5 = 4.5 becomes 4. Durability is scaled as
            // well.
            this.m_potential[key] = (int)(this.m_potential[key] * _rate);
        }
    }

    public void RaiseAllPotentialsVal(Dictionary<string, int> _plusValDic)
    {
        List<string> keyList = new List<string>(m_potential.Keys);
        foreach (var key in keyList)
        {
            // Only keys the item already has are raised. Extra keys in the argument are ignored,
            // and missing ones add 0.
            this.m_potential[key] = this.m_potential[key] + (_plusValDic.ContainsKey(key) ? _plusValDic[key] : 0);
        }
    }

    /// <summary>
    /// Counts the positive entries, including "strong".
    /// </summary>
    public int CountNoneZeroPotential()
    {
        int result = 0;
        foreach (var pair in m_potential)
        {
            if (pair.Value <= 0)
            {
                continue;
            }
            result++;
        }
        return result;
    }

    /// <summary>
    /// A broken item (strong ≤ 0) halves the stat even when it is the holy one. Otherwise the stat
    /// at the stored holy index gets 1.5×. Example: power 4 gives 6 with the bonus and 2 when
    /// broken. Durability itself is always returned unadjusted.
    /// </summary>
    private float CalcPoteValue(string _name)
    {
        float adjust = 1.0f;

        if (this.m_potential["strong"] <= 0)
        {
            // 壊れている
            adjust = 0.5f;
        }
        else if (this.m_holySaveIdx == this.SearchPoteIdxByStr(_name))
        {
            // ボーナス
            adjust = 1.5f;
        }

        if ("strong" == _name)   
        {
            return this.m_potential[_name];
        }
        else
        {
            return this.m_potential[_name] * adjust;
        }
    }

    public void Awake()
    {
        this.Init();
    }

    /// <summary>
    /// Also called at the start of Clone, so m_activePotential, which Clone does not copy, always
    /// ends up false on a clone.
    /// </summary>
    public void Init()
    {
        this.m_canGet = true;
        this.m_activePotential = false;
        this.m_holySaveIdx = -1;
        this.m_holyResID = -1;
    }

    /// <summary>
    /// Returns the key's position in enumeration order, the same numbering that CheckHoly stores,
    /// or -1 if the key is absent.
    /// </summary>
    public int SearchPoteIdxByStr(string _poteName)
    {
        int idx = 0;
        foreach (var pair in m_potential)
        {
            if (_poteName == pair.Key)
            {
                return idx;
            }
           ++idx;
        }
        return -1;
    }
    
    public void Clone(Item _item)
    {
        this.Init();

        this.m_itemType = _item.m_itemType;
        this.m_getDir = _item.m_getDir;
        this.m_itemEfficacy = _item.m_itemEfficacy;
        this.m_value = _item.m_value;
        this.m_name = _item.m_name;
        this.m_explainText = _item.m_explainText;
        this.m_baseTexPath = _item.m_baseTexPath;
        // The property setter ignores this value. The texture comes from m_baseTexPath, copied
        // above, together with m_holyResID, copied below.
        this.m_texPath = _item.m_texPath;
        this.m_weaponType = _item.m_weaponType;
        this.m_itemUniqID = _item.m_itemUniqID;
        // The potentials are copied entry by entry, so the two items do not share one dictionary.
        // m_remainTimeGage, by contrast, is shared by reference.
        this.m_potential = new Dictionary<string, int>();
        foreach (var pair in _item.m_potential)
        {
            this.m_potential.Add(pair.Key, pair.Value);
        }
        this.m_level = _item.m_level;
        this.m_canGet = _item.m_canGet;
        this.m_remainTimeGage = _item.m_remainTimeGage;
        this.m_holySaveIdx = _item.m_holySaveIdx;
        this.m_holyResID = _item.m_holyResID;
        this.m_potentialTextBySave = _item.m_potentialTextBySave;
        this.m_swordExplainText = _item.m_swordExplainText;
        this.m_dummyTotalScore = _item.m_dummyTotalScore;
        this.m_islandID = _item.m_islandID;
        // A missing color set becomes NONE with count 1 on the copy. A present one is copied, not
        // shared.
        if (_item.m_itemSpecialInfoOne == null)
        {
            this.m_itemSpecialInfoOne = new ColorSet(Weapon.COLOR.NONE, 1); 
        }
        else
        {
            this.m_itemSpecialInfoOne = new ColorSet(_item.m_itemSpecialInfoOne);
        }
        this.m_rareItemIdx = _item.m_rareItemIdx;
    }

    /// <summary>
    /// A random color is picked first from 0 to Weapon.COLOR.NUM - 1, since the integer upper bound
    /// is exclusive. Ore cases below then replace it with their fixed color and a count of 2.
    /// </summary>
    private void Setup()
    {
        this.m_itemSpecialInfoOne = new ColorSet((Weapon.COLOR)UnityEngine.Random.Range(0, (int)Weapon.COLOR.NUM), 1);
        // 0なら色変更するために色を入手することはできないので0に指定(苦肉の策)
        if (this.m_itemSpecialInfoOne.color == Weapon.COLOR.NONE)
        {
            this.m_itemSpecialInfoOne.num = 0;
        }

        // Cases not listed here, such as MUSHROOM, MAGNET or a composite value, keep their
        // existing name, text and texture.
        switch (this.m_itemType)
        {
            case Item.TYPE_ITEM.FRUIT:
                this.m_name = "苹果";
                this.m_explainText = "甜味水果。新鲜的果汁可以治疗疲惫。";
                this.m_baseTexPath = "Texture/apple001";
                break;
            case Item.TYPE_ITEM.MEAT:
                this.m_name = "生肉";
                this.m_explainText = "刚猎到的新鲜的肉。吃肉才能增强体力！";
                this.m_baseTexPath = "Texture/meat001";
                break;
            case Item.TYPE_ITEM.STONE:
                this.m_name = "石子";
                this.m_explainText = "只是普通的石头，加工后可能会有用";
                this.m_baseTexPath = "Texture/stone";
                break;
            case Item.TYPE_ITEM.BLANCH:
                this.m_name = "树枝";
                this.m_explainText = "用途繁多的小树枝";
                this.m_baseTexPath = "Texture/branch";
                break;
            case Item.TYPE_ITEM.WOOD:
                this.m_name = "木板";
                this.m_explainText = "普通的木板";
                this.m_baseTexPath = "Texture/wood";
                break;
            case Item.TYPE_ITEM.STONE_BLOCK:
                this.m_name = "石块";
                this.m_explainText = "将石头拼装并削尖做成。坚硬而锐利";
                this.m_baseTexPath = "Texture/stone_block";
                break;
            case Item.TYPE_ITEM.WARA:
                this.m_name = "稻草";
                this.m_explainText = "可以用作材料，盖在肉上可以做熏肉";
                this.m_baseTexPath = "Texture/wara";
                break;
            case Item.TYPE_ITEM.FIRE_PLACE:
                this.m_name = "篝火";
                this.m_explainText = "温暖身体，解除疲惫，并且可以使野兽远离";
                this.m_baseTexPath = "Texture/fire_place";
                break;
            case Item.TYPE_ITEM.PITFALLS:
                this.m_name = "陷阱";
                this.m_explainText = "强力的陷阱，一瞬间可制服凶暴野兽";
                this.m_baseTexPath = "Texture/Pitfalls";
                break;
            case Item.TYPE_ITEM.MUSHROOM_COMEON:
                this.m_name = "呼唤菇";
                this.m_explainText = "喷出好闻香味的蘑菇，能吸引野兽";
                this.m_baseTexPath = "Texture/mushroom_comeon";
                break;
            case Item.TYPE_ITEM.MUSHROOM_RED:
                this.m_name = "炎菇";
                this.m_explainText = "火焰颜色的蘑菇。加入武器可使武器拥有火属性。不小心碰到会烧伤";
                this.m_baseTexPath = "Texture/mushroom_red";
                break;
            case Item.TYPE_ITEM.MUSHROOM_YELLOW:
                this.m_name = "雷菇";
                this.m_explainText = "雷电颜色的蘑菇。加入武器可使武器拥有雷属性。吃了会电麻舌头";
                this.m_baseTexPath = "Texture/mushroom_yellow";
                break;
            case Item.TYPE_ITEM.RAINBOW_ORE:
                this.m_name = "变化矿石";
                this.m_explainText = "颜色神秘的矿石。加入剑中可改变其形状";
                this.m_baseTexPath = "Texture/Jewel001";
                break;
            case Item.TYPE_ITEM.ORE_YELLOW:
                this.m_name = "黄色矿石";
                this.m_explainText = "闪着神秘颜色的矿石。加入形状未定的剑中，可使剑的颜色接近矿石颜色";
                this.m_baseTexPath = "Texture/ore/ore_yellow01";
                this.m_itemSpecialInfoOne = new Item.ColorSet(Weapon.COLOR.YELLOW, 2);
                break;
            case Item.TYPE_ITEM.ORE_LIGHTBLUE:
                this.m_name = "青色矿石";
                this.m_explainText = "闪着神秘颜色的矿石。加入形状未定的剑中，可使剑的颜色接近矿石颜色";
                this.m_baseTexPath = "Texture/ore/ore_lightblue01";
                this.m_itemSpecialInfoOne = new Item.ColorSet(Weapon.COLOR.LIGHTBLUE, 2);
                break;
            case Item.TYPE_ITEM.ORE_PURPLE:
                this.m_name = "紫色矿石";
                this.m_explainText = "闪着神秘颜色的矿石。加入形状未定的剑中，可使剑的颜色接近矿石颜色";
                this.m_baseTexPath = "Texture/ore/ore_purple01";
                this.m_itemSpecialInfoOne = new Item.ColorSet(Weapon.COLOR.PURPLE, 2);
                break;
            case Item.TYPE_ITEM.ORE_RED:
                this.m_name = "红色矿石";
                this.m_explainText = "闪着神秘颜色的矿石。加入形状未定的剑中，可使剑的颜色接近矿石颜色";
                this.m_baseTexPath = "Texture/ore/ore_red01";
                this.m_itemSpecialInfoOne = new Item.ColorSet(Weapon.COLOR.RED, 2);
                break;
            case Item.TYPE_ITEM.ORE_BLACK:
                this.m_name = "黑色矿石";
                this.m_explainText = "闪着神秘颜色的矿石。加入形状未定的剑中，可使剑的颜色接近矿石颜色";
                this.m_baseTexPath = "Texture/ore/ore_black01";
                this.m_itemSpecialInfoOne = new Item.ColorSet(Weapon.COLOR.BLACK, 2);
                break;
            case Item.TYPE_ITEM.ORE_BLUE:
                this.m_name = "蓝色矿石";
                this.m_explainText = "闪着神秘颜色的矿石。加入形状未定的剑中，可使剑的颜色接近矿石颜色";
                this.m_baseTexPath = "Texture/ore/ore_blue01";
                this.m_itemSpecialInfoOne = new Item.ColorSet(Weapon.COLOR.BLUE, 2);
                break;
            case Item.TYPE_ITEM.ORE_GREEN:
                this.m_name = "绿色矿石";
                this.m_explainText = "闪着神秘颜色的矿石。加入形状未定的剑中，可使剑的颜色接近矿石颜色";
                this.m_baseTexPath = "Texture/ore/ore_green01";
                this.m_itemSpecialInfoOne = new Item.ColorSet(Weapon.COLOR.GREEN, 2);
                break;
            case Item.TYPE_ITEM.HOME_MEATS:
                this.m_name = "储备肉";
                this.m_explainText = "经过加工，可长期保存的肉。只有在家里可以吃。";
                this.m_baseTexPath = "Texture/kunseiniku";
                break;
            case Item.TYPE_ITEM.WEAPON:
                this.SetupWeapon();
                break;
            default:
                break;
        }
    }

    private void SetupWeapon()
    {
        switch (this.m_weaponType)
        {
            case Item.TYPE_WEAPON.SPEAR_001:
                this.m_name = "石枪";
                this.m_explainText = "在树枝上绑了石头做成的简单的枪。聊胜于无。";
                this.m_baseTexPath = "Texture/buki_yari";
                break;
            case Item.TYPE_WEAPON.SWORD_001:
                this.m_name = "石剑";
                this.m_explainText = "装上锐利尖石块的剑。一点也不锋利。";
                this.m_baseTexPath = "Texture/sword_001";
                break;
            // This path is the base that m_texPath extends with the holy resource number.
            case Item.TYPE_WEAPON.SWORD_HOLY_001:
                this.m_name = "无名剑";
                this.m_explainText = "这是神的作品，还是人工之物？";
                this.m_baseTexPath = "Texture/sword/Series000/Sword_016 ";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Public entry point: it sets both types and then fills in the presentation fields, so it must
    /// run before the name, text or texture are read.
    /// </summary>
    public void Setup(TYPE_ITEM _itemType, TYPE_WEAPON _weaponType = TYPE_WEAPON.NONE)
    {
        this.m_itemType = _itemType;
        this.m_weaponType = _weaponType;

        this.Setup();
    }
    
	void Start () {
	}

	void Update () {
	}

    /// <summary>
    /// The move and the shrink run together over 0.2 s because of Join, and the object is destroyed
    /// only when the sequence finishes. The item card is placed at the player's position right
    /// away, without waiting for the tween.
    /// </summary>
    public void GetItem(GameObject _fromObj)
    {
        var seq = DOTween.Sequence();
        seq.Append(this.transform.DOMove(_fromObj.transform.position, 0.2f));
        seq.Join(this.transform.DOScale(Vector3.zero, 0.2f));
        seq.AppendCallback(() => { Destroy(this.transform.gameObject);});
        GameUtility.SetItemCardInWorld(this, GameCommonManager.GetInstance().GetPlayer().transform.position);
    }

    /// <summary>
    /// Consumes the item's effect. Only STA_HEAL does anything, adding m_value to stamina through
    /// the gage manager.
    /// </summary>
    public void Done()
    {
        switch (this.m_itemEfficacy)
        {
            case TYPE_EFFICACY.STA_HEAL:
                {
                    float healValue = this.m_value;
                    // Meat in the days-limit mode gets an extra 1.5× plus that mode's master rate.
                    // Example: value 10 and rate 1.2 heal 18. Meat in the other mode uses only the
                    // endless rate, and other items heal m_value unchanged.
                    if (this.GetItemType() == TYPE_ITEM.MEAT || this.GetItemType() == TYPE_ITEM.HOME_MEATS)
                    {
                        //探索モード・肉食べた時
                        if (GameCommonManager.s_gameMode == GameCommonManager.GAME_MODE.DAYS_LIMIT)
                        {
                            healValue = healValue * 1.5f * Network.s_masterData.addSTARate_scoreAttack;
                        }
                        else//事後モード肉たべた時
                        {
                            healValue *= Network.s_masterData.addSTARate_endless;
                        }
                    }
                    GameCommonManager.GetInstance().m_gageManager.STAHeal(healValue, true);
                }
                break;

            case TYPE_EFFICACY.HP_HEAL:
                break;

            case TYPE_EFFICACY.NONE:
                break;
        }
    }

    public void AttachPotentialRandom()
    {
        int passDay = GameCommonManager.GetInstance().m_passDay;

        // The integer upper bound is exclusive, so the level ranges from 0 to passDay/4 + 1.
        // Example: day 9 gives Range(0, 4), that is 0 to 3.
        m_level = UnityEngine.Random.Range(0, (passDay / 4) + 2);
        int maxVal = 5;

        // Each of the four stats is rolled independently to a value from 0 to 4. A stat whose roll
        // fails keeps its current value.
        if (GameUtility.RandZeroOne() == 0)
        {
            this.m_potential["attackSpeed"] = UnityEngine.Random.Range(0, maxVal);
        }
        if (GameUtility.RandZeroOne() == 0)
        {
            this.m_potential["power"] = UnityEngine.Random.Range(0, maxVal);
        }
        if (GameUtility.RandZeroOne() == 0)
        {
            this.m_potential["attackRange"] = UnityEngine.Random.Range(0, maxVal);
        }
        if (GameUtility.RandZeroOne() == 0)
        {
            this.m_potential["nockBack"] = UnityEngine.Random.Range(0, maxVal);
        }

        // Durability always ends between 5 and 9 before the rare roll.
        this.m_potential["strong"] = 5 + UnityEngine.Random.Range(0, maxVal);

        // レア
        if (UnityEngine.Random.Range(0, 100) < 3 
            && !this.IsFood() && this.m_itemType != Item.TYPE_ITEM.HOME_MEATS)
        {
            // Picks an enumeration position among all entries, "strong" included, then walks the
            // dictionary to find its key and sets it to between 10 and 19.
            this.m_rareItemIdx = UnityEngine.Random.Range(0, this.m_potential.Values.Count);
            int idx = 0;
            string rareKey = string.Empty;
            foreach (var pair in m_potential)
            {
                if (idx++ == this.m_rareItemIdx)
                {
                    rareKey = pair.Key;
                    break;
                }
            }
            this.m_potential[rareKey] = UnityEngine.Random.Range(10, 20);
        }
    }

    /// <summary>
    /// Overwrites or adds each given key. Adding a new key shifts the enumeration positions that
    /// the holy index relies on.
    /// </summary>
    public void AttachPotential(Dictionary<string, int> _poteDic, int _level)
    {
        foreach (var pair in _poteDic)
        {
            this.m_potential[pair.Key] = pair.Value;
        }
        this.m_level = _level;
    }

    /// <summary>
    /// Builds one "label value suffix" line per stat and then the durability line last. Example:
    /// "&lt;label&gt; 3 ×1.5". The values shown are the raw stored numbers, not the adjusted ones.
    /// </summary>
    public string GetPotentialText(bool _isZeroNone = false, bool _isHolyValue = false, bool _forSave = false)
    {
        Dictionary<string, string> potentialTexts = null;
        if (_forSave)
        {
            potentialTexts = m_potentioalJapanese;
        }
        else
        {
            potentialTexts = m_potentioalTexts;
        }

        if (_isHolyValue)
        {
            // The holy index is recomputed first, so the ×1.5 marker reflects the current values.
            this.CheckHoly();
        }

        string result = string.Empty;
        int idx = 0;
        string useHolyText = string.Empty;
        foreach (KeyValuePair<string, int> pair in this.m_potential)
        {
            // The counter is incremented before any skip, so idx - 1 is the entry's enumeration
            // position and matches m_holySaveIdx.
            idx++;
            if (_isZeroNone && pair.Value <= 0)
            {
                continue;
            }

            if (_isHolyValue)
            {
                // When the item is broken, every row shows ×0.5 instead of the holy marker,
                // matching CalcPoteValue.
                if (this.pote_strong <= 0.0f)
                {
                    useHolyText = "×0.5";
                }
                else if ((idx - 1) == this.m_holySaveIdx)
                {
                    useHolyText = "×1.5";
                }
                else
                {
                    useHolyText = string.Empty;
                }
            }

            // Durability is skipped here so that it can be appended once at the end, even when
            // _isZeroNone would otherwise drop it.
            if ("strong" == pair.Key)
            {
                continue;
            }
            result += potentialTexts[pair.Key] + " " + pair.Value.ToString() + " " + useHolyText + "\n";
        }
        result += potentialTexts["strong"] + " " + this.m_potential["strong"].ToString() + "\n";

        return result;
    }

    /// <summary>
    /// Writes labels only, one per line in enumeration order with "strong" in its place. It skips
    /// only exact zeros, so its rows line up with GetPotentialTextOnlyValue when both get the same
    /// flag.
    /// </summary>
    public string GetPotentialTextOnlyStr(bool _isZeroNone = false)
    {
        StringBuilder builder = new StringBuilder();
        foreach (KeyValuePair<string, int> pair in this.m_potential)
        {
            if (_isZeroNone && pair.Value == 0)
            {
                continue;
            }
            builder.Append(m_potentioalTexts[pair.Key]);
            builder.Append("\n");
        }
        return builder.ToString();
    }

    /// <summary>
    /// Writes the value column matching GetPotentialTextOnlyStr. A holy row gets ×1.5, but there is
    /// no broken ×0.5 here. Keys present in _addPoteDic get an "(↑n)" suffix.
    /// </summary>
    public string GetPotentialTextOnlyValue(bool _isZeroNone = false, bool _isHolyValue = false, Dictionary<string, int> _addPoteDic = null)
    {
        if (_isHolyValue)
        {
            this.CheckHoly();
        }

        StringBuilder builder = new StringBuilder();
        int idx = 0;
        string useHolyText = string.Empty;
        foreach (KeyValuePair<string, int> pair in this.m_potential)
        {
            idx++;
            if (_isZeroNone && pair.Value == 0)
            {
                continue;
            }

            if (_isHolyValue)
            {
                if ((idx - 1) == this.m_holySaveIdx)
                {
                    useHolyText = "×1.5";
                }
                else
                {
                    useHolyText = string.Empty;
                }
            }

            string displayAddValue = string.Empty;
            if ((null != _addPoteDic) && _addPoteDic.ContainsKey(pair.Key))
            {
                displayAddValue = "(↑" + _addPoteDic[pair.Key].ToString() + ")";
            }

            builder.Append(pair.Value.ToString() + " ");
            builder.Append(useHolyText);
            builder.Append(displayAddValue);
            builder.Append("\n");
        }

        return builder.ToString();
    }

    /// <summary>
    /// Returns false and leaves the index at -1 for anything other than the two sword kinds.
    /// Otherwise it stores the position of the largest positive non-durability stat; ties keep the
    /// earliest, and all zeros leave -1 while still returning true.
    /// </summary>
    public bool CheckHoly()
    {
        this.m_holySaveIdx = -1;

        if (this.m_weaponType != Item.TYPE_WEAPON.SWORD_001 && this.m_weaponType != Item.TYPE_WEAPON.SWORD_HOLY_001)
        {
            return false;
        }

        float maxVal = 0.0f;
        int retKeyIdx = -1;

        int keyIdx = 0;
        foreach (KeyValuePair<string, int> pair in this.m_potential)
        {
            if ("strong" == pair.Key)
            {
                keyIdx++;
                continue;
            }

            // The comparison is strict, so power 3, attackRange 3 and nockBack 2 choose power's
            // position.
            if (maxVal < pair.Value)
            {
                maxVal = pair.Value;
                retKeyIdx = keyIdx;
            }

            keyIdx++;
        }
        this.m_holySaveIdx = retKeyIdx;

        return true;
    }

    ///////////////////////////////////////////////////

    public void SubWeaponDurability(int _subValue)
    {
        // 壊れている
        if (this.m_potential["strong"] <= 0)
        {
            return;
        }

        // Once durability reaches zero the item counts as broken, and further calls return early
        // without effect.
        this.m_potential["strong"] -= _subValue;
        if (this.m_potential["strong"] <= 0)
        {
            // Clamped to 0 so the broken check and the display never show a negative durability.
            this.m_potential["strong"] = 0;

            Debug.Log("武器が壊れた");

            //以下演出用
            GameUtility.ShowFlavorText(GameUtility.SearchNormalText(121), 2.0f);
            GameUtility.ShowPopupNoneBtnAtConstPos(1, GameUtility.SearchNormalText(76), 3.0f, 0.0f);

            // The equipped item is read before RemoveWeapon runs, then passed to EquipWeapon,
            // which is started as a coroutine on the manager.
            Item lastEquip = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
            GameCommonManager.GetInstance().GetPlayer().RemoveWeapon();
            GameCommonManager.GetInstance().StartCoroutine(GameCommonManager.GetInstance().m_itemManager.EquipWeapon(lastEquip));

            // 効果音
            GameCommonManager.GetInstance().m_audioManager.PlaySE(
                GameCommonManager.GetInstance().GetMainCamera().transform.position,
                AudioManager.ID_SE.BROKEN, 1.0f, 0.5f);
        }
    }

    ///////////////////////////////////////////////////
    static public int CountShowWeapon()
    {
        int retCount = 0;
        foreach (KeyValuePair<int, string> pair in SaveLoad.m_saveInfo_weaponList)
        {
            bool isShowList = (SaveLoad.SHOW_LIST_ON == SaveLoad.GetWeaponInfo(pair.Key, SaveLoad.WEAPON_STR_KEY.IS_SHOW_LIST));
            if (false == isShowList)
            {
                continue;
            }
            retCount++;
        }
        return retCount;
    }
}
