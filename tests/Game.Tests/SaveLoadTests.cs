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
	public void HighScoreIsSavedOnlyOnANewBest()
	{
		Assert.True(SaveLoad.SaveHighScoreIf(500, 0));
		Assert.False(SaveLoad.SaveHighScoreIf(500, 0));
		Assert.False(SaveLoad.SaveHighScoreIf(100, 0));
		Assert.True(SaveLoad.SaveHighScoreIf(501, 0));
		Assert.Equal(501, SaveLoad.Load<int>(SaveLoad.SAVE_KEY.HIGH_SCORE));
	}
}
