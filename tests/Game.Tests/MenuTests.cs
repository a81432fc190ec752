/*
 * Boots the game on prepared data folders and drives the title's menus, the collection, ranking,
 * settings, shop, share, bestiary, back key, in-game settings and debug keys through Host
 * commands. Data writes playerprefs.json with network agreement, first boot, volumes and a
 * WEAPON_LIST of Sword strings, and optionally ncmb.json as the server's store, which the game
 * then reads and writes in place. Boot waits two seconds so the title is up before the first
 * command. GAME_OFFLINE and GAME_SCREEN are set only around a boot and reset in finally, so later
 * tests start without them.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The title's menus and the remaining screens.
public class MenuTests
{
	// A saved holy sword as the game records it (tab-separated fields, listed, network id 10000000N).
	static string Sword(int i, string name = null)
	{
		// Fifteen tab-separated fields; power scales as 10 * i, so Sword(3) carries
		// "power=30,attackSpeed=5" and ends in 100000003.
		return string.Join("\t", name ?? "Blade" + i, i, 3, 64, 3, "power=" + 10 * i + ",attackSpeed=5", -1, 0, 0, 0, 0, "", "", 1, 100000000 + i);
	}

	// A data folder of a player who agreed to the network use before, with swords saved and the server's store.
	static string Data(int swords, object prefs = null, object store = null)
	{
		string dir = Play.NewDataDir();
		// Caller prefs go in first and the fixed keys are written after them, so a same-named key
		// passed in is overridden.
		var p = JObject.FromObject(prefs ?? new { });
		p["IS_NETWORK_AGREE"] = 1; p["IS_FIRST_BOOT_ONECE"] = 1;
		p["VOLUME_BGM"] = 0.5f; p["VOLUME_SE"] = 0.5f; p["KNOCK_BACK"] = 1f;
		// A JSON object string keyed "1", "2", ... with one Sword line each; zero swords gives an
		// empty object.
		p["WEAPON_LIST"] = new JObject(Enumerable.Range(1, swords).Select(i => new JProperty(i.ToString(), Sword(i)))).ToString();
		File.WriteAllText(Path.Combine(dir, "playerprefs.json"), p.ToString());
		// With no store given, no ncmb.json is written.
		if (store != null) File.WriteAllText(Path.Combine(dir, "ncmb.json"), JObject.FromObject(store).ToString());
		return dir;
	}

	static Host Boot(string dir) { Host host = Play.Boot(dir); host.Do("wait 2"); return host; }

	[Fact]
	public void CollectionShowsSwordsInTheSlotsEngravesDeletesAndTheVideoAddsAStone()
	{
		// Six swords: Blade1 in the detail, Blade5 in a slot, and no Blade6 shown.
		Host host = Boot(Data(6));
		string screen = host.Do("click SwordButton", "wait 1", "screen");
		Assert.Contains("m_nameText: Blade1", screen);
		Assert.Contains("Text_name: Blade5", screen);
		Assert.DoesNotContain("Blade6", screen);
		// Explain opens engraving; a word is pressed, dragged and released at 135, 217, and Finish
		// saves a non-blank EXPLAIN for sword 1.
		host.Do("click m_explainButton", "click m_buttonA", "wait 1", "pointer down WordObj(Clone) 135 217",
			"pointer drag WordObj(Clone) 135 217", "pointer up WordObj(Clone) 135 217", "click FinishButton", "wait 3");
		Assert.NotEmpty(SaveLoad.GetWeaponInfo(1, SaveLoad.WEAPON_STR_KEY.EXPLAIN).Trim());
		// Deleting the selected node after confirming sets sword 5's IS_SHOW_LIST to "0".
		screen = host.Do("click ItemNode_weapon(Clone)", "click DeleteButton", "wait 0.5", "screen");
		Assert.Contains("Delete this sword?", screen);
		host.Do("click m_buttonA", "wait 1");
		Assert.Equal("0", SaveLoad.GetWeaponInfo(5, SaveLoad.WEAPON_STR_KEY.IS_SHOW_LIST));
		// The video button adds a stone, for six held.
		screen = host.Do("click m_videoButton", "wait 1", "screen");
		Assert.Contains("m_percent_sita_have: 6", screen);
		// Six slots make two rows of 130; the list moves so that they end at the bottom of its 520 high view.
		Transform nodes = Host.Find<WeaponListLayer>().GetComponentsInChildren<Transform>(true).First(t => t.name == "m_itemNodeParent");
		// 2 rows * 130 - 520 = -260.
		Assert.Equal(130 * 2 - 520, nodes.localPosition.y, 1);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void CollectionFromGameOverMarksTheOverflowRefusesToCloseAndWarnsOfTheHalfwaySave()
	{
		// With the halfway flag set, opening the collection from the game-over path lists Blade6
		// marked as having no stone.
		Host host = Boot(Data(6, new { IS_HALFWAY_DATA = 1 }));
		string screen = host.Do("tap OpeningScene.OpenWeaponLayerByGameOverScene", "wait 1", "screen");
		Assert.Contains("Text_name: Blade6", screen);
		Assert.Contains("NoStoneMark: [no stone]", screen);
		// Closing is refused while swords outnumber stones, and the list stays open.
		screen = host.Do("click WeaponListLayer/CloseButton", "wait 1", "screen");
		Assert.Contains("You have more swords than stones.", screen);
		Assert.Contains("WeaponListLayer", screen);
		// The explain popup warns of erasing; confirming it clears the halfway flag.
		screen = host.Do("click m_buttonA", "click m_explainButton", "wait 0.5", "screen");
		Assert.Contains("erases", screen);
		host.Do("click m_buttonA", "wait 0.5");
		Assert.False(SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.IS_HALFWAY_DATA));
	}

	[Fact]
	public void RankingUploadsMyRecordsAndShowsTheTabsMyRankAndADetail()
	{
		var store = new
		{
			HighScore = new object[] { new { Name = "Alice", Days = 30, Score = 3000, WeaponInfoStr = Sword(7, "Alice Blade") }, new { Name = "Bob", Days = 12, Score = 1200, WeaponInfoStr = Sword(9, "Bob Blade") } },
			Weapon = new object[] { new { WeaponName = "Alice Blade", TotalPoint = 300, Level = 3, CreatorName = "Alice", WeaponInfoStr = Sword(7, "Alice Blade") } },
			ScoreAttackWeapon = new object[] { new { WeaponName = "Quick Edge", TotalPoint = 90, Level = 3, CreatorName = "Carol", WeaponInfoStr = Sword(8, "Quick Edge") } },
		};
		// Days 20 falls between Alice's 30 and Bob's 12, so the rank is 2, and the upload writes
		// Me into ncmb.json.
		string dir = Data(2, new { DAYS = 20f, HIGH_SCORE = 2000, MY_BEST_WEAPON_ID = 2, MY_BEST_WEAPON_ID_SCORE_ATTACK = 1, USER_NAME = "Me" }, store);
		Host host = Boot(dir);
		string screen = host.Do("click RankingButton", "wait 2", "screen");
		Assert.Contains("Text_name: Me", screen);
		Assert.Contains("Text_level: 20 days", screen);
		Assert.Contains("RankingLayer/m_myRankText: 2", screen);
		Assert.Contains("m_creatorNameText: Alice", screen);
		Assert.Contains("\"Name\": \"Me\"", File.ReadAllText(Path.Combine(dir, "ncmb.json")));
		// Choosing the second node shows Bob as creator.
		Assert.Contains("m_creatorNameText: Bob", host.Do("click RankingNode(Clone)#2", "screen"));
		// On the weapon tab, ToMyRank shows the saved best weapon, sword 2 (Blade2), with Me as
		// creator.
		screen = host.Do("click m_weaponBtnCanvasGroup", "wait 2", "click ToMyRankButton", "wait 1", "screen");
		Assert.Contains("Text_name: Alice Blade", screen);
		Assert.Contains("m_creatorNameText: Me", screen);
		Assert.Contains("RankingLayer/m_nameText: Blade2", screen);
		// MY_BEST_WEAPON_ID_SCORE_ATTACK 1 makes Blade1 the own entry on the score attack tab.
		screen = host.Do("click m_scoreAttackBtnCanvasGroup", "wait 2", "click RankingNode(Clone)", "screen");
		Assert.Contains("Text_name: Quick Edge", screen);
		Assert.Contains("RankingLayer/m_nameText: Blade1", screen);
		// Each tab shows again what was last chosen on it, with its creator.
		screen = host.Do("click m_weaponBtnCanvasGroup", "wait 1", "screen");
		Assert.Contains("RankingLayer/m_nameText: Blade2", screen);
		Assert.Contains("m_creatorNameText: Me", screen);
		screen = host.Do("click m_scoreBtnCanvasGroup", "wait 1", "screen");
		Assert.Contains("RankingLayer/m_nameText: Bob Blade", screen);
		Assert.Contains("m_creatorNameText: Bob", screen);

		// A record the server lost is sent again whole; a rank past the first page is fetched and shown.
		var crowd = new { HighScore = Enumerable.Range(0, 100).Select(i => new { Name = "P" + i, Days = 30 + i, Score = 100 }).ToArray() };
		// 100 players with days 30 to 129 all beat 20, so Me ranks 101, past the first page; the
		// object id "gone01" matches no record in this store.
		dir = Data(2, new { DAYS = 20f, HIGH_SCORE = 2000, MY_BEST_WEAPON_ID = 2, USER_NAME = "Me", OBJ_ID_USER_DATA = "gone01" }, crowd);
		host = Boot(dir);
		screen = host.Do("click RankingButton", "wait 2", "screen");
		Assert.Contains("RankingLayer/m_myRankText: 101", screen);
		Assert.Contains("\"Name\": \"Me\"", File.ReadAllText(Path.Combine(dir, "ncmb.json")));
		screen = host.Do("click ToMyRankButton", "wait 2", "screen");
		Assert.Contains("RankingLayer/m_nameText: Blade2", screen);
		Assert.Contains("m_creatorNameText: Me", screen);

		// Offline the server can't be reached: the ranking refuses, and the notice and the master data stay unread.
		var offlineStore = new { Version = new[] { new { AddSTARateEndless = 2 } }, HighScore = new[] { new { objectId = "me0001", PassInfo = "MSG=Welcome back" } } };
		// Set before Boot; the finally clears it even when an assertion fails.
		Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
		try
		{
			host = Boot(Data(0, new { OBJ_ID_USER_DATA = "me0001" }, offlineStore));
			screen = host.Do("click m_buttonA", "click RankingButton", "wait 1", "screen");
			Assert.Contains("No connection.", screen);
			Assert.DoesNotContain("RankingLayer", screen);
			Assert.DoesNotContain("Welcome back", host.Do("click m_buttonA", "click NoticeButton", "wait 1", "screen"));
			// The Version record's AddSTARateEndless of 2 is never applied, so the master value
			// stays 1.
			Assert.Equal(1f, Network.s_masterData.addSTARate_endless);
		}
		finally { Environment.SetEnvironmentVariable("GAME_OFFLINE", null); }
	}

	[Fact]
	public void SettingsSaveTheButtonsSideAndTheNameAndTheNoticeGivesGems()
	{
		// PassInfo holds a GEM=300 part and a MSG part joined by @.
		var store = new { HighScore = new object[] { new { objectId = "me0001", Name = "Me", PassInfo = "GEM=300@MSG=Welcome back" } } };
		Host host = Boot(Data(0, new { USER_NAME = "Me", OBJ_ID_USER_DATA = "me0001" }, store));
		// Toggle 0 saves the buttons side as 1; typing Hero saves the name and sets s_userName.
		host.Do("click SettingButton", "wait 1", "click m_toggle_button_0", "click m_editNameButton", "type Hero");
		Assert.Equal(1, SaveLoad.Load<int>(SaveLoad.SAVE_KEY.SETTING_BUTTON_IS_LEFT));
		Assert.Equal("Hero", SaveLoad.Load<string>(SaveLoad.SAVE_KEY.USER_NAME));
		Assert.Equal("Hero", Network.s_userName);
		// An empty name falls back to a default starting with the prefix checked below.
		host.Do("click m_editNameButton", "type");
		Assert.StartsWith("生存者", Network.s_userName);
		// Closing settings while the credits are open leaves the credits up.
		string screen = host.Do("click CreditButton", "click SettingLayer/CloseButton", "wait 1", "screen");
		Assert.Contains("CreditLayer", screen);
		screen = host.Do("click CreditLayer/CloseButton", "wait 1", "click NoticeButton", "wait 1", "screen");
		Assert.DoesNotContain("CreditLayer", screen);
		Assert.Contains("You received 300 gems!", screen);
		Assert.Contains("Welcome back", screen);
		Assert.DoesNotContain("No new notices.", screen);
		Assert.Contains("m_text_gem: 300", screen);
		// In a run the attack button sits at x = -250, matching the saved buttons side.
		host.Do("click m_tochStartBG", "wait 3");
		Assert.Equal(-250, Host.Find<ButtonManager>().transform.parent.Find("m_attackBtnObj").localPosition.x);
	}

	[Fact]
	public void ShopBuysWithGemsRefusesWithoutThemAndMoneyPurchasesComeBackUnpaid()
	{
		// The store gives 2000 gems to start.
		var store = new { HighScore = new object[] { new { objectId = "me0001", Name = "Me", PurchaseInfo = "Video=0@Purchase=0@Gem=2000@ADs=False@Cat=0@" } } };
		Host host = Boot(Data(0, new { USER_NAME = "Me", OBJ_ID_USER_DATA = "me0001" }, store));
		PurchaseManager shop = Host.Find<PurchaseManager>();
		// Tab 1's first goods uses 500 gems, per the message checked.
		string screen = host.Do("click ShopButton", "wait 1", "click Tab_1", "click Goods_1_0/Button", "screen");
		Assert.Contains("使用了500个宝石", screen);
		// Goods_2_0 then leaves 10 purchased stones, one cat and 0 gems: 2000 - 500 - 1500 = 0.
		host.Do("click m_buttonA", "wait 1", "click Tab_2", "click Goods_2_0/Button", "click m_buttonA", "wait 1");
		Assert.Equal(10, shop.GetPurchaseInfo().openStoneNum_purchase);
		Assert.Equal(1, shop.GetPurchaseInfo().cat_num);
		Assert.Equal(0, shop.GetPurchaseInfo().gem_num);
		// With no gems the next purchase shows the not-enough message.
		screen = host.Do("click Goods_2_1/Button", "click m_buttonA", "wait 0.5", "screen");
		Assert.Contains("宝石不够", screen);
		// Money purchases complete without payment: gems stay 0 and ads are not removed.
		host.Do("click m_buttonA", "click Tab_0", "click Goods_0_0/Button", "wait 1", "click Tab_1", "click Goods_1_2/Button", "wait 1");
		Assert.Equal(0, shop.GetPurchaseInfo().gem_num);
		Assert.False(shop.GetPurchaseInfo().deleteADs);
		screen = host.Do("click RestoreButton", "wait 0.5", "screen");
		Assert.Contains("There is nothing to restore.", screen);
		// Clicking obj adds 100 gems, and the info text accepts 29 or 30 so a minute tick during
		// the wait still passes.
		screen = host.Do("click m_buttonA", "click obj", "wait 2", "screen");
		Assert.Contains("m_text_gem: 100", screen);
		Assert.Matches("infotext: 剩余(29|30)分钟", screen);
	}

	[Fact]
	public void ShareHandsTheTextAndACaptureToTheShareSheet()
	{
		string dir = Data(0);
		Host host = Boot(dir);
		// The collection's share prints the text and the capture path, and image.png exists in the
		// data folder; the ranking's share uses the same hashtag.
		string output = host.Do("click SwordButton", "wait 1", "click ShareButton");
		Assert.Contains("[Share] text: Look at my holy sword collection!", output);
		Assert.Contains("#HolySwordCraft", output);
		Assert.Contains("[Share] image: " + Path.Combine(dir, "image.png"), output);
		Assert.True(File.Exists(Path.Combine(dir, "image.png")));
		Assert.Contains("#HolySwordCraft", host.Do("click WeaponListLayer/CloseButton", "wait 1", "click RankingButton", "wait 2", "click ShareButton"));
	}

	[Fact]
	public void BestiaryCardsOfFoundEnemiesEnlargeAndShrinkAndTheListOpensAgainAfterAMenu()
	{
		Host host = Boot(Data(0, new { ENEMY_FIND_LIST = "[2]" }));
		Assert.Contains("Card_WOLF/Text_swordInfo: 未討伐", host.Do("screen"));
		// Index 2 of m_enemyDoneList is the wolf's card, marked found by ENEMY_FIND_LIST [2].
		Transform card = Host.Find<OpeningEnemyList>().m_enemyDoneList[2].transform;
		// One click scales the card to 3, a second back to 1; closing the list while it is
		// enlarged also resets it to 1.
		host.Do("click Card_WOLF", "wait 0.5");
		Assert.Equal(3f, card.localScale.x, 2);
		host.Do("click Card_WOLF", "wait 0.5");
		Assert.Equal(1f, card.localScale.x, 2);
		host.Do("click Card_WOLF", "wait 0.5", "click EnemyCardList/CloseButton", "wait 0.5");
		Assert.Equal(1f, card.localScale.x, 2);

		// Opening another menu from the bestiary closes it, and its button opens it again.
		host.Do("click EnemyListButton", "click SwordButton", "wait 1", "click WeaponListLayer/CloseButton", "wait 1");
		Assert.DoesNotContain("Card_WOLF", host.Do("screen"));
		Assert.Contains("Card_WOLF", host.Do("click EnemyListButton", "screen"));
	}

	[Fact]
	public void BackKeyClosesTheTopLayerAsksToQuitAndInARunAsksToGoHome()
	{
		Host host = Boot(Data(0));
		// Escape closes settings without leaving the game paused; in a run it asks to return to
		// the title, at the title it asks to quit, and confirming ends the host.
		string screen = host.Do("click SettingButton", "wait 1", "key Escape", "wait 1", "screen");
		Assert.DoesNotContain("SettingLayer", screen);
		Assert.False(GameCommonManager.GetInstance().IsGamePause());
		screen = host.Do("click m_tochStartBG", "wait 3", "key Escape", "screen");
		Assert.Contains("Return to the title?", screen);
		screen = host.Do("click m_buttonA", "wait 3", "screen");
		Assert.Contains("=== screen: TITLE", screen);
		Assert.Contains("Quit the game?", host.Do("key Escape", "screen"));
		host.Do("click m_buttonA");
		Assert.True(host.Ended);
	}

	[Fact]
	public void InGameSettingsSaveAndALanguageChangeReloadsTheScene()
	{
		Host host = Boot(Data(0));
		host.Do("click m_tochStartBG", "wait 4", "click SettingInGameButton", "wait 1", "slide m_BGM_slider 0.2");
		// A slider value of 0.2 plays at 0.06 on the second AudioSource, a factor of 0.3 between
		// them.
		Assert.Equal(0.06f, Host.Find<AudioManager>().GetComponents<AudioSource>()[1].volume, 3);
		host.Do("click m_controllToglleList_0", "click m_mergeToglleList_2", "click SettingInGameLayer/CloseButton", "wait 1");
		Assert.Equal(0.2f, SaveLoad.Load<float>(SaveLoad.SAVE_KEY.VOLUME_BGM), 3);
		// Merge toggle 2 is saved as bit 3, the value 8.
		Assert.Equal(1 << 3, SaveLoad.Load<int>(SaveLoad.SAVE_KEY.ALL_MERGE_SETTING));
		Assert.Equal(-250, Host.Find<ButtonManager>().transform.parent.Find("m_attackBtnObj").localPosition.x);

		host = Boot(Data(0));
		GameCommonManager before = GameCommonManager.GetInstance();
		// Language toggle 0 switches to Japanese; confirming reloads the scene with a new
		// GameCommonManager.
		string screen = host.Do("click SettingInGameButton", "wait 1", "click m_langToggleList_0", "click SettingInGameLayer/CloseButton", "wait 1", "screen");
		Assert.Contains("言語を変更しました。", screen);
		host.Do("click m_buttonA", "wait 2");
		Assert.NotSame(before, GameCommonManager.GetInstance());
		Assert.Equal(LoadCSV.LOCALIZE_TYPE.JAPANESE, GameCommonManager.s_settedLang);
		Assert.Contains("ゲームを終了しますか？", host.Do("key Escape", "screen"));
	}

	[Fact]
	public void GodButtonRunsTheRouletteOverTheEquippedWeapon()
	{
		Host host = Boot(Data(0));
		// The god button over the equipped sword starts the roulette; stopping picks m_decideIdx
		// of 0 or more and hides the stop button.
		string screen = host.Do("click m_tochStartBG", "wait 3", "tap DebugManager.OnClick_weapon_sword", "wait 1",
			"tap ButtonManager.OnClick_god", "wait 1", "screen");
		Assert.Contains("m_cellTexts_0: Attack", screen);
		Assert.Contains("[m_stopButton]", screen);
		screen = host.Do("click m_stopButton", "wait 4", "screen");
		Assert.True(Host.Find<Roulette>().m_decideIdx >= 0);
		Assert.DoesNotContain("[m_stopButton]", screen);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void DebugButtonsActAndTheScreenshotKeysWritePngs()
	{
		string dir = Data(0);
		// Applies only to this boot; the finally clears it again.
		Environment.SetEnvironmentVariable("GAME_SCREEN", "1920x1080");
		Host host;
		try { host = Boot(dir); }
		finally { Environment.SetEnvironmentVariable("GAME_SCREEN", null); }
		host.Do("click m_tochStartBG", "wait 3");
		GameCommonManager gcm = GameCommonManager.GetInstance();
		int items = UnityEngine.Object.FindObjectsOfType<Item>().Length;
		uint time = gcm.m_passTime;
		// Pop adds at least 12 items, addAge moves m_passTime ahead by at least 10, and the spear
		// ends up held by the player.
		host.Do("tap DebugManager.OnClick_pop", "tap DebugManager.OnClick_addAge", "tap DebugManager.OnClick_weapon_spear", "wait 1");
		Assert.True(UnityEngine.Object.FindObjectsOfType<Item>().Length >= items + 12);
		Assert.True(gcm.m_passTime >= time + 10);
		Assert.Equal(Item.TYPE_WEAPON.SPEAR_001, gcm.GetPlayer().GetComponentInChildren<Item>().m_weaponType);
		Assert.Contains("EndingLayer", host.Do("tap DebugManager.OnClick_ending1", "wait 2", "screen"));

		// Pict/ScreenShot two levels above dataPath; it is emptied first, so any png found
		// afterwards came from these keys.
		string shots = Path.Combine(Application.dataPath, "..", "..", "Pict", "ScreenShot");
		foreach (string f in Directory.GetFiles(shots)) File.Delete(f);
		// LeftShift+S and LeftShift+G must write pngs both into the data folder and into that
		// folder.
		host.Do("key LeftShift+S", "key LeftShift+G", "wait 1");
		Assert.NotEmpty(Directory.GetFiles(dir, "*.png"));
		Assert.NotEmpty(Directory.GetFiles(shots, "*.png"));
	}
}
