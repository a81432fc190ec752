/*
 * Runs the home house, sleeping into the next day, resuming a halfway save on a new launch, warp
 * pads and sword stones through scripted Host input. GoHomeWithMeats is the shared entry: it
 * collects the intro's home meats, dismisses the meat tutorial and walks the player into the
 * house, leaving the home tutorial open, so callers click its button before using the home
 * buttons. Sleeping writes the halfway save that the resume test then boots from, using the same
 * data folder.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Home, next day, halfway save and resume, warp pads, sword stones.
public class HomeTests
{
	/// <summary>
	/// The player's Transform found in the scene on each access; setting its position moves the
	/// player at once.
	/// </summary>
	static Transform Player { get { return Host.Find<PlayerController>().transform; } }

	// Picks up the two home meats the intro drops and walks into the house (the home tutorial is up).
	static string GoHomeWithMeats(Host host)
	{
		// Standing on each home meat for half a second picks it up.
		foreach (Item meat in Object.FindObjectsOfType<Item>().Where(i => i.GetItemType() == Item.TYPE_ITEM.HOME_MEATS).ToList())
		{
			Player.position = meat.transform.position;
			host.Do("wait 0.5");
		}
		// Dismisses the meat tutorial before walking home.
		host.Do("click Tutorial_meat(Clone)/m_buttonA");
		// Four units right of the house; half a second of left arrow walks into it.
		Player.position = GameCommonManager.GetInstance().m_homeManager.transform.position + new Vector3(4, 0, 0);
		return host.Do("key LeftArrow 0.5", "wait 1", "screen");
	}

	static int HomeMeatsInBag()
	{
		// Home meats currently in the bag.
		return GameCommonManager.GetInstance().m_itemManager.GetHaveItemList().Count(i => i.GetItemType() == Item.TYPE_ITEM.HOME_MEATS);
	}

	[Fact]
	public void TheHouseOpensTheHomeWhereAStoredMeatIsEaten()
	{
		Host host = Play.StartRun();
		string screen = GoHomeWithMeats(host);
		// Inside, the game is paused behind a blocking background, with the home tutorial and the
		// three home buttons.
		Assert.Contains("(paused)", screen);
		Assert.Contains("BlockBG_1000", screen);
		Assert.Contains("popup Tutorial_home(Clone)", screen);
		Assert.Contains("m_sleepButton m_meatButton m_exitButton", screen);
		// Both picked-up meats are still in the bag.
		Assert.Contains("ButtonManager/m_remainMeatsTextUnder: 2", screen);
		// Picked up, the meats healed nothing; eaten at home, one heals by its value (at full stamina into the stock).
		Assert.Contains("FoodStock/text_stockNum: 0.9", screen);

		// Eating one: remaining meats go from 2 to 1 and the food stock from 0.9 to 1.3.
		screen = host.Do("click Tutorial_home(Clone)/m_buttonA", "click m_meatButton", "wait 1", "screen");
		Assert.Contains("ButtonManager/m_remainMeatsTextUnder: 1", screen);
		Assert.Contains("FoodStock/text_stockNum: 1.3", screen);
		Assert.Equal(1, HomeMeatsInBag());

		// Exit unpauses and removes the home UI.
		screen = host.Do("click m_exitButton", "wait 1", "screen");
		Assert.DoesNotContain("(paused)", screen);
		Assert.DoesNotContain("BlockBG_1000", screen);
		Assert.DoesNotContain("m_sleepButton", screen);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void SleepingSavesAndRollsIntoTheNextMorning()
	{
		Host host = Play.StartRun();
		GoHomeWithMeats(host);
		host.Do("click Tutorial_home(Clone)/m_buttonA", "click m_meatButton");
		// Sleeping saves halfway data with pass day 1, the day just ended.
		string screen = host.Do("click m_sleepButton", "wait 4", "screen");
		Assert.Contains("NextDayInfoLayer/m_saveDoneText: Saved", screen);
		Assert.Contains("You lost stamina during the night.", screen);
		Assert.True(SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.IS_HALFWAY_DATA));
		Assert.Equal(1, SaveLoad.Load<int>(SaveLoad.SAVE_KEY.HALFWAY_PASS_DAY));

		// Five seconds later the day roll shows 2 and the wake-up text.
		screen = host.Do("wait 5", "screen");
		Assert.Contains("NextDayInfoLayer/TextRoll/m_nowText: 2", screen);
		Assert.Contains("TextScript/textField: I woke up on an island.", screen);

		// Skipping lands in day 2 with age 2 and no pause.
		screen = host.Do("click m_skipButton", "wait 3", "screen");
		Assert.Contains("day 2", screen);
		Assert.Contains("AgeText/Text_value: 2", screen);
		Assert.DoesNotContain("NextDayInfoLayer", screen);
		Assert.DoesNotContain("(paused)", screen);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void ANewLaunchResumesTheSavedRunOrDiscardsIt()
	{
		// A data folder of its own, so the later Boot calls read this run's save.
		string dir = Play.NewDataDir();
		Host host = Play.StartRun(0, dir);
		host.Do("tap DebugManager.OnClick_weapon_sword");
		// A stone given with arguments 1 and 12, its m_rareItemIdx set to 0 to check that the
		// field survives saving and loading.
		Item rare = Play.Give(Item.TYPE_ITEM.STONE, 1, 12);
		rare.m_rareItemIdx = 0;
		GoHomeWithMeats(host);
		host.Do("click Tutorial_home(Clone)/m_buttonA", "click m_meatButton", "click m_sleepButton", "wait 3");
		Assert.Equal(0, rare.m_rareItemIdx);

		// A new launch on the same folder; touching the title asks about the halfway data.
		host = Play.Boot(dir);
		string screen = host.Do("wait 1", "click m_tochStartBG", "screen");
		Assert.Contains("popup HalfwayStartPopup:\n    Label: [HalfwayStartPopup]", screen);
		// Button A resumes: day 2, one meat left, the holy sword still equipped, and the stone
		// found by its unique id still has m_rareItemIdx 0.
		screen = host.Do("click HalfwayStartPopup/m_buttonA", "wait 12", "click m_skipButton", "wait 3", "screen");
		Assert.Contains("day 2", screen);
		Assert.Contains("ButtonManager/m_remainMeatsTextUnder: 1", screen);
		ItemManager items = GameCommonManager.GetInstance().m_itemManager;
		Assert.Equal(1, HomeMeatsInBag());
		Assert.Equal(Item.TYPE_WEAPON.SWORD_HOLY_001, items.GetPlayerEquipItem().m_weaponType);
		Assert.Equal(0, items.SearchHaveItem(rare.m_itemUniqID).m_rareItemIdx);
		Assert.Empty(host.Errors);

		// A third launch: button B discards the save, a new day 1 starts and the halfway flag is
		// cleared.
		host = Play.Boot(dir);
		screen = host.Do("wait 1", "click m_tochStartBG", "click HalfwayStartPopup/m_buttonB", "wait 15", "screen");
		Assert.Contains("day 1", screen);
		Assert.False(SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.IS_HALFWAY_DATA));
	}

	[Fact]
	public void WarpPadsDashToTheNextIslandOrHome()
	{
		Host host = Play.StartRun();
		IslandManager islands = GameCommonManager.GetInstance().m_islandManager;
		// Every layout holds island 7 above home, and one of 2, 6 and 8 around 7 is missing.
		Player.position = islands.GetIsland(12).transform.Find("Warp_up").position;
		// Standing on home's Warp_up offers the dash button, which carries the player to island 7.
		Assert.Contains(" m_dashButton ", host.Do("wait 1", "screen"));
		Assert.Contains("player: island 7,", host.Do("click m_dashButton", "wait 2", "screen"));

		// A warp on island 7 with no connected island offers dash home instead; six seconds are
		// allowed to land back on 12.
		Player.position = islands.GetIsland(7).GetComponentsInChildren<WarpSystem>().First(w => !w.IsConnectIsland()).transform.position;
		Assert.Contains(" m_dashHomeButton ", host.Do("wait 1", "screen"));
		Assert.Contains("player: island 12,", host.Do("click m_dashHomeButton", "wait 6", "screen"));
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void TheStoneTakesTheHolySwordAndHandsOverItsOwnAndIslandEventsRun()
	{
		Host host = Play.StartRun();
		// The first island that holds a sword stone.
		Island island = GameCommonManager.GetInstance().m_islandManager.m_createIslandList.First(a => a.m_swordStone != null);
		host.Do("tap DebugManager.OnClick_weapon_sword", "wait 1");
		Item oldSword = new Item();
		oldSword.Setup(Item.TYPE_ITEM.WEAPON, Item.TYPE_WEAPON.SWORD_HOLY_001);
		// m_holyResID 5 is what later finds the old sword in the bag.
		oldSword.m_holyResID = 5;
		oldSword.m_name = "Old Blade";
		// Another player's sword stands in the stone, as a stone loaded from the collection holds one.
		island.m_swordStone.SetSword(oldSword);
		Player.position = island.GetPosition() + new Vector3(0, 0.2f, -2);
		Assert.Contains(" m_swordInButton ", host.Do("wait 1", "screen"));

		// Swapping names the old sword in the message; then the stone's sword has m_holyResID 123,
		// the island's master is the player's name and the old sword is in the bag.
		string screen = host.Do("click m_swordInButton", "wait 1.5", "screen");
		Assert.Contains("You took back Old Blade!", screen);
		Assert.Contains("ItemLayer", host.Do("wait 2", "screen"));
		Assert.Equal(123, island.m_islandInfo.m_holySword.m_holyResID);
		Assert.Equal(Network.s_userName, island.m_islandInfo.m_islandMasterName);
		Assert.Contains(GameCommonManager.GetInstance().m_itemManager.GetHaveItemList(), i => i.m_holyResID == 5);

		// The apple-land and monster-house events start near an island's centre, once.
		var others = GameCommonManager.GetInstance().m_islandManager.m_createIslandList.Where(a => a.m_islandInfo.m_isLandID != 12).ToList();
		host.Do("click ItemLayer/CloseButton");
		others[0].m_islandInfo.m_islandType = IslandInfo.IslandType.APPLE_LAND;
		// Each retyped island is approached 10 units off its position, and its event text must
		// appear within a second.
		Player.position = others[0].GetPosition() + new Vector3(0, 0.2f, 10);
		Assert.Contains("FlavorText/m_flavorText: A fruit festival!", host.Do("wait 1", "screen"));
		others[1].m_islandInfo.m_islandType = IslandInfo.IslandType.MONSTER_HOUSE;
		Player.position = others[1].GetPosition() + new Vector3(0, 0.2f, 10);
		Assert.Contains("FlavorText/m_flavorText: A monster den!", host.Do("wait 1", "screen"));
		Assert.Empty(host.Errors);
	}
}
