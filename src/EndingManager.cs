/*
 * Plays the ending sequence for an ENDING_PATTERN as a coroutine after clearing popups. Plain
 * endings pause the game, set m_isShowEnding so EndingFlgManager stops reporting endings, and fade
 * in the ending layer with a text ID. The true ending clears the world down to the player's
 * island, waits for the layer to close, and spawns the final boss. TRUE_AFTER sets m_endTrueEnding
 * and shows its text, and the day-max ending drops the best saved weapon into the sword stone
 * before the score-attack clear.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class EndingManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void StartEnding(EndingFlgManager.ENDING_PATTERN _endingID){
		GameUtility.DestroyAllPopup ();

		// NONE, or any value not listed, starts nothing.
		switch (_endingID) {
			case EndingFlgManager.ENDING_PATTERN.ISLAND_OUT:
				StartCoroutine (Ending001Col ());
				break;
			case EndingFlgManager.ENDING_PATTERN.TRUE:
				StartCoroutine (Ending002Col ());
				break;
			case EndingFlgManager.ENDING_PATTERN.TRUE_AFTER://真の武器でラスボス戦した
				StartCoroutine (Ending002AfterCol ());
				break;
			case EndingFlgManager.ENDING_PATTERN.MONSTER:
				StartCoroutine (Ending003Col ());
				break;
			case EndingFlgManager.ENDING_PATTERN.DAY_MAX_END:
				StartCoroutine (Ending004Col ());
				break;
		}
	}

	/// <summary>
	/// _endingStrID selects the text shown; the coroutines below pass 0 for island-out, 1 for after
	/// the true ending and 2 for monster.
	/// </summary>
	private void ShowEndingLayer(int _endingStrID){
		EndingFlgManager.m_isShowEnding = true;
		GameCommonManager.GetInstance().Pause();
		GameCommonManager.s_cannotEnterHouse = false;
		EndingLayer layer = GameCommonManager.GetInstance ().m_endingLayer;
		layer.ShowLayer (_endingStrID);
		GameUtility.ShowObjAfterBlackFade (layer.gameObject);
	}
	/// <summary>
	/// Unlike ShowEndingLayer, this neither pauses the game nor sets m_isShowEnding, so play
	/// continues behind the layer.
	/// </summary>
	private void ShowEndingLayerNoneBG(){
		EndingLayer layer = GameCommonManager.GetInstance ().m_endingLayer;
		layer.ShowLayerNoneBG ();
		GameUtility.ShowObjAfterBlackFade (layer.gameObject);
	}


	private IEnumerator Ending001Col(){
		Debug.Log ("飛行機が来た");

		//年表示を消す
		GameCommonManager.GetInstance().m_ageTextObj.GetComponent<CanvasGroup>().alpha = 0f;
		ShowEndingLayer (0);

		yield break;
	}

	private IEnumerator Ending004Col(){
		GameCommonManager.GetInstance().m_nowScene = GameCommonManager.NOW_SCENE.EVENT;
		//演出開始
		SwordStone stone = GameCommonManager.GetInstance ().m_islandManager.GetPlayerIsland ().m_swordStone;
		yield return new WaitForSeconds(0.5f);

		// Uses the saved info string for m_weaponScoreWeaponID when there is one; a null or empty
		// string falls back to the equipped item.
		string weaponStr = SaveLoad.GetWeaponInfoStr (GameCommonManager.GetInstance ().m_weaponScoreWeaponID);
		Item mostStrongSword = null;
		if (string.IsNullOrEmpty(weaponStr)) {
			mostStrongSword = GameCommonManager.GetInstance ().m_itemManager.GetPlayerEquipItem ();
		} else {
			mostStrongSword = SaveLoad.CreateItemInfo (weaponStr);
		}

		// Waits for the whole fall animation before the music and the banner start.
		yield return StartCoroutine(stone.StartSwordFallAnim (mostStrongSword));
		GameCommonManager.GetInstance ().m_audioManager.PlayBGMwithFadeOut (AudioManager.ID_BGM.BGM11,0.2f,0.3f);

		GameCommonManager.GetInstance ().m_flavorText.text = "Congratulations!";
		GameCommonManager.GetInstance ().m_flavorText.transform.parent.gameObject.GetComponent<CanvasGroup> ().alpha = 1f;
		GameUtility.Boyon (GameCommonManager.GetInstance ().m_flavorText.transform.parent.gameObject, 0.3f, 1.3f, 0f, 0f,0f);

		yield return new WaitForSeconds (3);

		GameCommonManager.GetInstance ().GameClearScoreAttack ();

		yield break;
	}

	//獣になる
	private IEnumerator Ending003Col(){
		Debug.Log ("獣エンド");
		ShowEndingLayer (2);
		yield break;
	}

	private IEnumerator Ending002Col(){
		// The scene is set to BOSS first, so JudgeEnding returns NONE for the whole sequence.
		GameCommonManager.GetInstance().m_nowScene = GameCommonManager.NOW_SCENE.BOSS;
		//ダッシュボタンを無効化
		GameCommonManager.GetInstance().GetButtonManager().DeactiveDashBtn();
		ShowEndingLayerNoneBG ();
		yield return new WaitForSeconds (1);
		//始点である「ACEの小島」へ
		Vector3 centerPos = GameCommonManager.GetInstance ().m_islandManager.GetPlayerIsland ().GetCenterObj ().transform.position;
		// The player is placed at the island centre at height 4, one second after the layer starts
		// to show.
		GameCommonManager.GetInstance ().GetPlayer ().transform.position = new Vector3 (centerPos.x, 4f, centerPos.z);

		//アイテム岩全部削除
		foreach(Island island in GameCommonManager.GetInstance().m_islandManager.m_createIslandList){
			GameCommonManager.GetInstance().m_ItemPopManager.DeleteIslandAllItems(island.m_islandInfo.m_isLandID);
		}

		//島全部削除
		int centerIslandID = GameCommonManager.GetInstance().GetPlayer().GetCharaStatus().IslandID;
		GameCommonManager.GetInstance().m_islandManager.DestroyAllIslandWithout(centerIslandID);
		GameCommonManager.GetInstance().m_enemyManager.ClearAllEnemy();
		GameCommonManager.GetInstance().m_miniWorldMap.UpdateIslandInfoSymple(centerIslandID);
		GameCommonManager.GetInstance().m_miniWorldMap.UpdateIslandArrowIcon(centerIslandID);

		// スロ石削除
		Island nowIsland = GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland();
		if(null != nowIsland.m_swordStone){
			nowIsland.m_swordStone.gameObject.SetActive(false);
		}
		// Polls each frame until the ending layer reports that it is closed; the boss appears only
		// after that.
		while (GameCommonManager.GetInstance ().m_endingLayer.m_isShowLayer) {
			yield return null;
		}

		GameCommonManager.GetInstance().m_endingLayer.gameObject.SetActive(false);

		GameCommonManager.GetInstance().m_nowScene = GameCommonManager.NOW_SCENE.BOSS;

		// BGM変更
		GameCommonManager.GetInstance ().m_audioManager.PlayBGMwithFadeOut(AudioManager.ID_BGM.BGM9,0.5f,0.3f);


		//ボス召喚
		Vector3 pos = GameCommonManager.GetInstance().GetPlayer().transform.position;	
		// The boss spawns 40 units above the player and 10 units along +Z.
		pos += new Vector3 (0, 40, 10);
		GameObject rex = GameCommonManager.GetInstance().m_enemyPopManager.PopEnemyByPos(EnemyAI.TYPE_ENEMY.TREX,pos);

		rex.GetComponent<BossEnemyDinosaur> ().SetAnim(true);

		yield break;
	}

	private IEnumerator Ending002AfterCol(){
		// Set at once, so from here on JudgeEnding no longer returns TRUE or MONSTER.
		EndingFlgManager.m_endTrueEnding = true;

		// はね子の島表示
		GameCommonManager.GetInstance().m_islandManager.GetIsland(OpeningScene.IDX_START_ISLAND).gameObject.SetActive(true);

		// Slow motion at 0.3 with a red flash; the second callback restores normal speed.
		Sequence seq = DOTween.Sequence ();
		seq.AppendCallback (()=>{
			Time.timeScale = 0.3f;
			GameUtility.ShowRedFlash (GameCommonManager.GetInstance().m_AlertRedImage, 0.3f, 2);
		});
		seq.AppendInterval (1);
		seq.AppendCallback(()=>
			{
				Time.timeScale = 1f;

			});

		yield return new WaitForSeconds (3);

		// Shown after the 3 s wait; this path pauses the game and sets m_isShowEnding.
		ShowEndingLayer (1);

		GameCommonManager.GetInstance ().m_miniWorldMap.UpdateIslandInfoSymple(GameCommonManager.GetInstance ().GetPlayer ().status.IslandID);
		yield break;
	}
}
