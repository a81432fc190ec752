using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// セーブ・ロード（PlayerPrefs）
/// Each key is stored under its SAVE_KEY name. bool and uint are kept as ints; lists and
/// dictionaries as JSON strings.
/// </summary>
public static class SaveLoad
{
	public enum SAVE_KEY
	{
		// Settings
		USER_NAME,
		SETTED_LANG,
		SETTED_LANG_RANKING,
		IS_NETWORK_AGREE,
		IS_FIRST_BOOT_ONECE,
		VOLUME_BGM,
		VOLUME_SE,
		KNOCK_BACK,
		ALL_MERGE_SETTING,
		SETTING_BUTTON_IS_LEFT,
		REQUEST_REVIEW,

		// Records
		DAYS,
		HIGH_SCORE,
		MY_BEST_WEAPON_ID,
		MY_BEST_WEAPON_ID_SCORE_ATTACK,

		// Bestiary and the holy-sword list
		WEAPON_LIST,
		ENEMY_FIND_LIST,
		KILL_ENEMY_LIST,

		// Network
		OBJ_ID_USER_DATA,
		OBJ_ID_WEAPON_DATA,
		OBJ_ID_WEAPON_DATA_SCORE_ATTACK,
		PURCHASE_ALL_INFO,
		RATE_SUB_STA_SCORE_ATTACK,
		RATE_ADD_STA_SCORE_ATTACK,
		RATE_ADD_STA_ENDLESS,

		// Halfway (resumable run) data; DeleteAllHalfwaySaveData finds these by the HALFWAY_ prefix
		IS_HALFWAY_DATA,
		HALFWAY_ITEMLIST,
		HALFWAY_UNIQ_ID_BASE,
		HALFWAY_PASS_DAY,
		HALFWAY_STA,
		HALFWAY_STA_STOCK,
		HALFWAY_TRD,
		HALFWAY_OLD_USE_SWORD_LIST,
		HALFWAY_THIS_GAME_WEAPON_LIST_KEY,
		HALFWAY_THIS_GAME_WEAPON_LIST_VALUE,
		HALFWAY_EQUIP_ID,
		HALFWAY_IS_SHOW_ENDING,
		HALFWAY_DONE_TRUE,
	}

	/// <summary>
	/// The fields of a weapon record, in the order they are written. A record is these fields
	/// joined with tabs; a field missing from a shorter record reads as empty.
	/// </summary>
	public enum WEAPON_STR_KEY
	{
		NAME,
		RESOURCE_ID,
		LEVEL,
		ITEM_TYPE,
		WEAPON_TYPE,
		POTENTIAL,				//"power=3,attackSpeed=0,..." in the item's key order
		HOLY_SAVE_IDX,
		DUMMY_TOTAL_SCORE,
		COLOR,
		COLOR_NUM,
		ISLAND_ID,
		EXPLAIN,				//m_swordExplainText
		POTENTIAL_TEXT,			//m_potentialTextBySave, holy swords only
		IS_SHOW_LIST,			//"1" while the sword is in the player's list
		NETWORK_SWORD_UNIQ_ID,
		NUM,
	}

	//SaveWeaponInfo's modes
	public const int SAVE_MODE_DELETE = 0;		//take the sword with the given network id out of the list
	public const int SAVE_MODE_LIST = 1;		//save the sword into the list
	public const int SAVE_MODE_RECORD = 2;		//keep a record only, outside the list

	private const char WEAPON_STR_SEPARATOR = '\t';
	public const string SHOW_LIST_ON = "1";
	private const string SHOW_LIST_OFF = "0";

	//保存している聖剣。キーは武器ID（1から）
	public static Dictionary<int, string> m_saveInfo_weaponList = new Dictionary<int, string>();
	//遭遇した敵の種類
	public static List<int> m_saveInfo_enemyFind = new List<int>();
	//聖剣で倒した敵の種類と、倒した武器ID
	public static Dictionary<int, int> m_saveInfo_killEnemyList = new Dictionary<int, int>();

	//このゲーム中のアイテムユニークIDと武器ID
	public static Dictionary<uint, int> m_uniqIDDic = new Dictionary<uint, int>();
	//このゲーム中に島へ置いた武器ID
	public static HashSet<int> m_usedWeaponIdxList = new HashSet<int>();

	//===========================================
	// 値
	//===========================================

	public static T Load<T>(SAVE_KEY _key)
	{
		string key = _key.ToString();
		object value;
		if (typeof(T) == typeof(bool))
		{
			value = (0 != PlayerPrefs.GetInt(key, 0));
		}
		else if (typeof(T) == typeof(int))
		{
			value = PlayerPrefs.GetInt(key, 0);
		}
		else if (typeof(T) == typeof(uint))
		{
			value = unchecked((uint)PlayerPrefs.GetInt(key, 0));
		}
		else if (typeof(T) == typeof(float))
		{
			value = PlayerPrefs.GetFloat(key, 0f);
		}
		else
		{
			value = PlayerPrefs.GetString(key, string.Empty);
		}
		return (T)value;
	}

	public static void Save<T>(SAVE_KEY _key, T _value)
	{
		string key = _key.ToString();
		object value = _value;
		if (value is bool)
		{
			PlayerPrefs.SetInt(key, (bool)value ? 1 : 0);
		}
		else if (value is int)
		{
			PlayerPrefs.SetInt(key, (int)value);
		}
		else if (value is uint)
		{
			PlayerPrefs.SetInt(key, unchecked((int)(uint)value));
		}
		else if (value is float)
		{
			PlayerPrefs.SetFloat(key, (float)value);
		}
		else
		{
			PlayerPrefs.SetString(key, (string)value ?? string.Empty);
		}
		PlayerPrefs.Save();
	}

	public static bool IsExistKey(SAVE_KEY _key)
	{
		return PlayerPrefs.HasKey(_key.ToString());
	}

	/// <summary>
	/// A missing or unreadable list loads empty.
	/// </summary>
	public static List<T> LoadList<T>(SAVE_KEY _key)
	{
		return LoadJson<List<T>>(_key);
	}

	public static void SaveList<T>(SAVE_KEY _key, List<T> _list)
	{
		SaveJson(_key, _list);
	}

	private static T LoadJson<T>(SAVE_KEY _key) where T : new()
	{
		string json = PlayerPrefs.GetString(_key.ToString(), string.Empty);
		if (string.IsNullOrEmpty(json))
		{
			return new T();
		}

		try
		{
			T result = JsonConvert.DeserializeObject<T>(json);
			return (null == result) ? new T() : result;
		}
		catch (JsonException e)
		{
			Debug.LogWarning("SaveLoad: " + _key + " could not be read " + e.Message);
			return new T();
		}
	}

	private static void SaveJson(SAVE_KEY _key, object _value)
	{
		PlayerPrefs.SetString(_key.ToString(), JsonConvert.SerializeObject(_value));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Deletes IS_HALFWAY_DATA and every HALFWAY_ key.
	/// </summary>
	public static void DeleteAllHalfwaySaveData()
	{
		foreach (SAVE_KEY key in System.Enum.GetValues(typeof(SAVE_KEY)))
		{
			string keyStr = key.ToString();
			if (SAVE_KEY.IS_HALFWAY_DATA == key || keyStr.StartsWith("HALFWAY_"))
			{
				PlayerPrefs.DeleteKey(keyStr);
			}
		}
		PlayerPrefs.Save();
	}

	//===========================================
	// 記録
	//===========================================

	/// <summary>
	/// Keeps _weaponID as the best weapon of the mode when its total beats the saved best's.
	/// </summary>
	public static bool SaveWeaponRankInfoIf(int _weaponID, GameCommonManager.GAME_MODE _mode)
	{
		if (_weaponID <= 0)
		{
			return false;
		}

		SAVE_KEY key = (GameCommonManager.GAME_MODE.DAYS_LIMIT == _mode)
			? SAVE_KEY.MY_BEST_WEAPON_ID_SCORE_ATTACK
			: SAVE_KEY.MY_BEST_WEAPON_ID;
		int bestID = Load<int>(key);
		int bestPoint = (0 < bestID) ? GetTotalPoint(bestID) : 0;
		if (GetTotalPoint(_weaponID) <= bestPoint)
		{
			return false;
		}

		Save<int>(key, _weaponID);
		return true;
	}

	/// <summary>
	/// The survived days (fractional, m_passDayF) are a free-run record; the days-limit mode
	/// never sets it.
	/// </summary>
	public static bool SaveDaysScoreIf()
	{
		if (GameCommonManager.GAME_MODE.FREE_RUN != GameCommonManager.s_gameMode)
		{
			return false;
		}

		float days = GameCommonManager.GetInstance().m_passDayF;
		if (days <= Load<float>(SAVE_KEY.DAYS))
		{
			return false;
		}

		Save<float>(SAVE_KEY.DAYS, days);
		return true;
	}

	/// <summary>
	/// The weapon is not part of this record; SaveWeaponRankInfoIf keeps the best weapon.
	/// </summary>
	public static bool SaveHighScoreIf(int _score, int _weaponID)
	{
		if (_score <= Load<int>(SAVE_KEY.HIGH_SCORE))
		{
			return false;
		}

		Save<int>(SAVE_KEY.HIGH_SCORE, _score);
		return true;
	}

	//===========================================
	// 図鑑
	//===========================================

	public static void SaveDictionaryData()
	{
		SaveList<int>(SAVE_KEY.ENEMY_FIND_LIST, m_saveInfo_enemyFind);
		SaveJson(SAVE_KEY.KILL_ENEMY_LIST, m_saveInfo_killEnemyList);
		SaveWeaponList();
	}

	/// <summary>
	/// Reloads the bestiary and the sword list, and forgets which swords were placed on islands,
	/// as a new run starts from here.
	/// </summary>
	public static void LoadDictionaryData()
	{
		m_saveInfo_enemyFind.Clear();
		m_saveInfo_enemyFind.AddRange(LoadList<int>(SAVE_KEY.ENEMY_FIND_LIST));

		m_saveInfo_killEnemyList.Clear();
		foreach (KeyValuePair<int, int> pair in LoadJson<Dictionary<int, int>>(SAVE_KEY.KILL_ENEMY_LIST))
		{
			m_saveInfo_killEnemyList.Add(pair.Key, pair.Value);
		}

		m_saveInfo_weaponList.Clear();
		foreach (KeyValuePair<int, string> pair in LoadJson<Dictionary<int, string>>(SAVE_KEY.WEAPON_LIST))
		{
			m_saveInfo_weaponList.Add(pair.Key, pair.Value);
		}
		SortWeaponList();

		m_usedWeaponIdxList.Clear();
	}

	private static void SaveWeaponList()
	{
		SortWeaponList();
		SaveJson(SAVE_KEY.WEAPON_LIST, m_saveInfo_weaponList);
	}

	/// <summary>
	/// Puts the listed swords first, each group by weapon id, because WeaponListLayer takes the
	/// first entry for its first node.
	/// </summary>
	private static void SortWeaponList()
	{
		List<KeyValuePair<int, string>> pairs = new List<KeyValuePair<int, string>>(m_saveInfo_weaponList);
		pairs.Sort((a, b) =>
		{
			bool isShowA = (SHOW_LIST_ON == GetWeaponInfo(a.Value, WEAPON_STR_KEY.IS_SHOW_LIST));
			bool isShowB = (SHOW_LIST_ON == GetWeaponInfo(b.Value, WEAPON_STR_KEY.IS_SHOW_LIST));
			if (isShowA != isShowB)
			{
				return isShowA ? -1 : 1;
			}
			return a.Key.CompareTo(b.Key);
		});

		// Refilled in place, so a caller holding the dictionary sees the new order.
		m_saveInfo_weaponList.Clear();
		foreach (KeyValuePair<int, string> pair in pairs)
		{
			m_saveInfo_weaponList.Add(pair.Key, pair.Value);
		}
	}

	//===========================================
	// 聖剣の記録
	//===========================================

	/// <summary>
	/// Writes an item as a record string, the one format of the sword list, the halfway save and
	/// the network. Holy swords also get their potential text, with the ×1.5 marks when
	/// _isHolyValue (this recomputes the item's bonus stat).
	/// </summary>
	public static string CreateWeaponInfoStr(Item _item, bool _isShowList = true, bool _isHolyValue = true, string _netUniqID = null)
	{
		string[] fields = new string[(int)WEAPON_STR_KEY.NUM];

		fields[(int)WEAPON_STR_KEY.POTENTIAL_TEXT] = string.Empty;
		if (Item.TYPE_WEAPON.SWORD_HOLY_001 == _item.m_weaponType && null != Item.m_potentioalJapanese)
		{
			fields[(int)WEAPON_STR_KEY.POTENTIAL_TEXT] = _item.GetPotentialText(true, _isHolyValue, true);
		}

		StringBuilder potential = new StringBuilder();
		foreach (KeyValuePair<string, int> pair in _item.GetPotentialDic())
		{
			if (0 < potential.Length)
			{
				potential.Append(',');
			}
			potential.Append(pair.Key);
			potential.Append('=');
			potential.Append(IntToStr(pair.Value));
		}

		Item.ColorSet color = _item.m_itemSpecialInfoOne;

		fields[(int)WEAPON_STR_KEY.NAME] = _item.m_name;
		fields[(int)WEAPON_STR_KEY.RESOURCE_ID] = IntToStr(_item.m_holyResID);
		fields[(int)WEAPON_STR_KEY.LEVEL] = IntToStr(_item.m_level);
		fields[(int)WEAPON_STR_KEY.ITEM_TYPE] = IntToStr((int)_item.m_itemType);
		fields[(int)WEAPON_STR_KEY.WEAPON_TYPE] = IntToStr((int)_item.m_weaponType);
		fields[(int)WEAPON_STR_KEY.POTENTIAL] = potential.ToString();
		fields[(int)WEAPON_STR_KEY.HOLY_SAVE_IDX] = IntToStr(_item.m_holySaveIdx);
		fields[(int)WEAPON_STR_KEY.DUMMY_TOTAL_SCORE] = IntToStr(_item.m_dummyTotalScore);
		fields[(int)WEAPON_STR_KEY.COLOR] = IntToStr((int)((null == color) ? Weapon.COLOR.NONE : color.color));
		fields[(int)WEAPON_STR_KEY.COLOR_NUM] = IntToStr((null == color) ? 0 : color.num);
		fields[(int)WEAPON_STR_KEY.ISLAND_ID] = IntToStr(_item.m_islandID);
		fields[(int)WEAPON_STR_KEY.EXPLAIN] = _item.m_swordExplainText;
		fields[(int)WEAPON_STR_KEY.IS_SHOW_LIST] = _isShowList ? SHOW_LIST_ON : SHOW_LIST_OFF;
		fields[(int)WEAPON_STR_KEY.NETWORK_SWORD_UNIQ_ID] = _netUniqID;

		for (int i = 0; i < fields.Length; i++)
		{
			fields[i] = (fields[i] ?? string.Empty).Replace(WEAPON_STR_SEPARATOR, ' ');
		}
		return string.Join(WEAPON_STR_SEPARATOR.ToString(), fields);
	}

	/// <summary>
	/// Builds an item from a record string. An empty string gives an item of no weapon type.
	/// </summary>
	public static Item CreateItemInfo(string _weaponStr)
	{
		Item item = new Item();
		item.Init();
		item.m_potentialTextBySave = string.Empty;
		if (string.IsNullOrEmpty(_weaponStr))
		{
			return item;
		}

		string[] fields = SplitWeaponInfoStr(_weaponStr);

		// Setup gives the texture path and the explanation, which only it can set.
		item.Setup((Item.TYPE_ITEM)StrToInt(fields[(int)WEAPON_STR_KEY.ITEM_TYPE], (int)Item.TYPE_ITEM.WEAPON),
			(Item.TYPE_WEAPON)StrToInt(fields[(int)WEAPON_STR_KEY.WEAPON_TYPE], (int)Item.TYPE_WEAPON.NONE));

		item.m_name = fields[(int)WEAPON_STR_KEY.NAME];
		item.m_holyResID = StrToInt(fields[(int)WEAPON_STR_KEY.RESOURCE_ID], -1);
		item.m_level = StrToInt(fields[(int)WEAPON_STR_KEY.LEVEL], 0);
		SetPotentialByStr(item, fields[(int)WEAPON_STR_KEY.POTENTIAL]);
		item.m_holySaveIdx = StrToInt(fields[(int)WEAPON_STR_KEY.HOLY_SAVE_IDX], -1);
		item.m_dummyTotalScore = StrToInt(fields[(int)WEAPON_STR_KEY.DUMMY_TOTAL_SCORE], 0);
		item.m_itemSpecialInfoOne = new Item.ColorSet(
			(Weapon.COLOR)StrToInt(fields[(int)WEAPON_STR_KEY.COLOR], (int)Weapon.COLOR.NONE),
			StrToInt(fields[(int)WEAPON_STR_KEY.COLOR_NUM], 0));
		item.m_islandID = StrToInt(fields[(int)WEAPON_STR_KEY.ISLAND_ID], 0);
		item.m_swordExplainText = fields[(int)WEAPON_STR_KEY.EXPLAIN];
		item.m_potentialTextBySave = fields[(int)WEAPON_STR_KEY.POTENTIAL_TEXT];

		return item;
	}

	/// <summary>
	/// A field of a record string; empty when the string or the field is missing.
	/// </summary>
	public static string GetWeaponInfo(string _weaponStr, WEAPON_STR_KEY _key)
	{
		if (string.IsNullOrEmpty(_weaponStr))
		{
			return string.Empty;
		}
		return SplitWeaponInfoStr(_weaponStr)[(int)_key];
	}

	public static string GetWeaponInfo(int _weaponID, WEAPON_STR_KEY _key)
	{
		return GetWeaponInfo(GetWeaponInfoStr(_weaponID), _key);
	}

	/// <summary>
	/// The saved record of a weapon id, or empty.
	/// </summary>
	public static string GetWeaponInfoStr(int _weaponID)
	{
		string weaponStr;
		if (m_saveInfo_weaponList.TryGetValue(_weaponID, out weaponStr))
		{
			return weaponStr;
		}
		return string.Empty;
	}

	/// <summary>
	/// Splits a saved potential text ("攻击力 5 ×1.5" lines) into the names, in the current
	/// language, and what follows them.
	/// </summary>
	public static void SplitSaveWeaponPotentialStr(string _potentialStr, ref List<string> _nameList, ref List<string> _valueList)
	{
		if (string.IsNullOrEmpty(_potentialStr))
		{
			return;
		}

		foreach (string line in _potentialStr.Split('\n'))
		{
			string trimLine = line.Trim();
			if (string.IsNullOrEmpty(trimLine))
			{
				continue;
			}

			int sep = trimLine.IndexOf(' ');
			string name = (sep < 0) ? trimLine : trimLine.Substring(0, sep);
			string value = (sep < 0) ? string.Empty : trimLine.Substring(sep + 1).Trim();
			if (null != Item.m_potentioalTextsLocalize && Item.m_potentioalTextsLocalize.ContainsKey(name))
			{
				name = Item.m_potentioalTextsLocalize[name];
			}
			_nameList.Add(name);
			_valueList.Add(value);
		}
	}

	/// <summary>
	/// _saveMode 0 takes the sword whose network id is _netUniqID out of the list (its record
	/// stays for the records that name it), 1 saves the item into the list, and 2 only keeps a
	/// record of it outside the list. An item is known by its unique id for the rest of the run.
	/// Returns the weapon id, or -1.
	/// </summary>
	public static int SaveWeaponInfo(Item _item, int _saveMode, string _netUniqID = "")
	{
		int weaponID = -1;
		switch (_saveMode)
		{
			case SAVE_MODE_DELETE:
				{
					weaponID = SearchWeaponIDByNetUniqID(_netUniqID);
					if (weaponID < 0)
					{
						return -1;
					}
					m_saveInfo_weaponList[weaponID] = SetWeaponInfo(m_saveInfo_weaponList[weaponID], WEAPON_STR_KEY.IS_SHOW_LIST, SHOW_LIST_OFF);
					break;
				}
			case SAVE_MODE_LIST:
				{
					if (SearchWeaponID(out weaponID, _item))
					{
						string netUniqID = GetWeaponInfo(weaponID, WEAPON_STR_KEY.NETWORK_SWORD_UNIQ_ID);
						m_saveInfo_weaponList[weaponID] = CreateWeaponInfoStr(_item, true, true, netUniqID);
					}
					else
					{
						weaponID = AddWeaponInfo(_item, true);
					}
					break;
				}
			case SAVE_MODE_RECORD:
				{
					if (!SearchWeaponID(out weaponID, _item))
					{
						weaponID = AddWeaponInfo(_item, false);
					}
					break;
				}
		}

		SaveWeaponList();
		return weaponID;
	}

	/// <summary>
	/// Rewrites the record of the sword with that network id from the item. Returns the weapon
	/// id, or -1.
	/// </summary>
	public static int SaveWeaponInfoByNetUniqID(Item _item, int _netUniqID, bool _isShowList)
	{
		string netUniqID = IntToStr(_netUniqID);
		int weaponID = SearchWeaponIDByNetUniqID(netUniqID);
		if (weaponID < 0)
		{
			return -1;
		}

		m_saveInfo_weaponList[weaponID] = CreateWeaponInfoStr(_item, _isShowList, true, netUniqID);
		SaveWeaponList();
		return weaponID;
	}

	/// <summary>
	/// The weapon id saved for this item in this run.
	/// </summary>
	public static bool SearchWeaponID(out int _weaponID, Item _item)
	{
		if (m_uniqIDDic.TryGetValue(_item.m_itemUniqID, out _weaponID)
			&& m_saveInfo_weaponList.ContainsKey(_weaponID))
		{
			return true;
		}
		_weaponID = -1;
		return false;
	}

	/// <summary>
	/// How many saved swords, in the list or not, have this holy look.
	/// </summary>
	public static int SearchWeaponResIDNum(int _resID)
	{
		string resID = IntToStr(_resID);
		int count = 0;
		foreach (string weaponStr in m_saveInfo_weaponList.Values)
		{
			if (resID == GetWeaponInfo(weaponStr, WEAPON_STR_KEY.RESOURCE_ID))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// A listed sword not yet placed on an island in this run, marked as placed; null when none
	/// is left.
	/// </summary>
	public static string GetWeaponByRand()
	{
		List<int> candidates = new List<int>();
		foreach (KeyValuePair<int, string> pair in m_saveInfo_weaponList)
		{
			if (SHOW_LIST_ON != GetWeaponInfo(pair.Value, WEAPON_STR_KEY.IS_SHOW_LIST) || m_usedWeaponIdxList.Contains(pair.Key))
			{
				continue;
			}
			candidates.Add(pair.Key);
		}

		if (candidates.Count <= 0)
		{
			return null;
		}

		int weaponID = candidates[Random.Range(0, candidates.Count)];
		m_usedWeaponIdxList.Add(weaponID);
		return m_saveInfo_weaponList[weaponID];
	}

	/// <summary>
	/// The swords in the list.
	/// </summary>
	public static int CalcWeaponNum()
	{
		int count = 0;
		foreach (string weaponStr in m_saveInfo_weaponList.Values)
		{
			if (SHOW_LIST_ON == GetWeaponInfo(weaponStr, WEAPON_STR_KEY.IS_SHOW_LIST))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The holy looks ever saved, counting each look once, against NUM_HOLY_SWORD.
	/// </summary>
	public static int CalcWeaponNumExclude()
	{
		HashSet<int> resIDs = new HashSet<int>();
		foreach (string weaponStr in m_saveInfo_weaponList.Values)
		{
			int resID = StrToInt(GetWeaponInfo(weaponStr, WEAPON_STR_KEY.RESOURCE_ID), -1);
			if (0 < resID)
			{
				resIDs.Add(resID);
			}
		}
		return resIDs.Count;
	}

	/// <summary>
	/// The total score of a saved weapon, or 0.
	/// </summary>
	public static int GetTotalPoint(int _weaponID)
	{
		string weaponStr = GetWeaponInfoStr(_weaponID);
		if (string.IsNullOrEmpty(weaponStr))
		{
			return 0;
		}

		// Only the potentials are needed, so Setup (and its random colour) is skipped.
		string[] fields = SplitWeaponInfoStr(weaponStr);
		Item item = new Item();
		SetPotentialByStr(item, fields[(int)WEAPON_STR_KEY.POTENTIAL]);
		item.m_dummyTotalScore = StrToInt(fields[(int)WEAPON_STR_KEY.DUMMY_TOTAL_SCORE], 0);
		return item.GetTotalScore();
	}

	private static int AddWeaponInfo(Item _item, bool _isShowList)
	{
		// Ids are never reused: records out of the list stay, and 0 means no weapon.
		int weaponID = 1;
		foreach (int key in m_saveInfo_weaponList.Keys)
		{
			if (weaponID <= key)
			{
				weaponID = key + 1;
			}
		}

		m_saveInfo_weaponList.Add(weaponID, CreateWeaponInfoStr(_item, _isShowList, true, CreateNetUniqID()));
		m_uniqIDDic[_item.m_itemUniqID] = weaponID;
		return weaponID;
	}

	/// <summary>
	/// Nine digits, so that WeaponListLayer's search of the record text for it finds no other
	/// number.
	/// </summary>
	private static string CreateNetUniqID()
	{
		string netUniqID;
		do
		{
			netUniqID = IntToStr(Random.Range(100000000, 1000000000));
		}
		while (0 <= SearchWeaponIDByNetUniqID(netUniqID));
		return netUniqID;
	}

	private static int SearchWeaponIDByNetUniqID(string _netUniqID)
	{
		if (string.IsNullOrEmpty(_netUniqID))
		{
			return -1;
		}

		foreach (KeyValuePair<int, string> pair in m_saveInfo_weaponList)
		{
			if (_netUniqID == GetWeaponInfo(pair.Value, WEAPON_STR_KEY.NETWORK_SWORD_UNIQ_ID))
			{
				return pair.Key;
			}
		}
		return -1;
	}

	private static string[] SplitWeaponInfoStr(string _weaponStr)
	{
		string[] fields = new string[(int)WEAPON_STR_KEY.NUM];
		string[] split = _weaponStr.Split(WEAPON_STR_SEPARATOR);
		for (int i = 0; i < fields.Length; i++)
		{
			fields[i] = (i < split.Length) ? split[i] : string.Empty;
		}
		return fields;
	}

	private static string SetWeaponInfo(string _weaponStr, WEAPON_STR_KEY _key, string _value)
	{
		string[] fields = SplitWeaponInfoStr(_weaponStr);
		fields[(int)_key] = (_value ?? string.Empty).Replace(WEAPON_STR_SEPARATOR, ' ');
		return string.Join(WEAPON_STR_SEPARATOR.ToString(), fields);
	}

	private static void SetPotentialByStr(Item _item, string _potentialStr)
	{
		Dictionary<string, int> potentialDic = _item.GetPotentialDic();
		foreach (string potential in _potentialStr.Split(','))
		{
			int sep = potential.IndexOf('=');
			if (sep <= 0)
			{
				continue;
			}

			// Only the item's own stats are set, so their order stays as the constructor made it.
			string key = potential.Substring(0, sep);
			if (potentialDic.ContainsKey(key))
			{
				_item.SetPotential(key, StrToInt(potential.Substring(sep + 1), 0));
			}
		}
	}

	private static string IntToStr(int _value)
	{
		return _value.ToString(CultureInfo.InvariantCulture);
	}

	private static int StrToInt(string _str, int _default)
	{
		int value;
		if (int.TryParse(_str, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return _default;
	}
}
