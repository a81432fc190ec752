using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveLoadTests
{
	public SaveLoadTests()
	{
		Play.NewDataDir();
		// A test that played before leaves the sword list and the bestiary in memory.
		SaveLoad.LoadDictionaryData();
	}

	[Fact]
	public void ValuesAndListsRoundTrip()
	{
		Assert.Equal(0, SaveLoad.Load<int>(SaveLoad.SAVE_KEY.HIGH_SCORE));
		Assert.False(SaveLoad.IsExistKey(SaveLoad.SAVE_KEY.USER_NAME));
		SaveLoad.Save(SaveLoad.SAVE_KEY.USER_NAME, "Taro");
		SaveLoad.Save(SaveLoad.SAVE_KEY.IS_NETWORK_AGREE, true);
		SaveLoad.Save(SaveLoad.SAVE_KEY.VOLUME_BGM, 0.25f);
		SaveLoad.Save(SaveLoad.SAVE_KEY.OBJ_ID_USER_DATA, uint.MaxValue);
		SaveLoad.SaveList(SaveLoad.SAVE_KEY.ENEMY_FIND_LIST, new List<int> { 3, 1, 2 });

		Assert.Equal("Taro", SaveLoad.Load<string>(SaveLoad.SAVE_KEY.USER_NAME));
		Assert.True(SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.IS_NETWORK_AGREE));
		Assert.Equal(0.25f, SaveLoad.Load<float>(SaveLoad.SAVE_KEY.VOLUME_BGM));
		Assert.Equal(uint.MaxValue, SaveLoad.Load<uint>(SaveLoad.SAVE_KEY.OBJ_ID_USER_DATA));
		Assert.Equal(new List<int> { 3, 1, 2 }, SaveLoad.LoadList<int>(SaveLoad.SAVE_KEY.ENEMY_FIND_LIST));
	}

	[Fact]
	public void HighScoreIsSavedOnlyOnANewBest()
	{
		Assert.True(SaveLoad.SaveHighScoreIf(500, 0));
		Assert.False(SaveLoad.SaveHighScoreIf(500, 0));
		Assert.False(SaveLoad.SaveHighScoreIf(100, 0));
		Assert.True(SaveLoad.SaveHighScoreIf(501, 0));
		Assert.Equal(501, SaveLoad.Load<int>(SaveLoad.SAVE_KEY.HIGH_SCORE));
	}

	[Fact]
	public void HolySwordRecordReadsBack()
	{
		Item sword = new Item();
		sword.Init();
		sword.Setup(Item.TYPE_ITEM.WEAPON, Item.TYPE_WEAPON.SWORD_HOLY_001);
		sword.m_name = "Dawn";
		sword.m_level = 3;
		sword.m_swordExplainText = "A sword of the sea";

		string record = SaveLoad.CreateWeaponInfoStr(sword);
		Assert.Equal("Dawn", SaveLoad.GetWeaponInfo(record, SaveLoad.WEAPON_STR_KEY.NAME));
		Item copy = SaveLoad.CreateItemInfo(record);
		Assert.Equal("Dawn", copy.m_name);
		Assert.Equal(3, copy.m_level);
		Assert.Equal(Item.TYPE_WEAPON.SWORD_HOLY_001, copy.m_weaponType);
		Assert.Equal("A sword of the sea", copy.m_swordExplainText);
		Assert.Equal(sword.GetPotentialDic(), copy.GetPotentialDic());

		int id = SaveLoad.SaveWeaponInfo(sword, 1);
		Assert.Equal("Dawn", SaveLoad.GetWeaponInfo(id, SaveLoad.WEAPON_STR_KEY.NAME));
		Assert.Equal(1, SaveLoad.CalcWeaponNum());
	}
}
