/*
 * SearchText finds a row by its level and returns the text for the language asked; an unknown
 * level gives an empty string, and an emptied language cell falls back to the English text.
 */
using Xunit;

public class LoadCsvTests
{
	[Fact]
	public void WordTableGivesEachLanguageAndFallsBack()
	{
		var table = new LoadCSV("table/word_table");
		string ja = table.SearchText(59, 0, LoadCSV.LOCALIZE_TYPE.JAPANESE);
		string en = table.SearchText(59, 0, LoadCSV.LOCALIZE_TYPE.ENGLISH);
		Assert.Equal("オフライン", ja);
		Assert.Equal("Offline", en);
		Assert.Equal(string.Empty, table.SearchText(9999, 0, LoadCSV.LOCALIZE_TYPE.CHINESE));

		table.m_columnInfoList.Find(c => c.level == 59).text[(int)LoadCSV.LOCALIZE_TYPE.CHINESE] = string.Empty;
		Assert.Equal(en, table.SearchText(59, 0, LoadCSV.LOCALIZE_TYPE.CHINESE));
	}
}
