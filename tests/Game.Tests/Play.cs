using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

// Boots the game through the start's host on a fresh data folder, like a first launch.
public static class Play
{
	public static string NewDataDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		return dir;
	}

	// The game's static fields as a new launch of the app has them, taken before any test plays.
	static readonly List<(FieldInfo field, object value)> s_initialStatics = TakeStatics();

	static List<(FieldInfo, object)> TakeStatics()
	{
		var statics = new List<(FieldInfo, object)>();
		foreach (Type t in typeof(GameCommonManager).Assembly.GetTypes())
		{
			if (t.ContainsGenericParameters) continue;
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) statics.Add((f, Copy(f.GetValue(null))));
		}
		return statics;
	}

	static object Copy(object value)
	{
		if (value is Array a) return a.Clone();
		if (value is ICollection && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
		return value;
	}

	static void Relaunch()
	{
		foreach (var (field, value) in s_initialStatics) field.SetValue(null, Copy(value));
	}

	public static Host Boot(string dataDir = null)
	{
		if (dataDir == null) NewDataDir();
		else Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Relaunch();
		// The same random layout on every run, so a test plays the same game each time.
		UnityEngine.Random.InitState(1);
		var host = new Host();
		host.Boot();
		return host;
	}

	// A new run from the title, past the consent and (in a free run) the HP tutorial.
	public static Host StartRun(int mode = 0, string dataDir = null)
	{
		Host host = Boot(dataDir);
		host.Do("wait 1", "click AgreementPopup/m_buttonA", "wait 1", mode == 2 ? "click m_scoreAttackStartBtn" : "click m_tochStartBG", "wait 15");
		if (mode == 0) host.Do("click Tutorial_HP(Clone)/m_buttonA", "wait 1");
		return host;
	}

	// Puts an item into the bag through the game's ItemPopManager.CreateHaveItem (a fresh id) and refreshes the
	// placing buttons, as a pick-up does.
	public static Item Give(Item.TYPE_ITEM type, int level = 0, int power = 0, Item.TYPE_WEAPON weapon = Item.TYPE_WEAPON.NONE)
	{
		GameCommonManager gcm = GameCommonManager.GetInstance();
		int holyID = weapon == Item.TYPE_WEAPON.SWORD_HOLY_001 ? 1 : -1;
		Item item = gcm.m_ItemPopManager.CreateHaveItem(type, weapon, new Dictionary<string, int> { ["power"] = power }, holyID, gcm.m_itemManager.GetUniqID(), level);
		foreach (MushroomManager m in new[] { gcm.m_mushroomManager, gcm.m_pitfallsBtnManager, gcm.m_firePlaceManager, gcm.m_waraManager })
			m.UpdateMushroomInfo();
		return item;
	}

	// Equips a weapon from the bag, as the bag's equip button does.
	public static void Equip(Host host, Item weapon)
	{
		GameCommonManager gcm = GameCommonManager.GetInstance();
		gcm.StartCoroutine(gcm.m_itemManager.EquipWeapon(weapon));
		host.Do("wait 0.5");
	}

	// Runs command lines and returns what the last one printed.
	public static string Do(this Host host, params string[] lines)
	{
		string output = "";
		foreach (string line in lines) output = host.Run(line);
		return output;
	}
}
