/*
 * Checks the title screen after a fresh boot. The consent popup shows first. Declining leads
 * through a second popup and back to it without saving agreement. Accepting stores the flag and
 * opens the setting layer.
 */
using Xunit;

public class TitleTests
{
	[Fact]
	public void BootShowsTheTitleWithTheConsentPopup()
	{
		Host host = Play.Boot();
		string screen = host.Do("wait 3", "screen");
		Assert.Contains("OpeningLayer", screen);
		Assert.Contains("Do you agree?", screen);
		Assert.Contains("Card_TREX/Text_enemyName: ???", screen);
		Assert.Empty(host.Errors);
	}

	[Fact]
	public void DecliningConsentShowsTheSecondPopupThatLeadsBackAndAcceptingSavesItAndOpensTheNameSetting()
	{
		Host host = Play.Boot();
		string screen = host.Do("wait 1", "click AgreementPopup/m_buttonB", "wait 1", "screen");
		Assert.Contains("AgreementPopup2", screen);
		screen = host.Do("click AgreementPopup2/m_buttonA", "wait 1", "screen");
		Assert.Contains("Do you agree?", screen);
		// Read from the new data folder that Boot set up, so declining has stored no agreement.
		Assert.False(SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.IS_NETWORK_AGREE));

		screen = host.Do("click AgreementPopup/m_buttonA", "wait 1", "screen");
		Assert.True(SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.IS_NETWORK_AGREE));
		Assert.Contains("SettingLayer", screen);
		Assert.DoesNotContain("Do you agree?", screen);
	}
}
