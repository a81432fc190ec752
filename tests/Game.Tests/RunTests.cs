/*
 * Plays whole runs through the host's text commands and checks both the screen dump and the game's
 * own objects. Each test starts from Play.Boot or Play.StartRun, which gives it a new data folder,
 * restores the game's statics and seeds the random layout with 1. That is why island numbers, item
 * kinds and timed score values can be asserted exactly. The helpers below read the live player,
 * walk by holding the stick for a computed time, and poll in half-second steps. Every test ends by
 * requiring that the host logged no errors.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests
{
	/// <summary>
	/// Looked up on every access, so it gives whichever player the singleton holds at that moment.
	/// </summary>
	static CharaBase Player { get { return GameCommonManager.GetInstance().GetPlayer(); } }

	// Holds the stick toward a point until the player (speed 10) has walked there.
	static void WalkTo(Host host, Vector3 target)
	{
		// Height is dropped so the stick time covers only ground distance; a target 20 units east
		// gives "stick 1 0 2", two seconds at speed 10.
		Vector3 d = target - Player.transform.position;
		d.y = 0;
		// Invariant culture keeps '.' as the decimal sign whatever the machine's locale.
		host.Do(string.Format(CultureInfo.InvariantCulture, "stick {0} {1} {2}", d.x / d.magnitude, d.z / d.magnitude, d.magnitude / 10f));
	}

	static Item WorldItem(Item.TYPE_ITEM type)
	{
		// First throws when island 12 holds no item of that type, which fails the test at this
		// point.
		return GameCommonManager.GetInstance().m_itemManager.GetWorldItemList().First(i => i.GetItemType() == type && i.m_islandID == 12);
	}

	static void WaitUntil(Host host, Func<bool> done, float seconds)
	{
		// Checks before each half-second wait and stops early once done; a 60-second limit allows
		// at most 120 waits.
		for (float t = 0; t < seconds && !done(); t += 0.5f) host.Do("wait 0.5");
		// Asserted once more after the loop, so running out of time fails the test.
		Assert.True(done());
	}

	[Fact]
	public void NewFreeRunPlacesThePlayerOnTheHomeIslandAndShowsTheHpTutorial()
	{
		Host host = Play.Boot();
		string screen = host.Do("wait 1", "click AgreementPopup/m_buttonA", "wait 1", "click m_tochStartBG", "wait 10", "screen");
		// The HP tutorial pauses the game until its button is pressed.
		Assert.Contains("(paused)", screen);
		Assert.Contains("popup Tutorial_HP(Clone)", screen);
		Assert.Contains("player: island 12", screen);
		Assert.Contains("Where am I...?", screen);
		Assert.DoesNotContain("LoadingImage", screen);
		GameCommonManager gcm = GameCommonManager.GetInstance();
		Assert.Equal(IslandInfo.IslandType.HOME, gcm.m_islandManager.GetIsland(12).m_islandInfo.m_islandType);
		// At least one item island must have popped its full item count.
		Assert.Contains(gcm.m_islandManager.m_createIslandList, i => i.m_islandInfo.m_islandType == IslandInfo.IslandType.ITEM_IDLAND
			&& gcm.m_ItemPopManager.GetItemNum(i.m_islandInfo.m_isLandID) == i.m_islandInfo.m_itemMaxNum);
		// Popped 5 above the islands, the items have fallen onto the ground (their unit boxes' centres half a unit above it).
		Assert.All(gcm.m_itemManager.GetWorldItemList(), i => Assert.Equal(0.5f, i.transform.position.y, 2));
		// Closing the tutorial lets the clock run again.
		screen = host.Do("click Tutorial_HP(Clone)/m_buttonA", "wait 1", "screen");
		Assert.DoesNotContain("(paused)", screen);
		Assert.False(gcm.IsGameOver());
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void ScoreAttackRunsInTheDaysLimitModeWithItsOwnRates()
	{
		// Mode 2 presses the score-attack start button, and StartRun skips the HP tutorial for it.
		Host host = Play.StartRun(2);
		string screen = host.Do("screen");
		Assert.Equal(GameCommonManager.GAME_MODE.DAYS_LIMIT, GameCommonManager.s_gameMode);
		Assert.DoesNotContain("Tutorial_HP", screen);
		Assert.Contains("PlayerFollowGage/m_subRateText: 0.14", screen);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void TheDayClockCountsTheScoreAndBringsEveningAndNight()
	{
		Host host = Play.StartRun();
		string screen = host.Do("wait 9", "screen");
		// Times count from the end of StartRun's waits: 9 s here, then 70 s, 75 s, 80 s, and 106 s
		// after the tutorial click.
		Assert.Contains("m_text_score: 100", screen);
		Assert.Contains("circles: AgeCircleGage 10%, FoodCircleGage 71%", screen);
		screen = host.Do("wait 61", "screen");
		Assert.Contains("The sun is setting.", screen);
		Assert.Contains("circles: AgeCircleGage 71%, FoodCircleGage 21%", screen);
		screen = host.Do("wait 5", "screen");
		Assert.Contains("popup Tutorial_go_home(Clone)", screen);
		Assert.Contains("m_text_score: 740", host.Do("wait 5", "screen"));
		screen = host.Do("click Tutorial_go_home(Clone)/m_buttonA", "wait 26", "screen");
		Assert.Contains("Night has fallen.", screen);
		Assert.Contains("m_text_score: 1000", screen);
		Assert.True(GameCommonManager.GetInstance().m_isNight);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void MovingChangesIslandAndTheSeaDrownsUntilThePlayerWalksBack()
	{
		Host host = Play.StartRun();
		// Holding up for 7.5 s crosses north onto island 7, with the player facing 0 degrees.
		string screen = host.Do("key UpArrow 7.5", "screen");
		Assert.Contains("player: island 7", screen);
		Assert.Contains("m_arrowDown/m_text: 3C", screen);
		Assert.Equal(0f, Player.transform.eulerAngles.y, 1);
		// Back down, then east off the island's edge into the sea, now facing 90 degrees.
		screen = host.Do("key DownArrow 7.5", "key RightArrow 7", "screen");
		Assert.Contains("player: island 12", screen);
		Assert.Contains("You are drowning!", screen);
		Assert.Equal(90f, Player.transform.eulerAngles.y, 1);
		Assert.Equal(GameCommonManager.DEATH_REASON.WATER, GameCommonManager.GetInstance().m_deathReason);
		host.Do("key LeftArrow 6");
		// Walking 6 s west puts the player back on ground height.
		Assert.InRange(Player.transform.position.y, -0.2f, 0.2f);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void WalkingOntoItemsPutsThemInTheBagOrEatsThem()
	{
		Host host = Play.StartRun();
		ItemManager items = GameCommonManager.GetInstance().m_itemManager;
		// The stone goes into the bag; the meat that follows is eaten into the food stock instead.
		WalkTo(host, WorldItem(Item.TYPE_ITEM.STONE).transform.position);
		Assert.Contains(items.GetHaveItemList(), i => i.GetItemType() == Item.TYPE_ITEM.STONE);
		WalkTo(host, WorldItem(Item.TYPE_ITEM.MEAT).transform.position);
		Assert.DoesNotContain(items.GetHaveItemList(), i => i.GetItemType() == Item.TYPE_ITEM.MEAT);
		Assert.Contains("FoodStock/text_stockNum: 1.1", host.Do("screen"));
		WalkTo(host, WorldItem(Item.TYPE_ITEM.HOME_MEATS).transform.position);
		Assert.Contains("popup Tutorial_meat(Clone)", host.Do("wait 0.5", "screen"));
		Assert.Contains("Meat stored at home.", host.Do("click Tutorial_meat(Clone)/m_buttonA", "wait 0.5", "screen"));
		Assert.Contains(items.GetHaveItemList(), i => i.GetItemType() == Item.TYPE_ITEM.HOME_MEATS);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void StaminaFallsFromTheFoodStockFirstUntilStarvation()
	{
		Host host = Play.StartRun();
		// At 29 s stamina is still full, because the food stock drains first.
		string screen = host.Do("wait 29", "screen");
		Assert.Contains("STA 100/100", screen);
		Assert.Contains("FoodStock/text_stockNum: 0.6", screen);
		// 29 + 46 = 75 s, when the go-home tutorial appears as in the day-clock test.
		host.Do("wait 46", "click Tutorial_go_home(Clone)/m_buttonA");
		WaitUntil(host, () => Player.status.STA <= 80, 60);
		Assert.Contains("I am exhausted...", host.Do("wait 0.5", "screen"));
		Assert.Equal((int)AudioManager.ID_BGM.BGM4, GameCommonManager.GetInstance().m_audioManager.GetPlayBGMID());
		// Polls for death for up to another minute once stamina has started to fall.
		WaitUntil(host, () => Player.m_isDeath, 60);
		Assert.Equal(GameCommonManager.DEATH_REASON.GASHI, GameCommonManager.GetInstance().m_deathReason);
		Assert.Empty(host.Errors);
	}
}
