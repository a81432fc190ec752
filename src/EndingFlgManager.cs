/*
 * Decides which ending, if any, applies from the elapsed day count, the equipped weapon's total
 * score and the number of saved weapons, using fixed thresholds. An ending is kept only when
 * _judgePos matches its kind: 0 for island-out and monster, 1 for true. Two static flags stop
 * repeats: m_isShowEnding once an ending screen is up, and m_endTrueEnding once the true ending
 * has played.
 */
using UnityEngine;

public class EndingFlgManager {

	public enum ENDING_PATTERN
	{
		NONE,
		ISLAND_OUT,//島から脱出
		MONSTER,//魔物オチエンド
		TRUE,//トゥルー
		TRUE_AFTER,//トゥルー以降
		DAY_MAX_END//日数最大
	};

	#region プロパティ
	static public bool m_isShowEnding{ get; set;}
	static public bool m_endTrueEnding{ get; set;}
	#endregion

	private static readonly int JUDGE_TRUE_DAY = 11;
	private static readonly int JUDGE_TRUE_SWORD_NUM = 5;
	public static readonly int JUDGE_TRUE_SWORD_SCORE = 60;
	private static readonly int JUDGE_ISLANDOUT_DAY = 5;
	private static readonly int JUDGE_ISLANDOUT_SWORD_SCORE = 35;

	public static ENDING_PATTERN JudgeEnding(int _judgePos){

		// The boss scene and days-limit mode never produce an ending here.
		if (GameCommonManager.GetInstance().m_nowScene == GameCommonManager.NOW_SCENE.BOSS) {
			return ENDING_PATTERN.NONE;
		}
		if (GameCommonManager.s_gameMode == GameCommonManager.GAME_MODE.DAYS_LIMIT) {
			return ENDING_PATTERN.NONE;
		}

		int nowPassDay = GameCommonManager.GetInstance ().m_passDay;
		if (m_isShowEnding) {
			return ENDING_PATTERN.NONE;
		}

		if (nowPassDay < JUDGE_ISLANDOUT_DAY) {
			return ENDING_PATTERN.NONE;
		}

		// 現在装備している武器
		Item nowEquipItem = GameCommonManager.GetInstance ().m_itemManager.GetPlayerEquipItem ();

		// With no equipped item the score counts as 0, which on day 5 meets the island-out
		// threshold.
		int weaponScore = (null == nowEquipItem) ? 0 : nowEquipItem.GetTotalScore ();
		int weaponNum = SaveLoad.CalcWeaponNum ();

		ENDING_PATTERN endingKind = ENDING_PATTERN.NONE;
		// Day 5 exactly with a score of at most 35 gives ISLAND_OUT, and days 6 to 10 give
		// nothing. From day 11, until the true ending is done, a score above 60 with at least 5
		// weapons gives TRUE and anything else gives MONSTER; for example, day 12 with score 61
		// and 4 weapons gives MONSTER.
		if (JUDGE_ISLANDOUT_DAY == nowPassDay) {
			if (weaponScore <= JUDGE_ISLANDOUT_SWORD_SCORE) {
				endingKind = ENDING_PATTERN.ISLAND_OUT;
			}
		} else if((!m_endTrueEnding && JUDGE_TRUE_DAY <= nowPassDay)){
			if (JUDGE_TRUE_SWORD_SCORE < weaponScore && JUDGE_TRUE_SWORD_NUM <= weaponNum) {
				endingKind = ENDING_PATTERN.TRUE;
			} else {
				endingKind = ENDING_PATTERN.MONSTER;
			}
		}

		switch(endingKind){
		case ENDING_PATTERN.ISLAND_OUT:
		case ENDING_PATTERN.MONSTER:
			//_judgePos = 時間による判定
			if(_judgePos != 0){
				endingKind = ENDING_PATTERN.NONE;
			}
			break;
		case ENDING_PATTERN.TRUE:
			//_judgePos = 本質武器入手による判定
			if(_judgePos != 1){
				endingKind = ENDING_PATTERN.NONE;
			}
			//はねこ島にいたらTRUE表示しない
			if(GameCommonManager.GetInstance ().GetPlayer ().status.IslandID == OpeningScene.IDX_START_ISLAND){
				endingKind = ENDING_PATTERN.NONE;
			}
			break;
		}

		return endingKind;
	}
	//日数判定からのエンディング判定
	public static ENDING_PATTERN JudgeEndingDay(int _judgePos){
		// Weapons are not considered: only day 5 with _judgePos 0 gives ISLAND_OUT, and only day
		// 11 exactly with _judgePos 1 gives TRUE. Unlike JudgeEnding, the scene, the game mode and
		// m_endTrueEnding are not checked.
		int nowPassDay = GameCommonManager.GetInstance ().m_passDay;
		if (m_isShowEnding) {
			return ENDING_PATTERN.NONE;
		}

		if (nowPassDay < JUDGE_ISLANDOUT_DAY) {
			return ENDING_PATTERN.NONE;
		}

		ENDING_PATTERN endingKind = ENDING_PATTERN.NONE;
		if (JUDGE_ISLANDOUT_DAY == nowPassDay) {
			endingKind = ENDING_PATTERN.ISLAND_OUT;
		} else if (JUDGE_TRUE_DAY == nowPassDay) {
			endingKind = ENDING_PATTERN.TRUE;
		}

		switch(endingKind){
		case ENDING_PATTERN.ISLAND_OUT:
		case ENDING_PATTERN.MONSTER:
			//_judgePos = 時間による判定
			if(_judgePos != 0){
				endingKind = ENDING_PATTERN.NONE;
			}
			break;
		case ENDING_PATTERN.TRUE:
			//_judgePos = 本質武器入手による判定
			if(_judgePos != 1){
				endingKind = ENDING_PATTERN.NONE;
			}
			break;
		}
		return endingKind;
	}
	//武器による判定
	public static ENDING_PATTERN JudgeEndingSwordLevel(int _judgePos){
		// 現在装備している武器
		Item nowEquipItem = GameCommonManager.GetInstance ().m_itemManager.GetPlayerEquipItem ();

		// Only the score counts here, with no day, scene or flag check, and _judgePos does not
		// change the result. A score of 61 or more with 5 weapons gives TRUE, 35 or less gives
		// ISLAND_OUT, and anything else, such as 70 with 4 weapons or 50, gives NONE.
		int weaponScore = (null == nowEquipItem) ? 0 : nowEquipItem.GetTotalScore ();
		int weaponNum = SaveLoad.CalcWeaponNum ();

		ENDING_PATTERN endingKind = ENDING_PATTERN.NONE;
		if (JUDGE_TRUE_SWORD_SCORE < weaponScore && JUDGE_TRUE_SWORD_NUM <= weaponNum) {
			endingKind = ENDING_PATTERN.TRUE;
		} else if (weaponScore <= JUDGE_ISLANDOUT_SWORD_SCORE) {
			endingKind = ENDING_PATTERN.ISLAND_OUT;
		}else{
			endingKind = ENDING_PATTERN.NONE;
		}
		return endingKind;
	}
}
