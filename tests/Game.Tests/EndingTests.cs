using System.Collections.Generic;
using UnityEngine;
using Xunit;
using PATTERN = EndingFlgManager.ENDING_PATTERN;

public class EndingTests
{
	// A holy sword in the bag, listed in the collection; its potentials add up to power.
	static Item HolySword(int power, int id)
	{
		var potential = new Dictionary<string, int> { ["power"] = power, ["attackSpeed"] = 0, ["attackRange"] = 0, ["strong"] = 0, ["nockBack"] = 0 };
		GameCommonManager gcm = GameCommonManager.GetInstance();
		Item sword = gcm.m_ItemPopManager.CreateHaveItem(Item.TYPE_ITEM.WEAPON, Item.TYPE_WEAPON.SWORD_HOLY_001, potential, id, (uint)(100 + id));
		gcm.UpdateBestWeaponID(SaveLoad.SaveWeaponInfo(sword, 1));
		return sword;
	}

	// Taps through the ending text until the layer is done with it.
	static void ReadEnding(Host host)
	{
		for (int i = 0; i < 12 && GameCommonManager.GetInstance().m_endingLayer.m_isShowLayer; i++) host.Do("key Space", "wait 0.3");
	}

	[Fact]
	public void TrueEndingOnDayElevenBringsTheBossAndItsDeathTheAfterEnding()
	{
		Host host = Play.StartRun(0);
		GameCommonManager gcm = GameCommonManager.GetInstance();
		for (int i = 1; i <= 4; i++) HolySword(10, i);
		Play.Equip(host, HolySword(61, 5));
		gcm.m_passDay = 11;

		// Reaching another island runs the judge (GO_AREA).
		gcm.GetPlayer().transform.position = gcm.m_islandManager.GetIsland(7).GetPosition() + new Vector3(0, 0.5f, 0);
		string screen = host.Do("wait 5", "screen");
		Assert.Contains("screen: BOSS", screen);
		Assert.Contains("My sword begins to shine.", screen);
		ReadEnding(host);
		host.Do("wait 3");
		BossEnemyDinosaur rex = UnityEngine.Object.FindObjectOfType<BossEnemyDinosaur>();
		Assert.NotNull(rex);
		Assert.Equal(new[] { 12, 7 }, gcm.m_islandManager.m_createIslandList.ConvertAll(i => i.m_islandInfo.m_isLandID).ToArray());

		// The fight itself is tested in FightTests; the boss's own death call ends it.
		rex.GetComponent<CharaBase>().Die();
		// The after-ending opens on its own page, not on the last page of the ending before.
		screen = host.Do("wait 8", "screen");
		Assert.Contains("EndingLayer", screen);
		Assert.DoesNotContain("The ground shakes.", screen);
		ReadEnding(host);
		screen = host.Do("wait 1", "screen");
		Assert.Contains("The story goes on.", screen);
		Assert.Contains("Keep playing?", screen);
		screen = host.Do("click GeneralPopup(Clone)/m_buttonA", "wait 1", "screen");
		Assert.Contains("screen: GAME, day 11", screen);
		Assert.True(EndingFlgManager.m_endTrueEnding);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void ScoreAttackLastDayPlantingAtTheStoneClearsTheRun()
	{
		Host host = Play.StartRun(2);
		GameCommonManager gcm = GameCommonManager.GetInstance();
		Play.Equip(host, HolySword(45, 7));
		gcm.m_passDay = 9;
		gcm.m_homeManager.m_canSleep = true;
		host.Do("tap ButtonManager.OnClick_sleep", "wait 6", "click m_skipButton", "wait 4");
		Assert.Equal(new[] { 12, 11 }, gcm.m_islandManager.m_createIslandList.ConvertAll(i => i.m_islandInfo.m_isLandID).ToArray());

		gcm.GetPlayer().transform.position = gcm.m_islandManager.GetIsland(11).m_swordStone.m_defaultSwordPos + new Vector3(1, -1, 1);
		string screen = host.Do("wait 1", "click m_attackBtnObj", "wait 1", "screen");
		Assert.Contains("Setting a sword ends the game.", screen);
		screen = host.Do("click GeneralPopup_oneBtn(Clone)/m_buttonA", "wait 4", "screen");
		Assert.Contains("ItemLayer", screen);
		host.Do("click ItemLayer/CloseButton");
		screen = host.Do("wait 6", "screen");
		Assert.Contains("screen: GAMEOVER", screen);
		Assert.Contains("Congratulations!", screen);
		Assert.Contains("GameOverLayer/m_daysText: 10", screen);
		Assert.Equal(gcm.m_weaponScoreWeaponID, SaveLoad.Load<int>(SaveLoad.SAVE_KEY.MY_BEST_WEAPON_ID_SCORE_ATTACK));
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void JudgeEndingPicksThePatternByDayScoreSwordsAndPlace()
	{
		Host host = Play.StartRun(0);
		GameCommonManager gcm = GameCommonManager.GetInstance();
		Play.Equip(host, HolySword(0, 1));
		for (int i = 2; i <= 4; i++) HolySword(0, i);
		CharaStatus player = gcm.GetPlayer().status;
		player.IslandID = 7;
		PATTERN Judge(int day, int score, int pos)
		{
			gcm.m_passDay = day;
			gcm.m_itemManager.GetPlayerEquipItem().SetPotential("power", score);
			return EndingFlgManager.JudgeEnding(pos);
		}

		// Island out: day 5 exactly, score 35 or less, on a day change only.
		Assert.Equal(PATTERN.NONE, Judge(4, 0, 0));
		Assert.Equal(PATTERN.ISLAND_OUT, Judge(5, 35, 0));
		Assert.Equal(PATTERN.NONE, Judge(5, 35, 1));
		Assert.Equal(PATTERN.NONE, Judge(5, 36, 0));
		Assert.Equal(PATTERN.NONE, Judge(10, 0, 0));
		// From day 11: a score over 60 with five swords listed is the true ending, on an island change away
		// from island 12; anything less is the monster ending, on a day change.
		Assert.Equal(PATTERN.MONSTER, Judge(11, 61, 0));
		Assert.Equal(PATTERN.NONE, Judge(11, 61, 1));
		HolySword(0, 5);
		Assert.Equal(PATTERN.MONSTER, Judge(11, 60, 0));
		Assert.Equal(PATTERN.TRUE, Judge(12, 61, 1));
		Assert.Equal(PATTERN.NONE, Judge(11, 61, 0));
		player.IslandID = 12;
		Assert.Equal(PATTERN.NONE, Judge(11, 61, 1));

		// No ending after the true one, once one was shown, in the boss scene or in the score attack.
		EndingFlgManager.m_endTrueEnding = true;
		Assert.Equal(PATTERN.NONE, Judge(11, 0, 0));
		EndingFlgManager.m_endTrueEnding = false;
		EndingFlgManager.m_isShowEnding = true;
		Assert.Equal(PATTERN.NONE, Judge(5, 0, 0));
		EndingFlgManager.m_isShowEnding = false;
		gcm.m_nowScene = GameCommonManager.NOW_SCENE.BOSS;
		Assert.Equal(PATTERN.NONE, Judge(5, 0, 0));
		gcm.m_nowScene = GameCommonManager.NOW_SCENE.GAME;
		GameCommonManager.s_gameMode = GameCommonManager.GAME_MODE.DAYS_LIMIT;
		Assert.Equal(PATTERN.NONE, Judge(5, 0, 0));
	}
}
