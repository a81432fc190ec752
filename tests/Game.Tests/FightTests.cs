/*
 * Drives a free run through Host commands (taps, clicks, key presses, waits and screen dumps) and
 * checks combat, enemy spawning and removal, game over and the screens that follow it. Each test
 * starts its own run with Play.StartRun and reads live state through the GameCommonManager
 * singleton. Enemies and items are placed directly through the pop managers, so position and
 * timing come from the test rather than from island generation. Host.Do returns the text dump
 * whenever "screen" is among its commands, and most tests end by requiring host.Errors to be
 * empty, so anything collected there during the run fails them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Fighting, enemies and game over, in a free run started from the title.
public class FightTests
{
	/// <summary>
	/// GetInstance is called again on every access, so no manager instance is cached in this class.
	/// </summary>
	static GameCommonManager Game { get { return GameCommonManager.GetInstance(); } }
	/// <summary>
	/// The player's CharaBase, looked up through Game on each access.
	/// </summary>
	static CharaBase Player { get { return Game.GetPlayer(); } }

	// An enemy put down by EnemyPopManager right in front of the player.
	static EnemyAI PopInFront(EnemyAI.TYPE_ENEMY type, float distance)
	{
		// Uses the player's facing, so the enemy lands on the line the next attack covers;
		// distance is in world units along forward.
		Vector3 at = Player.transform.position + Player.transform.forward * distance;
		// Hands back the popped object's EnemyAI, which callers then inspect, damage or compare
		// against the enemy list.
		return Game.m_enemyPopManager.PopEnemyByPos(type, at).GetComponent<EnemyAI>();
	}

	// An item dropped at the player's feet, as islands drop theirs; the player picks it up.
	static void DropAtFeet(Item.TYPE_ITEM type)
	{
		// Goes through the same PopObj path island drops use, on the player's current island, with
		// no weapon type, one unit above the player.
		Game.m_ItemPopManager.PopObj(Game.m_islandManager.GetPlayerIsland(), type, Item.TYPE_WEAPON.NONE, true, true, null,
			Player.transform.position + Vector3.up);
	}

	[Fact]
	public void AttackingKillsAnEnemyForMeatScoreAndTheHolySwordRecord()
	{
		// The debug button equips a sword before the wolf is placed two units ahead, inside attack
		// reach.
		Host host = Play.StartRun();
		host.Do("tap DebugManager.OnClick_weapon_sword", "wait 0.5");
		PopInFront(EnemyAI.TYPE_ENEMY.WOLF, 2);
		// Score snapshot before the kill, so the later check measures only what the kill adds.
		float score = Game.m_score;

		// One attack leaves the wolf alive at 10 of 15 HP, so the hit did 5 damage; 10 / 15 rounds
		// to the 67% gauge, and a floating world text shows 5.
		string screen = host.Do("click m_attackBtnObj", "wait 0.4", "screen");
		Assert.Contains("WOLF on island 12", screen);
		Assert.Contains("HP 10/15, gauge 67%", screen);
		Assert.Matches("world texts: .*\\b5\\b", screen);

		// Five more seconds cover the rest of the fight and the death: the wolf leaves the dump,
		// the score has risen by at least 20 + 50, and meat lies within 8 units of the player.
		screen = host.Do("wait 5", "screen");
		Assert.DoesNotContain("WOLF on island 12", screen);
		Assert.True(Game.m_score >= score + 20 + 50);
		Assert.Contains(Game.m_itemManager.GetWorldItemList(), i => i.GetItemType() == Item.TYPE_ITEM.MEAT
			&& (i.transform.position - Player.transform.position).magnitude < 8);
		// The kill is stored in the saved kill list under the enemy type's integer value.
		Assert.True(SaveLoad.m_saveInfo_killEnemyList.ContainsKey((int)EnemyAI.TYPE_ENEMY.WOLF));

		// A hit on an enemy already dying scores and drops nothing more.
		EnemyAI wolf = PopInFront(EnemyAI.TYPE_ENEMY.WOLF, 8);
		// 100 damage is far above a wolf's 15 HP, so this hit kills; the short wait lets the death
		// begin before the score is read again.
		wolf.m_myCharaBase.Damaged(Player.gameObject, 100);
		host.Do("wait 0.1");
		score = Game.m_score;
		// A second lethal hit during the death must leave m_score exactly as it was.
		wolf.m_myCharaBase.Damaged(Player.gameObject, 100);
		Assert.Equal(score, Game.m_score);
		// Waits out the death so that any error from its cleanup reaches host.Errors before the
		// check.
		host.Do("wait 2");
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void ALureMushroomCallsEnemiesThatFindThePlayer()
	{
		Host host = Play.StartRun();
		// After a second the dropped lure mushroom must be in the bag, not on the ground.
		DropAtFeet(Item.TYPE_ITEM.MUSHROOM_COMEON);
		host.Do("wait 1");
		Assert.Contains(Game.m_itemManager.GetHaveItemList(), i => i.GetItemType() == Item.TYPE_ITEM.MUSHROOM_COMEON);

		// Using the first mushroom button shows the calling message and an enemies line; the
		// newest entry in the enemy list is taken as the one called, and it is on home island 12.
		string screen = host.Do("click MushroomManager/m_buttonObjs_0", "wait 2.5", "screen");
		Assert.Contains("It is calling monsters!", screen);
		Assert.Contains("enemies: ", screen);
		EnemyAI enemy = Game.m_enemyManager.GetEnemyList().Last();
		Assert.Equal(12, enemy.GetIslandID());
		host.Do("wait 1");
		// One more second lets the called enemy find the player, which adds its type to the saved
		// found-enemy list.
		Assert.Contains((int)enemy.m_enemyType, SaveLoad.m_saveInfo_enemyFind);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void DeathShowsTheResultAndLeadsToTheCollectionAndTheTitle()
	{
		Host host = Play.StartRun();
		// Debug damage kills the player; right after the death Time.timeScale is 0.4.
		host.Do("tap DebugManager.OnClick_damage", "wait 0.1");
		Assert.Equal(0.4f, Time.timeScale);

		// Two seconds at that scale are enough to reach GAMEOVER, which shows day 1, the rounded
		// score, the death reason text and a new days record.
		string screen = host.Do("wait 2", "screen");
		Assert.Contains("=== screen: GAMEOVER", screen);
		Assert.Contains("GameOverLayer/m_daysText: 1", screen);
		Assert.Contains("GameOverLayer/m_scoreText: " + Mathf.RoundToInt(Game.m_score), screen);
		Assert.Contains("GameOverLayer/m_deathReasonText: 飢え", screen);
		Assert.Contains("GameOverLayer/m_newDaysRecordMark/Label: [new record]", screen);
		// The fractional day count is saved as the DAYS record, and the halfway flag is cleared,
		// so a run that ended in death offers no resume.
		Assert.Equal(Game.m_passDayF, SaveLoad.Load<float>(SaveLoad.SAVE_KEY.DAYS));
		Assert.False(SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.IS_HALFWAY_DATA));

		// The sword button opens the collection over the result; closing it returns to the same
		// GAMEOVER screen with the list gone.
		screen = host.Do("click GameOverLayer/SwordButton", "wait 2", "screen");
		Assert.Contains("WeaponListLayer", screen);
		screen = host.Do("click WeaponListLayer/CloseButton", "wait 1", "screen");
		Assert.Contains("=== screen: GAMEOVER", screen);
		Assert.DoesNotContain("WeaponListLayer", screen);

		// The ad lines come straight from the click output, before any wait; after a second the
		// title shows a high score of 1.
		string output = host.Do("click HomeButton");
		Assert.Contains("[Ad] banner shown", output);
		Assert.Contains("[Ad] interstitial", output);
		screen = host.Do("wait 1", "screen");
		Assert.Contains("=== screen: TITLE", screen);
		Assert.Contains("OpeningLayer/m_highScoreText: 1", screen);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void WeaponDamageComesFromItsPotentialsAndWearsItOut()
	{
		Host host = Play.StartRun();
		// Potentials: power 8, nockBack 4, strong 1, the other two 0, for a total of 13.
		Item sword = Game.m_ItemPopManager.CreateHaveItem(Item.TYPE_ITEM.WEAPON, Item.TYPE_WEAPON.SWORD_001,
			new Dictionary<string, int> { { "power", 8 }, { "attackSpeed", 0 }, { "attackRange", 0 }, { "nockBack", 4 }, { "strong", 1 } });
		Play.Equip(host, sword);
		EnemyAI bear = PopInFront(EnemyAI.TYPE_ENEMY.BEAR2, 2);

		// A sword's best stat counts 1.5 times: power 12 + total 12 / 2 = 18. The last point of durability goes and
		// the broken sword keeps half its power.
		string screen = host.Do("click m_attackBtnObj", "wait 0.4", "screen");
		Assert.Matches("world texts: .*\\b18\\b", screen);
		// The bear loses exactly the 18 shown, so no other modifier touches this hit.
		Assert.Equal(bear.m_myCharaBase.status.MaxHP - 18, bear.m_myCharaBase.status.HP);
		Assert.Equal(0, sword.GetPotentialDic()["strong"]);
		Assert.Contains("Your weapon broke!", screen);
		Assert.Contains("Your weapon broke.\n      Its power is halved.", screen);
		// Broken, the power of 8 halves to 4, and the sword stays equipped.
		Assert.Equal(4, sword.pote_power);
		Assert.True(Player.IsEquipWeapon());
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void EnemyHitsRaiseThePlayersTiredness()
	{
		Host host = Play.StartRun();
		// Two wolves from one spot bite at once: the first bite leaves the player invincible for a moment, so it counts alone.
		EnemyAI wolf = PopInFront(EnemyAI.TYPE_ENEMY.WOLF, 6);
		// Both wolves start 6 units ahead and walk in to bite.
		PopInFront(EnemyAI.TYPE_ENEMY.WOLF, 6);
		host.Do("wait 2.5");
		// Tiredness is above zero and no higher than one wolf's Power, which two counted bites
		// could pass.
		Assert.InRange(Player.status.TRD, 0.1f, wolf.m_myCharaBase.status.Power);
		host.Do("wait 1.5");
		// 1.5 s later the tired gauge shows TRD out of 100 (to two decimals), stamina is still
		// full and the player is alive.
		Assert.Equal(Player.status.TRD / 100f, Game.m_gageManager.GetTiredGage().GetGageRate(), 2);
		Assert.Equal(Player.status.MaxSTA, Player.status.STA);
		Assert.False(Player.m_isDeath);
	}

	[Fact]
	public void APitfallHoldsOnlyEnemiesUnderItsPotentialAndTheirMeatIsMadeThere()
	{
		Host host = Play.StartRun();
		// Potential 1 (total 1 * 1.5) holds a rabbit (total 1) and not a cow (total 3).
		Play.Give(Item.TYPE_ITEM.PITFALLS, 0, 1);
		Game.m_pitfallsBtnManager.UseMushroom(0);
		host.Do("wait 2");
		Item pit = Game.m_itemManager.GetWorldItemList().Single(i => i.GetItemType() == Item.TYPE_ITEM.PITFALLS);
		// The player stands 15 units from the pit while enemies are dropped onto it.
		Player.transform.position = pit.transform.position + new Vector3(15, 0, 0);

		// A cow popped on the pit is turned away with a message within 0.7 s and is not held.
		EnemyAI cow = Game.m_enemyPopManager.PopEnemyByPos(EnemyAI.TYPE_ENEMY.COW, pit.transform.position).GetComponent<EnemyAI>();
		Assert.Contains("This enemy is too strong for the pit.", host.Do("wait 0.7", "screen"));
		Assert.False(cow.m_isPitfalls);

		EnemyAI rabbit = Game.m_enemyPopManager.PopEnemyByPos(EnemyAI.TYPE_ENEMY.RABBIT, pit.transform.position).GetComponent<EnemyAI>();
		host.Do("wait 0.7");
		Assert.True(rabbit.m_isPitfalls);
		// Within 1.5 units the dump shows the rabbit in the pit and the meat-making button.
		Player.transform.position = pit.transform.position + new Vector3(1.5f, 0, 0);
		string screen = host.Do("wait 1", "screen");
		Assert.Contains("RABBIT on island 12", screen);
		Assert.Contains("in a pit", screen);
		Assert.Contains("m_createMeetsButton", screen);

		// Meat counted before, so the check is +2 however much meat already lay around.
		int meats = Game.m_itemManager.GetWorldItemList().Count(i => i.GetItemType() == Item.TYPE_ITEM.MEAT);
		host.Do("click m_createMeetsButton");
		// Stepped away so that the player does not eat the meat as it drops.
		Player.transform.position = pit.transform.position + new Vector3(15, 0, 0);
		host.Do("wait 1.5");
		// Making meat kills the rabbit and takes it out of the enemy list.
		Assert.True(rabbit.IsDeath());
		Assert.Equal(meats + 2, Game.m_itemManager.GetWorldItemList().Count(i => i.GetItemType() == Item.TYPE_ITEM.MEAT));
		Assert.DoesNotContain(rabbit, Game.m_enemyManager.GetEnemyList());
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void AMonsterDenCallsEightAndTheBossEndingBringsTheTRex()
	{
		Host host = Play.StartRun();
		// The event island that 4 in 100 islands become.
		Island den = Game.m_islandManager.m_createIslandList.First(i => i.m_islandInfo.m_islandType == IslandInfo.IslandType.ITEM_IDLAND);
		// The first ITEM_IDLAND island is retyped before the player arrives, so arriving sets off
		// the den.
		den.m_islandInfo.m_islandType = IslandInfo.IslandType.MONSTER_HOUSE;
		// 10 units from the island's centre and 0.5 up.
		Player.transform.position = den.GetCenterObj().transform.position + new Vector3(10, 0.5f, 0);
		Assert.Contains("A monster den!", host.Do("wait 1.5", "screen"));
		host.Do("wait 10");
		// Ten seconds later exactly eight enemies stand on the den's island.
		Assert.Equal(8, Game.m_enemyManager.GetEnemyList().Count(e => e.GetIslandID() == den.m_islandInfo.m_isLandID));

		// Debug ending 3, then four Space presses page through the ending; the boss scene must
		// hold one enemy only, the TREX, as Single enforces.
		host.Do("tap DebugManager.OnClick_ending3", "wait 6", "key Space", "wait 0.5", "key Space", "wait 0.5", "key Space", "wait 0.5");
		string screen = host.Do("key Space", "wait 2", "screen");
		Assert.Contains("=== screen: BOSS", screen);
		Assert.Equal(EnemyAI.TYPE_ENEMY.TREX, Game.m_enemyManager.GetEnemyList().Single().m_enemyType);
		Assert.Empty(host.Errors);
	}

	// The day's enemies, placed on the animal islands and nowhere else.
	static bool EnemiesOnAnimalIslands()
	{
		List<EnemyAI> enemies = Game.m_enemyManager.GetEnemyList();
		// Requires at least one enemy, since All alone would pass on an empty list.
		return enemies.Count > 0 && enemies.All(e =>
			Game.m_islandManager.GetIsland(e.GetIslandID()).m_islandInfo.m_islandType == IslandInfo.IslandType.ANIMAL_ISLAND);
	}

	[Fact]
	public void EnemiesArePlacedOnAnimalIslandsEachDayAndClearedWhenThePlayerDies()
	{
		Host host = Play.StartRun();
		Assert.True(EnemiesOnAnimalIslands());
		// A cow placed by hand in front of the player must be gone after the night.
		EnemyAI cow = PopInFront(EnemyAI.TYPE_ENEMY.COW, 8);
		DropAtFeet(Item.TYPE_ITEM.MEAT);
		// Sleep, then Space three times through the next-day screens, lands on day 2 with a fresh
		// set of enemies.
		host.Do("wait 1", "tap ButtonManager.OnClick_sleep", "wait 5", "key Space", "wait 1", "key Space", "wait 1", "key Space", "wait 1");
		Assert.Equal(2, Game.m_passDay);
		Assert.DoesNotContain(cow, Game.m_enemyManager.GetEnemyList());
		Assert.True(EnemiesOnAnimalIslands());
		// Debug kill-all empties the list; a new cow must then vanish too when the player dies.
		host.Do("tap DebugManager.OnClick_enemyAllKill", "wait 1.5");
		Assert.Empty(Game.m_enemyManager.GetEnemyList());

		PopInFront(EnemyAI.TYPE_ENEMY.COW, 8);
		host.Do("tap DebugManager.OnClick_damage", "wait 1.5");
		Assert.Equal(GameCommonManager.NOW_SCENE.GAMEOVER, Game.m_nowScene);
		Assert.Empty(Game.m_enemyManager.GetEnemyList());
	}

	[Fact]
	public void TheReviewIsAskedWhenNoInterstitialShowsAfterANewWeaponRecord()
	{
		Host host = Play.StartRun();
		// A crafted holy sword of total 60 is this run's best weapon.
		var sword = new Item();
		sword.Setup(Item.TYPE_ITEM.WEAPON, Item.TYPE_WEAPON.SWORD_HOLY_001);
		sword.SetPotential("power", 60);
		Game.UpdateBestWeaponID(SaveLoad.SaveWeaponInfo(sword, 1));
		string screen = host.Do("tap DebugManager.OnClick_damage", "wait 1.5", "screen");
		Assert.Contains("GameOverLayer/m_weaponScoreText: 60", screen);
		Assert.Contains("m_newWeaponScoreMark/Label: [new record]", screen);

		// The interstitial that follows a shown one is not ready yet.
		while (!GoogleAdmob.ShowInterStitial()) { }
		// The loop before this line stops once ShowInterStitial returns true; with the next
		// interstitial not ready, Home shows the rating prompt and the request is saved.
		screen = host.Do("click HomeButton", "wait 1", "screen");
		Assert.Contains("Rate this game", screen);
		Assert.True(SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.REQUEST_REVIEW));
	}
}
