// The prefabs that the code loads by path (Resources.Load, ResourceManager.GetResource, ShowPopupByName,
// CreateObject): each a dormant GameObject with the project's components fetched from it, the children found by
// name, and the few serialized values that make it the thing its path names. Art is left to the placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Prefabs
{
	// Builds and registers every prefab (EngineHost.Building must be on).
	public static void RegisterAll()
	{
		// ---- UI ----
		foreach (string n in new[] { "ItemNode_new", "ItemNode_weapon", "ItemNode_none_sword", "RankingNode" })
		{
			GameObject node = Scene.ItemUIInfo(null, n).gameObject;
			// An empty stone slot is no button.
			if (n != "ItemNode_none_sword") node.AddComponent<Button>();
			if (n != "RankingNode") node.AddComponent<Item>();
			// A sword past the stone slots is marked by its first object.
			if (n == "ItemNode_weapon")
			{
				GameObject mark = Parts.Off(Parts.Go("NoStoneMark", node, typeof(Image), typeof(Text)));
				mark.GetComponent<Text>().text = "[no stone]";
				Parts.Set(node.GetComponent<ItemUIInfo>(), "m_objects", new[] { mark, null, null, null });
			}
			Add("Prefab/UI/" + n, node);
		}
		foreach (string n in new[] { "ItemNodeCanvas", "ItemNodeCanvasFood" })
		{
			GameObject card = Parts.Go(n, null, typeof(Canvas), typeof(CanvasGroup));
			Parts.Go("Image", card, typeof(Image));
			Parts.Off(Parts.Go("RareMark", card, typeof(Image)));
			Add("Prefab/UI/" + n, card);
		}
		foreach (string n in new[] { "GeneralPopup", "GeneralPopup_oneBtn", "Popup_mergeInfo" })
			Add("Prefab/UI/" + n, Parts.Go(n, null, typeof(Image), typeof(Popup)));
		foreach (string n in new[] { "GeneralPopup_noBtn", "GeneralPopup_noBtn_Red", "GeneralPopup_noBtn_big" })
			Add("Prefab/UI/" + n, Parts.Go(n, null, typeof(Image), typeof(Popup)), "m_buttonA", "m_buttonB", "m_titleText");
		// A tutorial is a picture with a close button; its label here only names it.
		foreach (string n in new[] { "Tutorial_item", "Tutorial_item_1", "Tutorial_home", "Tutorial_firePlace", "Tutorial_HP", "Tutorial_go_home", "Tutorial_meat" })
		{
			GameObject tutorial = Parts.Go(n, null, typeof(Image), typeof(Popup));
			Parts.Go("Label", tutorial, typeof(Text)).GetComponent<Text>().text = "[" + n + "]";
			Add("Prefab/UI/" + n, tutorial, "m_titleText", "m_messageText", "m_buttonB");
		}
		Add("Prefab/UI/TextMeshPro", Parts.Go("TextMeshPro", null, typeof(TMPro.TextMeshPro), typeof(MeshRenderer), typeof(PopText)));
		Add("Prefab/UI/CircleGageObj", Parts.Go("CircleGageObj", null, typeof(Canvas), typeof(CircleGage)));
		GameObject complete = Scene.ItemUIInfo(null, "ItemInfo_complete").gameObject;
		complete.AddComponent<Popup>();
		Parts.Go("Roulette", complete, typeof(Roulette));
		// The merge popup's OK and NG, the close (3) and the word layer's (4) are its buttons; 2 is unused.
		var completeInfo = complete.GetComponent<ItemUIInfo>();
		completeInfo.m_buttons = Enumerable.Range(0, 5).Select(i => (Button)Parts.Leaf(complete, "m_buttons_" + i, typeof(Button))).ToArray();
		Parts.Off(completeInfo.m_buttons[2].gameObject);
		Parts.Fill(complete);
		completeInfo.m_buttons[3].gameObject.AddComponent<CustomButton>();
		completeInfo.m_editNameButton.GetComponent<Button>().onClick.AddPersistentListener(completeInfo.OnClick_editName);
		completeInfo.m_setNameRandomButton.GetComponent<Button>().onClick.AddPersistentListener(completeInfo.OnClick_changeName);
		// The ore bonus texts fade in and out.
		completeInfo.m_colorRaiseText.gameObject.AddComponent<CanvasGroup>();
		// The inscription is written on the stone board (m_objects[1]), in its text (m_objects[2]).
		completeInfo.m_objects[2].transform.SetParent(completeInfo.m_objects[1].transform, false);
		completeInfo.m_objects[2].SetActive(true);
		Add("Prefab/UI/ItemInfo_complete", complete);
		GameObject word = Parts.Go("WordObj", null, typeof(Image), typeof(EventTrigger), typeof(WordObj));
		word.GetComponent<WordObj>().m_eventTrigger = word.GetComponent<EventTrigger>();
		Add("Prefab/UI/WordObj", word);
		GameObject gage = Parts.Go("EnemyGage_HP", null, typeof(CanvasGroup), typeof(FollowUI), typeof(GageCtrl));
		Parts.Go("TotalScoreText", Parts.Go("WeaponTotalScore", gage), typeof(Text));
		Add("Prefab/UI/EnemyGage_HP", gage);
		Add("Prefab/UI/OreImage", Parts.Go("OreImage", null, typeof(Image)));

		// ---- items in the world ----
		var items = new (string path, Item.TYPE_ITEM type, float value)[]
		{
			("Prefab/Food/Apple", Item.TYPE_ITEM.FRUIT, 10), ("Prefab/Food/Meat_001", Item.TYPE_ITEM.MEAT, 25),
			("Prefab/Food/Home_meat", Item.TYPE_ITEM.HOME_MEATS, 40),
			("Prefab/CraftMaterial/Stone_001", Item.TYPE_ITEM.STONE, 0), ("Prefab/Island/Branch_001", Item.TYPE_ITEM.BLANCH, 0),
			("Prefab/CraftMaterial/BigWood", Item.TYPE_ITEM.WOOD, 0), ("Prefab/CraftMaterial/StoneBlock", Item.TYPE_ITEM.STONE_BLOCK, 0),
			("Prefab/CraftMaterial/Wara", Item.TYPE_ITEM.WARA, 0), ("Prefab/CraftMaterial/Mushroom_red", Item.TYPE_ITEM.MUSHROOM_RED, 0),
			("Prefab/CraftMaterial/Mushroom_yellow", Item.TYPE_ITEM.MUSHROOM_YELLOW, 0), ("Prefab/CraftMaterial/Jewel001", Item.TYPE_ITEM.RAINBOW_ORE, 0),
			("Prefab/CraftMaterial/ore/ore_yellow01", Item.TYPE_ITEM.ORE_YELLOW, 0), ("Prefab/CraftMaterial/ore/ore_lightblue01", Item.TYPE_ITEM.ORE_LIGHTBLUE, 0),
			("Prefab/CraftMaterial/ore/ore_purple01", Item.TYPE_ITEM.ORE_PURPLE, 0), ("Prefab/CraftMaterial/ore/ore_red01", Item.TYPE_ITEM.ORE_RED, 0),
			("Prefab/CraftMaterial/ore/ore_black01", Item.TYPE_ITEM.ORE_BLACK, 0), ("Prefab/CraftMaterial/ore/ore_blue01", Item.TYPE_ITEM.ORE_BLUE, 0),
			("Prefab/CraftMaterial/ore/ore_green01", Item.TYPE_ITEM.ORE_GREEN, 0),
			("Prefab/OtherItem/FirePlace", Item.TYPE_ITEM.FIRE_PLACE, 0), ("Prefab/OtherItem/Mushroom_comeon", Item.TYPE_ITEM.MUSHROOM_COMEON, 0),
			("Prefab/OtherItem/Pitfalls", Item.TYPE_ITEM.PITFALLS, 0),
		};
		foreach (var (path, type, value) in items)
		{
			GameObject go = Thing(path);
			var item = go.AddComponent<Item>();
			item.m_itemType = type;
			item.m_value = value;
			// The home meat heals only when eaten at home (ButtonManager.OnClick_homeMeats, by its value).
			Parts.Set(item, "m_itemEfficacy", value > 0 && type != Item.TYPE_ITEM.HOME_MEATS ? Item.TYPE_EFFICACY.STA_HEAL : Item.TYPE_EFFICACY.NONE);
			Add(path, go);
		}
		Add("Prefab/OtherItem/Pitfalls_broken", Thing("Prefab/OtherItem/Pitfalls_broken"));
		foreach (string cat in new[] { "Cat", "Cat_orange", "Cat_black2", "Cat_brown", "Cat_white", "Cat_buchi" })
		{
			GameObject go = Thing("Prefab/FreeAnimal/" + cat);
			go.AddComponent<Animator>();
			Add("Prefab/FreeAnimal/" + cat, go);
		}

		// ---- weapons ----
		GameObject cube = Parts.Go("ColiderCube", null, typeof(BoxCollider), typeof(TrailRenderer));
		cube.tag = "WEAPON";
		cube.GetComponent<BoxCollider>().isTrigger = true;
		cube.transform.localPosition = new Vector3(0, 0, 1);
		Add("Prefab/Weapon/ColiderCube", cube);
		Add("Prefab/Weapon/Spear", Weapon("Spear", Item.TYPE_WEAPON.SPEAR_001));
		Add("Prefab/Weapon/Sword_base", Weapon("Sword_base", Item.TYPE_WEAPON.SWORD_001));
		for (int i = 1; i <= GameCommonManager.NUM_HOLY_SWORD; i++)
		{
			string name = "Sword_016 " + GameUtility.CreateNumStr(i, 1, -1);
			Add("Prefab/Weapon/Series000/" + name, Weapon(name, Item.TYPE_WEAPON.SWORD_HOLY_001));
		}

		// ---- enemies ----
		foreach (EnemyAI.TYPE_ENEMY type in Enum.GetValues(typeof(EnemyAI.TYPE_ENEMY)))
			Add(EnemyAI.ENEMY_STRINFO_DIC[type].resPath, Enemy(type));

		// ---- islands ----
		GameObject stone = Parts.Go("SwordStone", null, typeof(SwordStone));
		GameObject sword = Parts.Go("m_swordObj", stone);
		sword.transform.localPosition = new Vector3(0, 1.5f, 0);
		Parts.Set(stone.GetComponent<SwordStone>(), "m_swordObj", sword);
		Add("Prefab/Island/SwordStone", stone);
		foreach (string n in new[] { "IslandNew004_s", "IslandNew006_s", "IslandNew002_s", "IslandNew005_s", "IslandNew001_home" })
			Add("Prefab/Island/" + n, Island(n, n.EndsWith("home")));
	}

	static void Add(string path, GameObject prefab, params string[] leaveEmpty)
	{
		Parts.Fill(prefab, leaveEmpty);
		Resources.Register(path, prefab);
	}

	// A solid thing lying in the world: a box that triggers, with a body and a renderer.
	static GameObject Thing(string path)
	{
		GameObject go = Parts.Go(path.Substring(path.LastIndexOf('/') + 1), null, typeof(MeshRenderer), typeof(Rigidbody), typeof(BoxCollider));
		go.GetComponent<BoxCollider>().isTrigger = true;
		return go;
	}

	static GameObject Weapon(string name, Item.TYPE_WEAPON type)
	{
		// No collider of its own: Weapon.InitColider takes the first one, the ColiderCube put under ColiderParent.
		GameObject go = Parts.Go(name, null, typeof(MeshRenderer), typeof(Rigidbody), typeof(Item), typeof(Weapon));
		go.GetComponent<Item>().m_itemType = Item.TYPE_ITEM.WEAPON;
		go.GetComponent<Item>().m_weaponType = type;
		GameObject colliderParent = Parts.Go("ColiderParent", go);
		// A held sword gets ItemPopManager's grip pose; its collider parent turns back from it so the blade's box lies in
		// front of the player, where the swing would sweep it.
		if (type != Item.TYPE_WEAPON.SPEAR_001)
			colliderParent.transform.localRotation = Quaternion.Inverse(Quaternion.Euler(-67.2f, -123.61f, 0.0f));
		return go;
	}

	static GameObject Enemy(EnemyAI.TYPE_ENEMY type)
	{
		bool boss = type == EnemyAI.TYPE_ENEMY.TREX;
		bool calm = type == EnemyAI.TYPE_ENEMY.RABBIT || type == EnemyAI.TYPE_ENEMY.COW;
		string name = EnemyAI.ENEMY_STRINFO_DIC[type].resPath.Split('/').Last();
		GameObject go = Parts.Go(name, null, typeof(CharaStatus), typeof(CharaBase), boss ? typeof(BossEnemyDinosaur) : typeof(EnemyAI),
			typeof(EnemySpecial), typeof(Rigidbody), typeof(BoxCollider), typeof(Animator));
		go.tag = "ENEMY";
		go.GetComponent<Rigidbody>().useGravity = false; // as the player's (Scene.Build)
		go.GetComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1.5f);
		go.GetComponent<BoxCollider>().center = new Vector3(0, 0.75f, 0);
		int rank = (int)type;
		var status = go.GetComponent<CharaStatus>();
		status.MaxHP = status.HP = boss ? 200 : 5 + 5 * rank;
		status.Speed = 1.5f;
		status.RunSpeed = 4;
		status.Power = calm ? 0 : 1 + rank;
		status.Score = 10 * (rank + 1);
		status.MeatsNum = 1 + rank / 3;
		status.m_nockBackDir = 2;
		var chara = go.GetComponent<CharaBase>();
		Parts.Set(chara, "m_charaType", 1);
		Parts.Set(chara, "POS_Y_SEA_DAMAGE", -100f);
		GameObject weapon = Parts.Go("Weapon", go, typeof(BoxCollider), typeof(Weapon));
		weapon.tag = "ENEMY_WEAPON";
		weapon.GetComponent<BoxCollider>().isTrigger = true;
		weapon.transform.localPosition = new Vector3(0, 0.75f, 1);
		Parts.Set(chara, "m_weapon", weapon.GetComponent<Weapon>());
		var ai = go.GetComponent<EnemyAI>();
		ai.m_enemyType = type;
		ai.BASE_LEVEL = rank;
		Parts.Set(ai, "m_weapon", weapon.GetComponent<Weapon>());
		// Squared distances: it notices the player within 10 and fights within 2.
		Parts.Set(ai, "DIR_FAR", 100f);
		Parts.Set(ai, "DIR_NEAR", 4f);
		Parts.Set(ai, "OFFSET_GAGE_Y", 3f);
		Parts.Set(ai, "m_addHPGage", true);
		Parts.Set(ai, "m_atkTiming", new[] { 0.3f, 0.3f });
		// Moves go on every frame; an attack starts again after its recast.
		Parts.Set(ai, "TIME_RECAST", new[] { 0f, 0f, 1.2f, 2f, 0f, 0f, 2f, 0f, 2f, 2f, 2f });
		// ID_ACTION: WALK 0, RUN 1, ATTACK 2, DIVE 3, RUN_AWAY 4, STAY 5, RUN_ATTACK 6. Each list: from, seconds, to.
		int near = calm ? 4 : 1;
		Parts.Set(ai, "ai_action_seq_WALK_AROUND", new[] { 0, 5 });
		Parts.Set(ai, "ai_time_seq_WALK_AROUND", new[] { 0f, 3f });
		Parts.Set(ai, "ai_next_action_seq_WALK_AROUND", new[] { 5, 0 });
		Parts.Set(ai, "ai_find_action_seq", new[] { 0, 5, 2, near });
		Parts.Set(ai, "ai_find_time_seq", new[] { 0.5f, 0.5f, 0.5f, 3f });
		Parts.Set(ai, "ai_find_next_action_seq", new[] { near, near, near, 5 });
		Parts.Set(ai, "ai_battle_action_seq", calm ? new[] { 0, 5, 4 } : new[] { 0, 1, 2, 5 });
		Parts.Set(ai, "ai_battle_time_seq", calm ? new[] { 0f, 0f, 2f } : new[] { 0f, 0f, 1.5f, 1f });
		Parts.Set(ai, "ai_battle_next_action_seq", calm ? new[] { 4, 4, 5 } : new[] { 2, 2, 5, 2 });
		return go;
	}

	// An island: its centre mark, the ground and its shore (tag EARTH) and a warp pad on each side; the home island has
	// the house, a trigger that HomeManager watches.
	static GameObject Island(string name, bool home)
	{
		GameObject go = Parts.Go(name, null, typeof(Island));
		var island = go.GetComponent<Island>();
		GameObject center = Parts.Go("m_centerMarkObj", go);
		Parts.Set(island, "m_centerMarkObj", center);
		island.m_innterDistance = 45 * 45;
		island.m_itemFallSize = 20;
		GameObject ground = Parts.Go("Ground", go, typeof(BoxCollider));
		ground.tag = "EARTH";
		ground.GetComponent<BoxCollider>().size = new Vector3(90, 1, 90);
		ground.transform.localPosition = new Vector3(0, -0.5f, 0);
		// The shore reaches out under the sea, below the drowning line: a player in the water finds ground and climbs back.
		GameObject shore = Parts.Go("Shore", go, typeof(BoxCollider));
		shore.tag = "EARTH";
		shore.GetComponent<BoxCollider>().size = new Vector3(96, 1, 96);
		shore.transform.localPosition = new Vector3(0, -4.5f, 0);
		var pads = new (string name, int dir, Vector3 at)[]
		{
			("Warp_up", 0, new Vector3(0, 0, 40)), ("Warp_left", 1, new Vector3(-40, 0, 0)),
			("Warp_right", 2, new Vector3(40, 0, 0)), ("Warp_down", 3, new Vector3(0, 0, -40)),
		};
		foreach (var (pad, dir, at) in pads)
		{
			GameObject warp = Parts.Go(pad, go, typeof(BoxCollider), typeof(WarpSystem));
			warp.GetComponent<BoxCollider>().isTrigger = true;
			warp.GetComponent<BoxCollider>().size = new Vector3(6, 4, 6);
			warp.transform.localPosition = at;
			Parts.Set(warp.GetComponent<WarpSystem>(), "m_dir", dir);
		}
		if (home)
		{
			GameObject house = Parts.Go("House_01", go, typeof(BoxCollider), typeof(HomeManager));
			house.GetComponent<BoxCollider>().isTrigger = true;
			house.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
			house.transform.localPosition = new Vector3(-10, 0, 10);
			Parts.Set(house.GetComponent<HomeManager>(), "m_remainHomeMeatsText", Parts.Go("m_remainHomeMeatsText", house, typeof(Text)).GetComponent<Text>());
		}
		return go;
	}
}
