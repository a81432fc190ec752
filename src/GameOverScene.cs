using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ゲームオーバー（リザルト）画面
/// </summary>
public class GameOverScene : MonoBehaviour
{
	/// <summary> Weapon total at or above which a new best asks for a review on the way home. </summary>
	private const int REVIEW_WEAPON_SCORE = 50;

	[SerializeField]
	private Text m_daysText;				//生き残った日数
	[SerializeField]
	private Text m_scoreText;				//スコア
	[SerializeField]
	private Text m_weaponScoreText;			//装備のトータルスコア
	[SerializeField]
	private Text m_deathReasonText;			//死因
	[SerializeField]
	private GameObject m_newDaysRecordMark;	//日数の新記録
	[SerializeField]
	private GameObject m_newWeaponScoreMark;	//武器スコアの新記録

	private bool m_isHighScoreAnd50 = false;

	/// <summary>
	/// The new-record marks pop in after _delay, once the layer itself has popped in.
	/// </summary>
	public void Init(bool _isNewDaysRecord, bool _isNewWeaponScore, float _delay)
	{
		GameCommonManager manager = GameCommonManager.GetInstance();
		manager.m_nowScene = GameCommonManager.NOW_SCENE.GAMEOVER;

		int weaponScore = SaveLoad.GetTotalPoint(manager.m_weaponScoreWeaponID);
		m_daysText.text = manager.m_passDay.ToString();
		m_scoreText.text = Mathf.RoundToInt(manager.m_score).ToString();
		m_weaponScoreText.text = weaponScore.ToString();

		// A cleared score attack ends alive, so there is no cause of death to show.
		bool isDeath = manager.GetPlayer().m_isDeath;
		m_deathReasonText.text = isDeath ? manager.GetDeathReason() : string.Empty;
		m_deathReasonText.gameObject.SetActive(isDeath);

		ShowMark(m_newDaysRecordMark, _isNewDaysRecord, _delay);
		ShowMark(m_newWeaponScoreMark, _isNewWeaponScore, _delay);

		m_isHighScoreAnd50 = _isNewWeaponScore && REVIEW_WEAPON_SCORE <= weaponScore;
	}

	private void ShowMark(GameObject _mark, bool _isShow, float _delay)
	{
		_mark.SetActive(false);
		if (_isShow)
		{
			GameUtility.Boyon(_mark, 0.2f, 1.2f, 0f, _delay, 1f);
		}
	}

	/// <summary>
	/// タイトルへ戻る
	/// Also the way home from the back-key popup and from the ending, where Init has not run, so
	/// the review request is only asked for right after a game over.
	/// </summary>
	public void OnClick_home()
	{
		GameCommonManager manager = GameCommonManager.GetInstance();
		manager.m_audioManager.PlaySE(manager.m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);

		if (manager.IsGamePause())
		{
			manager.Resume();
		}

		bool isHighScoreAnd50 = m_isHighScoreAnd50 && GameCommonManager.NOW_SCENE.GAMEOVER == manager.m_nowScene;
		m_isHighScoreAnd50 = false;
		manager.OpenOpenignLayer(isHighScoreAnd50);
	}
}
