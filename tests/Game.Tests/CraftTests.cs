/*
 * Drives the bag, the crafting pot and item placement end to end. Each test starts a run with
 * Play.StartRun and fills the bag with Give. It then steers the game through host.Do with text
 * commands (click, wait, type, tap, pointer, screen) and checks both the returned screen dump and
 * the game's managers and save data. Because the dump is plain text, order on screen is checked by
 * comparing IndexOf positions. PotRecipesLevelsHolySwordsAndRefusals instead calls CraftManager
 * and CraftLayer directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Item;
using static Play;

public class CraftTests
{
	/// <summary>
	/// Card is only a prefix: an index is appended, so Card + "1" clicks one of the bag's
	/// ItemNode_new(Clone) cards by its position in the list.
	/// </summary>
	const string OpenBag = "click m_itemButton";
	const string Card = "click ItemNode_new(Clone)#";

	[Fact]
	public void BagShowsTheCardsSortsAndEquipsTheSelectedWeapon()
	{
		Host host = Play.StartRun();
		Item stone = Give(TYPE_ITEM.STONE, 2);
		Item wara = Give(TYPE_ITEM.WARA);
		Item spear = Give(TYPE_ITEM.WEAPON, 1, 3, TYPE_WEAPON.SPEAR_001);
		string screen = host.Do(OpenBag, "wait 1", "screen");
		Assert.Contains("(paused)", screen);
		Assert.Contains("popup Tutorial_item_1(Clone)", screen);

		// After the tutorial popup is dismissed, SortButton_3 orders the cards spear, stone,
		// straw, so card 1 is the stone, whose name the ItemLayer detail panel shows.
		screen = host.Do("click Tutorial_item_1(Clone)/m_buttonA", "click SortButton_3", "wait 1", Card + "1", "screen");
		Assert.Contains("ItemLayer/m_nameText: " + stone.m_name, screen);
		Assert.True(screen.IndexOf("Text_name: " + spear.m_name) < screen.IndexOf("Text_name: " + stone.m_name));
		Assert.True(screen.IndexOf("Text_name: " + stone.m_name) < screen.IndexOf("Text_name: " + wara.m_name));

		// Card 0 is now the spear: equipping it closes the bag and unpauses the game, and the
		// weapon score gauge shows the spear's total score.
		screen = host.Do(Card + "0", "click m_equipButton", "wait 1", "screen");
		Assert.DoesNotContain("(paused)", screen);
		Assert.DoesNotContain("ItemLayer", screen);
		Assert.Contains("PlayerFollowGage/WeaponTotalScore/TotalScoreText: " + spear.GetTotalScore(), screen);
		Assert.True(GameCommonManager.GetInstance().GetPlayer().IsEquipWeapon());
		Assert.Equal(spear.m_itemUniqID, GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem().m_itemUniqID);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void PotMergesTwoOresByTheRouletteWithTheOreBonus()
	{
		Host host = Play.StartRun();
		Give(TYPE_ITEM.ORE_RED, 0, 6);
		Give(TYPE_ITEM.ORE_RED, 0, 4);
		string screen = host.Do(OpenBag, "wait 1", "click Tutorial_item_1(Clone)/m_buttonA",
			Card + "0", "click m_addButton", Card + "1", Card + "1", "screen");
		Assert.Contains("CraftLayer/m_margeItemObj/Text_level: Lv.1", screen);
		// Clicking the second craft slot takes its ore back out, so the merge preview and its
		// level disappear; the next step puts card 1 in again.
		Assert.DoesNotContain("m_margeItemObj/Text_level", host.Do("click m_craftItemObj_1", "screen"));

		// Both red: 4 ores raise the roulette's +5 (4, and the level 1 on the stat it stops at) by 40 %.
		screen = host.Do(Card + "1", "click m_mergeRouletteButton", "wait 1", "click m_stopButton", "wait 3", "screen");
		Assert.Contains("m_oreScoreUpRateTextList: ×1.4", screen);
		screen = host.Do("click ItemInfo_complete(Clone)/m_buttons_3", "wait 2", "screen");
		Item ore = GameCommonManager.GetInstance().m_itemManager.GetHaveItemList().Single();
		Assert.Equal((TYPE_ITEM.ORE_RED, 1, 13), (ore.GetItemType(), ore.m_level, ore.GetPotentialDic()["power"]));
		Assert.Contains("ItemLayer/m_potentialText: Attack 13", screen);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void HolySwordIsNamedAndSavedAndAnEarlierOneInscribedFromTheBag()
	{
		Host host = Play.StartRun();
		Item older = Give(TYPE_ITEM.WEAPON, 3, 5, TYPE_WEAPON.SWORD_HOLY_001);
		Give(TYPE_ITEM.WEAPON, 2, 2, TYPE_WEAPON.SPEAR_001);
		Give(TYPE_ITEM.STONE, 2, 3);
		string screen = host.Do(OpenBag, "wait 1", "click Tutorial_item_1(Clone)/m_buttonA",
			Card + "0", "click m_addButton", Card + "2", "click m_addButton", "click m_mergeRandButton", "wait 3",
			"click ItemInfo_complete(Clone)/m_editNameButton", "type Excalibur", "screen");
		Assert.Contains("Text_name: Excalibur", screen);
		host.Do("click ItemInfo_complete(Clone)/m_buttons_3", "wait 2");
		// Once the completion panel's m_buttons_3 is clicked, the typed name must be found in the
		// saved weapon list.
		Assert.Contains("Excalibur", SaveLoad.Load<string>(SaveLoad.SAVE_KEY.WEAPON_LIST));

		// The older sword (card 0), not the one just crafted, is inscribed through the bag's explain handler (its button shows only at a sword
		// stone): the text goes on it alone.
		screen = host.Do(Card + "0", "tap CraftLayer.OnClick_inputExplain", "wait 3", "click ItemInfo_complete(Clone)/m_buttons_4", "screen");
		Assert.Contains("Engrave words on this sword?", screen);
		screen = host.Do("click GeneralPopup(Clone)/m_buttonA", "wait 1", "screen");
		// The word tiles are read in the order the screen dump lists them, so words[0] and
		// words[1] are the tiles dragged below by index 0 and 1.
		string[] words = Regex.Matches(screen, "WordObj\\(Clone\\)/m_wordText: (.+)").Select(m => m.Groups[1].Value).ToArray();
		// Into the stone board's first two slots (screen 135,217 and 295,217).
		foreach (var (word, x) in new[] { (0, 135), (1, 295) })
			host.Do($"pointer down WordObj(Clone)#{word} {x} 217", $"pointer drag WordObj(Clone)#{word} {x} 217", $"pointer up WordObj(Clone)#{word} {x} 217");
		screen = host.Do("click FinishButton", "wait 4", "screen");
		// The stone board reads its slots in order, joined by one space.
		string text = words[0] + " " + words[1];
		Assert.Contains("m_objects_2: " + text, screen);

		host.Do("click ItemInfo_complete(Clone)/m_buttons_3", "wait 2");
		// The items are rebuilt from the saved weapon list, so this checks what was stored: the
		// inscription starts the older sword's text and is absent from Excalibur's.
		var saved = SaveLoad.m_saveInfo_weaponList.Values.Select(SaveLoad.CreateItemInfo).ToList();
		Assert.StartsWith(text, saved.Single(i => i.m_name == older.m_name).m_swordExplainText);
		Item excalibur = saved.Single(i => i.m_name == "Excalibur");
		Assert.Equal((TYPE_WEAPON.SWORD_HOLY_001, 3), (excalibur.m_weaponType, excalibur.m_level));
		Assert.DoesNotContain(text, excalibur.m_swordExplainText);
		// The live bag item carries the same inscription as the saved one.
		Assert.StartsWith(text, GameCommonManager.GetInstance().m_itemManager.SearchHaveItem(older.m_itemUniqID).m_swordExplainText);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void PlacedItemsLeaveTheBagAndTakeEffect()
	{
		Host host = Play.StartRun();
		GameCommonManager gcm = GameCommonManager.GetInstance();
		foreach (TYPE_ITEM type in new[] { TYPE_ITEM.MUSHROOM_COMEON, TYPE_ITEM.PITFALLS, TYPE_ITEM.FIRE_PLACE, TYPE_ITEM.WARA }) Give(type);
		CharaBase player = gcm.GetPlayer();
		// A meat lying where the straw will land, as a killed enemy leaves it.
		Vector3 at = player.transform.position + player.transform.forward * 3;
		Item meat = gcm.m_ItemPopManager.PopObj(gcm.m_islandManager.GetPlayerIsland(), TYPE_ITEM.MEAT, TYPE_WEAPON.NONE, false, false, null, at, true, false).GetComponent<Item>();
		host.Do("wait 0.1"); // it settles on the ground
		at = meat.transform.position;
		// TRD starts non-zero, so the assertion that it is 0 after the placements shows that they
		// used it up.
		player.status.TRD = 50;
		int enemies = Object.FindObjectsOfType<EnemyAI>().Length;

		host.Do("click PitfallsButtonManager/m_buttonObjs_0", "wait 2", "click FirePlaceManager/m_buttonObjs_0", "wait 2",
			"click WaraManager/m_buttonObjs_0", "wait 4");
		List<Item> world = gcm.m_itemManager.GetWorldItemList();
		Assert.Contains(world, i => i.GetItemType() == TYPE_ITEM.PITFALLS && i.m_activePotential);
		Assert.Contains(world, i => i.GetItemType() == TYPE_ITEM.FIRE_PLACE && i.m_activePotential);
		Assert.Equal(0f, player.status.TRD);
		// Because the meat is a Component, meat == null holds once its object is destroyed; a
		// HOME_MEATS item within 0.1 of its spot stands where it lay.
		Assert.True(meat == null);
		Assert.Contains(world, i => i.GetItemType() == TYPE_ITEM.HOME_MEATS && (i.transform.position - at).magnitude < 0.1f);
		// The lure mushroom last, as the enemies it calls may hit the player.
		host.Do("click MushroomManager/m_buttonObjs_0", "wait 2");
		Assert.Empty(gcm.m_itemManager.GetHaveItemList());
		Assert.True(Object.FindObjectsOfType<EnemyAI>().Length > enemies);

		// The fire place burns 20 s, the pitfall stays 30 s.
		host.Do("wait 16");
		// Traced through the waits: the pitfall goes down at about 0 s and the fire place at about
		// 2 s, and this check runs at about 26 s, past the fire place's 20 s but within the
		// pitfall's 30 s.
		Assert.DoesNotContain(gcm.m_itemManager.GetWorldItemList(), i => i.GetItemType() == TYPE_ITEM.FIRE_PLACE);
		Assert.Contains(gcm.m_itemManager.GetWorldItemList(), i => i.GetItemType() == TYPE_ITEM.PITFALLS);

		// Pitfalls of potential 1, 3, 4 and 6 fill three buttons, the last with 4 and 6: it places those two and no other.
		Item[] pits = new[] { 1, 2, 3, 4 }.Select(power => Give(TYPE_ITEM.PITFALLS, 0, power)).ToArray();
		// The third button is clicked twice, yet only its two pitfalls leave the bag; Assert.Equal
		// compares sequences, so the first two given must remain in their order.
		host.Do("click PitfallsButtonManager/m_buttonObjs_2", "wait 2", "click PitfallsButtonManager/m_buttonObjs_2", "wait 2");
		Assert.Equal(pits.Take(2), gcm.m_itemManager.GetHaveItemList());
		Assert.Empty(host.Errors);
	}

	// ---- the rules ----

	[Fact]
	public void PotRecipesLevelsHolySwordsAndRefusals()
	{
		Host host = Play.StartRun();
		host.Do(OpenBag, "wait 1");
		CraftManager craft = GameCommonManager.GetInstance().m_craftManager;
		CraftLayer layer = GameCommonManager.GetInstance().GetCraftLayer();
		// The recipes, and the levels adding up: a weapon reaching level 3 becomes a holy sword.
		var cases = new (TYPE_ITEM, int, TYPE_WEAPON, TYPE_ITEM, int, TYPE_ITEM, TYPE_WEAPON, int)[]
		{
			(TYPE_ITEM.STONE, 0, TYPE_WEAPON.NONE, TYPE_ITEM.WARA, 0, TYPE_ITEM.WEAPON, TYPE_WEAPON.SPEAR_001, 1),
			(TYPE_ITEM.WARA, 0, TYPE_WEAPON.NONE, TYPE_ITEM.STONE_BLOCK, 0, TYPE_ITEM.WEAPON, TYPE_WEAPON.SWORD_001, 1),
			(TYPE_ITEM.STONE, 0, TYPE_WEAPON.NONE, TYPE_ITEM.STONE, 0, TYPE_ITEM.STONE_BLOCK, TYPE_WEAPON.NONE, 1),
			(TYPE_ITEM.WARA, 0, TYPE_WEAPON.NONE, TYPE_ITEM.BLANCH, 0, TYPE_ITEM.FIRE_PLACE, TYPE_WEAPON.NONE, 1),
			(TYPE_ITEM.BLANCH, 0, TYPE_WEAPON.NONE, TYPE_ITEM.STONE, 0, TYPE_ITEM.PITFALLS, TYPE_WEAPON.NONE, 1),
			(TYPE_ITEM.BLANCH, 0, TYPE_WEAPON.NONE, TYPE_ITEM.BLANCH, 0, TYPE_ITEM.BLANCH, TYPE_WEAPON.NONE, 1),
			(TYPE_ITEM.WEAPON, 1, TYPE_WEAPON.SPEAR_001, TYPE_ITEM.STONE, 2, TYPE_ITEM.WEAPON, TYPE_WEAPON.SPEAR_001, 2),
			(TYPE_ITEM.WEAPON, 2, TYPE_WEAPON.SPEAR_001, TYPE_ITEM.STONE, 2, TYPE_ITEM.WEAPON, TYPE_WEAPON.SWORD_HOLY_001, 3),
			(TYPE_ITEM.STONE_BLOCK, 2, TYPE_WEAPON.NONE, TYPE_ITEM.WARA, 4, TYPE_ITEM.WEAPON, TYPE_WEAPON.SWORD_HOLY_001, 3),
			(TYPE_ITEM.STONE, 2, TYPE_WEAPON.NONE, TYPE_ITEM.STONE, 2, TYPE_ITEM.STONE_BLOCK, TYPE_WEAPON.NONE, 3),
		};
		// Each case gives the first item, its level and weapon kind, the second item and its
		// level, then the expected type, weapon kind and level. For example, a level-2 spear with
		// a level-2 stone gives a level-3 holy sword.
		foreach (var (a, levelA, weaponA, b, levelB, type, weapon, level) in cases)
		{
			Item first = Give(a, levelA, 1, weaponA);
			craft.PutItem(first);
			craft.PutItem(Give(b, levelB, 1));
			// Only the preview is read and nothing is merged; cancelling both slots below empties
			// the pot for the next case.
			Item result = craft.GetPreMargeItemInfo();
			Assert.Equal((type, weapon, level), (result.GetItemType(), result.m_weaponType, result.m_level));
			// A new holy sword draws a look (its holy id) and a name.
			bool holy = weapon == TYPE_WEAPON.SWORD_HOLY_001;
			// A holy sword must get a look id in 1..NUM_HOLY_SWORD; any other result must have an
			// id outside that range.
			Assert.Equal(holy, 1 <= result.m_holyResID && result.m_holyResID <= GameCommonManager.NUM_HOLY_SWORD);
			if (holy) Assert.NotEqual(first.m_name, result.m_name);
			layer.OnClick_cancelPut1();
			layer.OnClick_cancelPut2();
		}

		// PutItem returns the slot taken, 1 or 2, or 0 when it refuses the item and shows a
		// message; a holy sword is refused outright.
		Assert.Equal(0, craft.PutItem(Give(TYPE_ITEM.WEAPON, 3, 5, TYPE_WEAPON.SWORD_HOLY_001)));
		Assert.Contains("Holy swords can only be", host.Do("wait 0.5", "screen"));
		host.Do("wait 3"); // the next refusal takes the same place on the screen once this one is gone
		Item rusted = Give(TYPE_ITEM.WEAPON, 1, 5, TYPE_WEAPON.SWORD_001);
		rusted.SetPotential("strong", -99);
		// A sword whose strong potential is -99 is refused for the empty pot, but it takes slot 2
		// once a stone holds slot 1.
		Assert.Equal(0, craft.PutItem(rusted));
		Assert.Contains("This sword can only go in the second slot.", host.Do("wait 0.5", "screen"));
		Assert.Equal(1, craft.PutItem(Give(TYPE_ITEM.STONE)));
		Assert.Equal(2, craft.PutItem(rusted));
	}

	[Fact]
	public void MergeAllTakesOnlyTheKindsItsSettingBitsAllow()
	{
		Host host = Play.StartRun();
		// Bits: 1 straw, 2 lure mushrooms, 3 machines, 4 rainbow ore, 5 pitfalls, 6 fire places.
		SaveLoad.Save(SaveLoad.SAVE_KEY.ALL_MERGE_SETTING, (1 << 1) | (1 << 5));
		var kinds = new[] { TYPE_ITEM.WARA, TYPE_ITEM.PITFALLS, TYPE_ITEM.STONE, TYPE_ITEM.MUSHROOM_COMEON, TYPE_ITEM.RAINBOW_ORE, TYPE_ITEM.FIRE_PLACE };
		foreach (TYPE_ITEM kind in kinds) { Give(kind); Give(kind); }
		Give(TYPE_ITEM.WEAPON, 0, 1, TYPE_WEAPON.SWORD_001);
		Give(TYPE_ITEM.WEAPON, 0, 1, TYPE_WEAPON.SWORD_001);

		string screen = host.Do(OpenBag, "wait 1", "click m_mergeAllButton", "wait 2", "screen");
		Assert.Contains("popup Popup_mergeInfo(Clone)", screen);
		var bag = GameCommonManager.GetInstance().m_itemManager.GetHaveItemList().Select(i => (i.GetItemType(), i.m_level)).OrderBy(i => i).ToList();
		// Only the pairs of straw, pitfalls and stones become one level-1 item each; lure
		// mushrooms, rainbow ores, fire places and both swords stay as given.
		var expected = new List<(TYPE_ITEM, int)>
		{
			(TYPE_ITEM.WARA, 1), (TYPE_ITEM.PITFALLS, 1), (TYPE_ITEM.STONE_BLOCK, 1),
			(TYPE_ITEM.MUSHROOM_COMEON, 0), (TYPE_ITEM.MUSHROOM_COMEON, 0), (TYPE_ITEM.RAINBOW_ORE, 0), (TYPE_ITEM.RAINBOW_ORE, 0),
			(TYPE_ITEM.FIRE_PLACE, 0), (TYPE_ITEM.FIRE_PLACE, 0), (TYPE_ITEM.WEAPON, 0), (TYPE_ITEM.WEAPON, 0),
		};
		// Both lists are sorted, so the order of the bag does not matter.
		Assert.Equal(expected.OrderBy(i => i), bag);
	}
}
