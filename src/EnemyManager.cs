/*
 * Tracks spawned enemies and related objects so they can be paused, resumed, queried and removed
 * together. Removal keeps each island's m_nowEnemyNum in step: DelEnemy lowers it for one enemy,
 * and ClearAllEnemy resets every island after destroying everything. An enemy is seen by these
 * methods only after AddEnemy registers it.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyManager : MonoBehaviour {

	private List<EnemyAI> m_enemyList = new List<EnemyAI>();
	/// <summary>
	/// Objects without EnemyAI that ClearAllEnemy also destroys; no other method here reads them.
	/// </summary>
	public List<GameObject> m_noneEnemyAnimlList = new List<GameObject>();

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public List<EnemyAI> GetEnemyList(){
		return m_enemyList;
	}

	public void ClearAllEnemy(){
		foreach(EnemyAI enemy in m_enemyList){
			Destroy (enemy.gameObject);
		}

		m_enemyList.Clear ();
		GameCommonManager.GetInstance ().m_islandManager.ResetAllIslandEnemyNum ();
		foreach (GameObject obj in m_noneEnemyAnimlList) {
			Destroy (obj);
		}
		m_noneEnemyAnimlList.Clear ();
	}

	public void PauseAllEnemy(){
		foreach (EnemyAI item in m_enemyList) {
			item.Pause ();
		}
	}

	public void ResumeAllEnemy(){
		foreach (EnemyAI item in m_enemyList) {
			item.Resume ();
		}
	}

	public void AddEnemy(EnemyAI _enemy){
		m_enemyList.Add (_enemy);
	}

	public void DelEnemy(EnemyAI _enemy){
		//削除数を減らす
		Island island = GameCommonManager.GetInstance().m_islandManager.GetIsland(_enemy.GetIslandID());
		// When no island matches the enemy's ID, the enemy stays in the list and is not destroyed.
		if (null == island) {
			return;
		}
		island.m_islandInfo.m_nowEnemyNum--;

		m_enemyList.Remove (_enemy);
		// The object is destroyed 0.5 s later, but it has already left the list, so queries stop
		// seeing it at once.
		Destroy (_enemy.gameObject,0.5f);
	}

	public int GetEnemyNum(){
		return m_enemyList.Count;
	}

	/// <summary>
	/// Skips dead enemies and enemies on islands other than the player's. _dir receives the squared
	/// distance; when no enemy qualifies it is float.MaxValue and the result is null.
	/// </summary>
	public EnemyAI GetMostNearEnemy(Vector3 _pos,ref float _dir){
		float maxValue = float.MaxValue;
		EnemyAI nearestEnemy = null;

		int nowPlayerIslandID = GameCommonManager.GetInstance ().GetPlayer ().status.IslandID;
		foreach (EnemyAI enemy in m_enemyList) {
			if (enemy.IsDeath ()) {
				continue;
			}
			if (nowPlayerIslandID != enemy.GetIslandID ()) {
				continue;
			}

			float dis = (_pos - enemy.transform.position).sqrMagnitude;
			if (dis < maxValue) {
				maxValue = dis;
				nearestEnemy = enemy;
			}
		}
		_dir= maxValue;

		return nearestEnemy;
	}

	//プレイヤーがいる島のモブを表示して・いない島のモブを表示しないようにする処理
	private void CheckInIsland(){
		int inIslandID = GameCommonManager.GetInstance ().GetPlayer ().GetCharaStatus().IslandID;

		foreach (EnemyAI enemy in m_enemyList) {
			if (enemy.GetIslandID () == inIslandID) {
				enemy.gameObject.SetActive (true);
			} else {
				enemy.gameObject.SetActive (false);
			}
		}
	}

	//_islandIdxArrに登録されている島ID以外のモブを削除
	public void DeleteAnotherIslandEnemy(int[] _islandIdxArr){
		// Enemies are collected first because DelEnemy removes from m_enemyList, which cannot
		// change during the foreach over it.
		List<EnemyAI> deleteList = new List<EnemyAI> ();
		foreach (EnemyAI enemy in m_enemyList) {
			bool flg = false;
			foreach (int clearFlgIslandID in _islandIdxArr) {
				if (enemy.m_myCharaBase.status.IslandID == clearFlgIslandID) {
					flg = true;
					break;
				}
			}
			if (flg) {
				continue;
			}

			deleteList.Add (enemy);
		}

		foreach (EnemyAI enemy in deleteList) {
			DelEnemy (enemy);
		}
	}
}
