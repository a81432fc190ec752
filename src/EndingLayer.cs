/*
 * Plays an ending sequence. ShowLayer or ShowLayerNoneBG clears the main text, switches the
 * background music and starts ShowLayerCol on GameCommonManager's coroutine runner. The coroutine
 * waits while another ending is showing, can load the ending image, waits 3.5 seconds, fades the
 * text in and passes the localized ending text to TextScript. When TextScript calls back, the
 * layer returns home, offers a continue popup or does neither, and then clears m_isShowLayer.
 * Close does nothing while the text script's m_cannotEndFlg is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using UnityEngine.Events;

public class EndingLayer : MonoBehaviour
{
	[SerializeField]
	private Text m_mainText;
	[SerializeField]
	private Text m_pageText;
	[SerializeField]
	public Button m_skipButton;
	[SerializeField]
	private TextScript m_textScript;
	[SerializeField]
	private Image m_endingImage;
	[SerializeField]
	private Image m_imageBG;

	public bool m_isShowLayer = false;

	public void Init(){
	}

	private void ClearUIInfo(){
		m_mainText.text = string.Empty;
		// Alpha starts at zero so the text stays hidden until the DOTween fade in ShowLayerCol
		// raises it to 1.
		m_mainText.color = new Color(m_mainText.color.r,m_mainText.color.g,m_mainText.color.b,0);
	}

	public void ShowLayer(int _endingID)
	{
		GameUtility.DestroyAllPopup();
		ClearUIInfo ();

		AudioManager.ID_BGM bgm = AudioManager.ID_BGM.BGM10;
		GameCommonManager.GetInstance().m_audioManager.PlayBGMwithFadeOut(bgm, 0.5f, 0.3f);
		// Ending 4 skips the continue popup and takes the return-home path. Any other ID uses the
		// defaults: background on, continue popup, no return home.
		if(_endingID == 4)
		{
			GameCommonManager.GetInstance().StartCoroutine(ShowLayerCol(_endingID, true, false, true));
		}
		else
		{
			GameCommonManager.GetInstance().StartCoroutine(ShowLayerCol(_endingID, true));
		}
	}
	private IEnumerator ShowLayerCol(int _endingID, bool _isBGon = true, bool _showContinuePopup = true, bool _backHome = false)
	{
		// Runs one ending at a time: a second call waits here until the previous ending's text
		// callback resets the flag.
		while(m_isShowLayer)
		{
			yield return null;
		}
		m_isShowLayer = true;
		if(_isBGon)
		{
			// For example, ID 4 gives "Texture/ending/ending04", while ID 12 gives "ending012".
			string texturePath = "Texture/ending/ending0" + _endingID.ToString();

			Texture2D nextBG = GameCommonManager.GetInstance().m_resManager.GetResource<Texture2D>(texturePath);
			GameUtility.ChangeTexture(m_endingImage, nextBG);
		}
		m_endingImage.gameObject.SetActive(_isBGon);
		m_imageBG.gameObject.SetActive(_isBGon);

		yield return new WaitForSeconds(3.5f); // 3.5秒後にエンディングtextを表示

		DOTween.ToAlpha (
			()  => m_mainText.color,
			color => m_mainText.color = color,
			1f, 1f);

		// The callback is set before StartTalk. If both flags are set, _backHome wins. The flag is
		// only reset here, so if the callback never fires, every later call stays waiting.
		m_textScript.SetCallBack(() => {
			if(_backHome)
			{
				ShowEndGamePopup();
			}
			else if(_showContinuePopup)
			{
				ShowContinueGamePopup();
			}
			m_isShowLayer = false;
		});

		string showStr = GameCommonManager.GetInstance().m_textLoader_ending.SearchText(_endingID, 0, GameCommonManager.s_settedLang);
		// A null result is replaced with an empty string so StartTalk always receives a string.
		if (string.IsNullOrEmpty(showStr))
		{
			showStr = string.Empty;
		}

		m_textScript.SetTextFieldSize(TextScript.NUM_LINES_ENDING, TextScript.NUM_ONE_LENGTH_ENDING);
		m_textScript.StartTalk(showStr, false);


		yield break;
	}

	public void ShowLayerNoneBG()
	{
		ClearUIInfo ();

		GameCommonManager.GetInstance().m_audioManager.PlayBGMwithFadeOut(AudioManager.ID_BGM.BGM5, 0.5f, 0.3f);
		// Ending 3 with no background and no popup, so its callback only clears m_isShowLayer.
		GameCommonManager.GetInstance().StartCoroutine(ShowLayerCol(3, false, false, false));
	}

	private void ShowContinueGamePopup()
	{
		const bool isMaskBG = false;
		// The first action continues play: it closes, resumes, moves a BOSS scene back to GAME and
		// plays the day music. The second action ends the run and returns home, the same as
		// ShowEndGamePopup.
		GameUtility.ShowPopup(GameUtility.SearchNormalText(95), string.Empty, new UnityAction(() =>
		{
			Close();
			GameCommonManager.GetInstance().Resume();

			if(GameCommonManager.GetInstance().m_nowScene == GameCommonManager.NOW_SCENE.BOSS)
			{
				GameCommonManager.GetInstance().m_nowScene = GameCommonManager.NOW_SCENE.GAME;
			}
			GameCommonManager.GetInstance().PlayBGMbyDay(AudioManager.ID_BGM.BGM7);
		}), new UnityAction(() =>
		{
			GameCommonManager.GetInstance().GameOverByClear();
			Close();
			GameCommonManager.GetInstance().m_gameOverLayer.GetComponent<GameOverScene>().OnClick_home();
			GameCommonManager.GetInstance().m_audioManager.PlayBGM(AudioManager.ID_BGM.BGM1, 1.0f, 0.3f);
		}), isMaskBG);
	}

	private void ShowEndGamePopup()
	{
		GameCommonManager.GetInstance().GameOverByClear();
		Close();
		GameCommonManager.GetInstance().m_gameOverLayer.GetComponent<GameOverScene>().OnClick_home();
		GameCommonManager.GetInstance().m_audioManager.PlayBGM(AudioManager.ID_BGM.BGM1, 1.0f, 0.3f);
	}

	public void Close()
	{
		if(m_textScript.m_cannotEndFlg)
		{
			return;
		}

		GameUtility.Shun(gameObject, 0.2f, 0f, true);
		GameUtility.CloseBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000, true);
	}
}
