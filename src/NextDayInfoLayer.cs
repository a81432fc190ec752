/*
 * Runs the end-of-day transition. ShowLayer clears the layer, awaits ChangeDayDataCol to autosave,
 * advance the day and rebuild islands, enemies and items, then awaits ShowLayerCol. ShowLayerCol
 * fills the equipped-weapon panel, counts toward an interstitial ad, drains stamina, rolls the day
 * number and starts the diary text. TextScript's end callback then calls Close, which either kills
 * the player on an empty stamina gauge, starts an ending, or adds the day effect and replays BGM.
 * All steps share state through the GameCommonManager singleton and two re-entry flags.
 */
using com.norriria.gameworks;
using DG.Tweening;
using Stores;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class NextDayInfoLayer : MonoBehaviour
{
	[SerializeField]
	private ItemUIInfo m_itemUIInfo;

	[SerializeField]
	private Text m_swordExplainText;

	[SerializeField]
	private Text m_mainText;

	[SerializeField]
	private Text m_pageText;

	[SerializeField]
	private Slider m_staSlider;

	[SerializeField]
	private TextRoll textRoll;

	[SerializeField]
	public Button m_skipButton;

	[SerializeField]
	private TextScript m_textScript;

	[SerializeField]
	private Text m_saveDoneText;

	/// <summary>
	/// True from the start of ShowLayerCol's body until just after StartTalk, which covers its
	/// one-second wait.
	/// </summary>
	private bool m_isShowLayer;

	/// <summary>
	/// True while ChangeDayDataCol runs, including across the autosave and the island and enemy
	/// rebuild yields.
	/// </summary>
	private bool m_isChangeDay;

	/// <summary>
	/// Only prepares the TextRoll that ShowLayerCol later starts with the day number.
	/// </summary>
	public void Init()
	{
		this.textRoll.Init();
	}

	/// <summary>
	/// Fills the weapon panel only when an item is equipped. The holy marks, particle and sword
	/// text turn on only for SWORD_HOLY_001 with a non-negative holy index. Otherwise they stay as
	/// ClearUIInfo left them, hidden and empty.
	/// </summary>
	private void SetInfo()
	{
		CharaBase player = GameCommonManager.GetInstance().GetPlayer();
		Item playerEquipItem = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
		if (!object.ReferenceEquals(null, playerEquipItem))
		{
			this.m_itemUIInfo.m_objects[0].SetActive(true);
			GameUtility.UpdateItemTexAndName(gameObject, playerEquipItem, this.m_itemUIInfo.m_itemNameText, this.m_itemUIInfo.m_lvText, this.m_itemUIInfo.m_image, false);
			this.m_itemUIInfo.m_potentialText.text = playerEquipItem.GetPotentialText(true,false,false);
			this.m_itemUIInfo.m_weaponTotalScore.text = playerEquipItem.GetTotalScore().ToString();

			playerEquipItem.CheckHoly();
			int num = playerEquipItem.CheckHolyIdxWithoutZero(true);
			if (0 <= num && playerEquipItem.m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001)
			{
				this.m_itemUIInfo.ActiveHolyRateMark(num);
				this.m_itemUIInfo.m_holyTitleMark.SetActive(true);
				this.m_itemUIInfo.m_particle.SetActive(true);
				this.m_swordExplainText.text = playerEquipItem.m_swordExplainText;
			}
		}
		// The slider starts at the current STA percentage, which is the starting point for the
		// tween in ShowLayerCol.
		this.m_staSlider.value = player.status.GetSTAPer();
		this.m_mainText.text = string.Empty;
	}

	/// <summary>
	/// Resets the panel to an empty, hidden state. The main text keeps its RGB but gets alpha 0, so
	/// the later ToAlpha tween fades it in from invisible.
	/// </summary>
	private void ClearUIInfo()
	{
		this.m_itemUIInfo.m_itemNameText.text = string.Empty;
		this.m_itemUIInfo.m_lvText.text = string.Empty;
		this.m_itemUIInfo.m_image.gameObject.SetActive(false);
		this.m_itemUIInfo.m_potentialTextValue.text = string.Empty;
		this.m_itemUIInfo.m_potentialText.text = string.Empty;
		this.m_itemUIInfo.m_weaponTotalScore.text = string.Empty;

		this.m_itemUIInfo.m_holyTitleMark.SetActive(false);
		this.m_swordExplainText.text = string.Empty;

		this.m_mainText.text = string.Empty;
		this.m_itemUIInfo.m_objects[0].SetActive(false);
		this.m_itemUIInfo.m_particle.SetActive(false);
		this.m_mainText.color = new Color(this.m_mainText.color.r, this.m_mainText.color.g, this.m_mainText.color.b, 0f);
	}

	/// <summary>
	/// The two FadeOutInImage calls on the front block background use true and then false. The
	/// layer is cleared and the whole day rebuilt between them. _save only decides whether
	/// ChangeDayDataCol autosaves. Both inner coroutines run on GameCommonManager, not on this
	/// object.
	/// </summary>
	public IEnumerator ShowLayer(bool _save = true)
	{
		GameCommonManager.GetInstance().m_audioManager.PlayBGMwithFadeOut(AudioManager.ID_BGM.BGM5, 0.5f);

		GameUtility.FadeOutInImage(
			GameCommonManager.GetInstance().GetBlockBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000),
			1f,
			true
		);

		yield return new WaitForSeconds(1f);

		GameUtility.Boyon(gameObject, 0f, 1f, 1f);
		ClearUIInfo();

		yield return GameCommonManager.GetInstance().StartCoroutine(ChangeDayDataCol(_save));
		
		GameUtility.FadeOutInImage(
			GameCommonManager.GetInstance().GetBlockBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000),
			1, false
		);
		
		Image image = GameCommonManager.GetInstance().GetBlockBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000).GetComponent<Image>();
		// Only the alpha of the BLOCK_BG_2000 image changes, to 0.6. Close later passes the same
		// background to CloseBlackBG.
		image.color = new Color(image.color.r, image.color.g, image.color.b, 0.6f);
		
		yield return GameCommonManager.GetInstance().StartCoroutine(this.ShowLayerCol());

		yield break;
	}

	private IEnumerator ShowLayerCol()
	{
		// As in ChangeDayDataCol, a running layer only costs one frame here, and the body still runs again.
		if (m_isShowLayer) yield return null;
		m_isShowLayer = true;

		Debug.Log("pass Day = " + GameCommonManager.GetInstance().m_passDay);
		SetInfo();

		//インターステイシャル広告非表示でも切り変わった数をここでカウント
		GameAdManager.inst_count++;

        if (GameAdManager.inst_count >= GameAdManager.InstCounter && SingletonMono<GameAdManager>.Instance.CheckInterstitialTime())
        {
			SingletonMono<GameAdManager>.Instance.ShowInterstitial();
			GameAdManager.inst_count = 0;
		}

		Debug.Log("setted main text = " + m_mainText.text);

		PlayerController playerCon = GameCommonManager.GetInstance().GetPlayer().GetComponent<PlayerController>();
		// SubSTA gets -0.1. The slider then tweens over 1s from the SetInfo value to the STA gauge
		// rate, which is read after that call.
		float subValue = -0.1f;

		playerCon.SubSTA(subValue);
		DOTween.To(() => m_staSlider.value, (float num) => m_staSlider.value = num, GameCommonManager.GetInstance().m_gageManager.GetSTAGage().GetGageRate(), 1f);
		GameUtility.ShowPopupNoneBtnAtConstPos(3, GameUtility.SearchNormalText(78), 3f);
		// While this flag is set, Close returns at once. The sequence's 1s delay clears it, so the
		// diary cannot close during its first second.
		m_textScript.m_cannotEndFlg = true;
		Sequence seq = DOTween.Sequence();
		seq.AppendCallback(() => m_textScript.m_cannotEndFlg = false).SetDelay(1f);

		textRoll.StartRoll(1.5f, GameCommonManager.GetInstance().m_passDay);

		GameCommonManager.GetInstance().m_audioManager.PlaySE(
			GameCommonManager.GetInstance().GetMainCamera().transform.position,
			AudioManager.ID_SE.TOKEI, 1.4f, 0.5f
		);
		
		yield return new WaitForSeconds(1f);

		// After the one-second wait, the main text fades from alpha 0 to 1 over 1s.
		DOTween.ToAlpha(() => m_mainText.color, (color) => m_mainText.color = color, 1f, 1f);

		// Close is run when every line of talk has ended. It still does nothing if m_cannotEndFlg
		// is set.
		m_textScript.SetCallBack(
			() => {
				Debug.Log("会話テキスト全終わり");
				Close();
			}
		);

		//日記表示
		string showStr = string.Empty;

		if(GameCommonManager.s_gameMode == GameCommonManager.GAME_MODE.DAYS_LIMIT)
        {
			StringBuilder sb = new StringBuilder();
			// passDay was already incremented in ChangeDayDataCol, so passDay - 1 is the day just
			// finished: after the increment to 5, the format gets 4.
			sb.AppendFormat(GameUtility.SearchNormalText(110), GameCommonManager.GetInstance().m_passDay - 1);
			sb.Append("\n\n");
			sb.AppendFormat(GameUtility.SearchNormalText(111));

			var nowScore = SaveLoad.GetTotalPoint(GameCommonManager.GetInstance().m_weaponScoreWeaponID);
			sb.Append(nowScore.ToString());

			var bestWeaponID = SaveLoad.Load<int>(SaveLoad.SAVE_KEY.MY_BEST_WEAPON_ID_SCORE_ATTACK);
			// The best-score line is added only when a nonzero best weapon ID has been saved.
			if (0 != bestWeaponID)
			{
				sb.Append("\n");
				sb.AppendFormat(GameUtility.SearchNormalText(112));

				var bestScore = SaveLoad.GetTotalPoint(bestWeaponID);
				sb.Append(bestScore.ToString());
			}
			showStr = sb.ToString();
		}
        else if (EndingFlgManager.m_isShowEnding)
        {
			// A single full-width space is passed, so an ending run still starts a talk with
			// visible content.
			showStr = "　";
		}
		else
		{
			// typeID is 0 before day 9. From day 9 it is 1 when the sword-level ending judges
			// TRUE, else 2. For example, passDay 8 gives 0, and passDay 9 gives 1 or 2.
			int typeID = 0;
            if (GameCommonManager.GetInstance().m_passDay >= 9)
            {
                if (EndingFlgManager.JudgeEndingSwordLevel(0) == EndingFlgManager.ENDING_PATTERN.TRUE)
                {
					typeID = 1;
				}
                else
                {
					typeID = 2;
                }
            }
			showStr = GameCommonManager.GetInstance().m_textLoader.SearchText(GameCommonManager.GetInstance().m_passDay, typeID, GameCommonManager.s_settedLang);
		}

		// A null result from the text loader becomes an empty string before StartTalk.
		if (string.IsNullOrEmpty(showStr)) showStr = "";

		if (GameCommonManager.s_gameMode == GameCommonManager.GAME_MODE.DAYS_LIMIT)
		{
			m_textScript.SetTextFieldSize(TextScript.NUM_LINES_DIARY_SCOREATTACK, TextScript.NUM_ONE_LENGTH_DIARY_SCOREATTACK);
		}
		else
		{
			m_textScript.SetTextFieldSize(TextScript.NUM_LINES_DIARY, TextScript.NUM_ONE_LENGTH_DIARY);
		}
		m_textScript.StartTalk(showStr);

		// Cleared right after StartTalk, long before the talk ends.
		m_isShowLayer = false;
		yield break;
	}

	/// <summary>
	/// In DAYS_LIMIT, once passDay reaches MAX_DAY_SCORE_ATTACK, the item button group is hidden.
	/// The branch then depends on the STA gauge rate read after the drain in ShowLayerCol: zero or
	/// below means death from GASHI_NIGHT, otherwise daylight resets and an ending is checked.
	/// </summary>
	public void Close()
	{
		if (m_textScript.m_cannotEndFlg) return;

		// Hides the save message, which stays visible from the autosave until here.
		m_saveDoneText.gameObject.SetActive(false);
		if (GameCommonManager.s_gameMode == GameCommonManager.GAME_MODE.DAYS_LIMIT && 
			GameCommonManager.MAX_DAY_SCORE_ATTACK <= GameCommonManager.GetInstance().m_passDay)
        {
			GameCommonManager.GetInstance().GetButtonManager().m_itemButtonGroup.gameObject.SetActive(false);
		}
		GameUtility.Shun(gameObject, 0.2f, 0f, true);
		
		GameUtility.CloseBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000, true);
	
		var rate = GameCommonManager.GetInstance().m_gageManager.GetSTAGage().GetGageRate();
		if (rate <= 0f)
		{
			GameCommonManager.GetInstance().GetPlayer().Die();
			GameCommonManager.GetInstance().Resume();
			GameCommonManager.GetInstance().GetButtonManager().DeactiveHomeButtons();
			GameCommonManager.GetInstance().GetBlockBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_1000).SetActive(false);
			GameCommonManager.GetInstance().m_deathReason = GameCommonManager.DEATH_REASON.GASHI_NIGHT;
		}
        else
        {
			GameCommonManager.GetInstance().ResetDayLight();

			Debug.Log("エンディングチェック");
			//エンディング開始フラグが立ってたらエンディング
			EndingFlgManager.ENDING_PATTERN endingID = EndingFlgManager.JudgeEnding(0);
			if (endingID != EndingFlgManager.ENDING_PATTERN.NONE)
			{
				// endingID is captured by the closure. The home is exited first, then after 1s the
				// jump is reset and the ending starts.
				var seq = DOTween.Sequence();
				seq.AppendCallback(() => GameCommonManager.GetInstance().m_homeManager.ExitHome());
				seq.AppendInterval(1f);
				seq.AppendCallback(() =>
				{
					GameCommonManager.GetInstance().GetPlayer().ResetJump();
					GameCommonManager.GetInstance().m_endingManager.StartEnding(endingID);
				});
			}
            else
            {
				GameCommonManager.GetInstance().AddDayEffect();

				//BGM鳴らし直す
				GameCommonManager.GetInstance().PlayBGMbyDay(AudioManager.ID_BGM.NUM);
			}
		}
	}

	/// <summary>
	/// Resources.UnloadUnusedAssets is called without being awaited. The autosave finishes before
	/// passDay++, so the saved data holds the day before the increment.
	/// </summary>
	public IEnumerator ChangeDayDataCol(bool _save = true)
	{
		if (m_isChangeDay) yield return null;
		m_isChangeDay = true;

		Resources.UnloadUnusedAssets();

		//オートセーブ
		if (_save == true)
		{
			Debug.Log("オートセーブ開始");

			// Text 113 shows while SaveHalfwayData runs, then text 114 replaces it.
			m_saveDoneText.text = GameUtility.SearchNormalText(113);
			m_saveDoneText.gameObject.SetActive(true);

			yield return HalfwaySaveManager.SaveHalfwayData();

			Debug.Log("オートセーブ完了");
			m_saveDoneText.text = GameUtility.SearchNormalText(114);
		}

		GameCommonManager.GetInstance().m_passDay++;
        if (GameCommonManager.s_gameMode == GameCommonManager.GAME_MODE.DAYS_LIMIT)
        {
			// The monster level is truncated. With passDay 10 it is 7 in DAYS_LIMIT and 10 / 2 = 5
			// otherwise.
			GameCommonManager.GetInstance().m_enemyPopManager.m_monster_field_level = (int)(GameCommonManager.GetInstance().m_passDay * 0.72f);
		}
        else
        {
			GameCommonManager.GetInstance().m_enemyPopManager.m_monster_field_level = GameCommonManager.GetInstance().m_passDay / 2;
		}
		
		GameCommonManager.GetInstance().m_homeManager.m_canSleep = false;

		//島の敵とアイテムを消して再配置
		foreach (Island island in GameCommonManager.GetInstance().m_islandManager.m_createIslandList)
		{
			GameCommonManager.GetInstance().m_ItemPopManager.DeleteIslandAllItems(island.m_islandInfo.m_isLandID);
		}
		GameCommonManager.GetInstance().m_islandManager.DestroyAllIsland();
		GameCommonManager.GetInstance().m_enemyManager.ClearAllEnemy();
		// New islands are awaited before enemies are popped, and enemies before items.
		yield return GameCommonManager.GetInstance().m_islandManager.CreateIslandByRand();
		yield return GameCommonManager.GetInstance().m_enemyPopManager.PopAllEnemyCol();
		GameCommonManager.GetInstance().m_ItemPopManager.PopAllItems();
		
		GameCommonManager.GetInstance().m_miniWorldMap.UpdateIslandInfoSymple(GameCommonManager.GetInstance().GetPlayer().GetCharaStatus().IslandID);
		GameCommonManager.GetInstance().m_miniWorldMap.UpdateIslandArrowIcon(OpeningScene.IDX_START_ISLAND);
		//日替わり処理
		GameCommonManager.GetInstance().m_text_age.text = GameCommonManager.GetInstance().m_passDay.ToString();
		// Fatigue drops by 999 and the tired gauge is set to 0. Its red flash stops only when the
		// gauge manager no longer needs one.
		GameCommonManager.GetInstance().GetPlayer().status.AddTired(-999f);
		GameCommonManager.GetInstance().m_gageManager.GetTiredGage().SetGageRate(0f);
		if (!GameCommonManager.GetInstance().m_gageManager.IsNeedRedFlash())
		{
			GameCommonManager.GetInstance().m_gageManager.GetTiredGage().StopRedImageFlash();
		}

		m_isChangeDay = false;
		yield break;
	}
}
