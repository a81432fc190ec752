/*
 * Spins a roulette over the equipped item's potentials. ShowCol opens a merge-item popup for the
 * item, takes its Roulette, shows a tutorial message and spins with one slot per potential entry.
 * It polls each frame until the completion callback records the chosen index, logs it, waits one
 * second and hides the buttons.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HighAndLowLayer : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Show()
	{
		StartCoroutine(ShowCol());
	}

	private IEnumerator ShowCol()
	{
		Item item = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();

		// With no equipped item, the coroutine ends before any popup opens.
		if(object.ReferenceEquals(null, item))
		{
			yield break;
		}
		
		Dictionary<string, int> poteDic = item.GetPotentialDic();
		var popup = ItemLayer.ShowMargeItemPopUp(item, string.Empty, false, false, 0f, null, 0.1f, 0.3f, null);
		var roulette = popup.GetComponentInChildren<Roulette>();
		roulette.Init();
		// -1 means no decision yet. deleMethod overwrites it with m_decideIdx, which ends the wait
		// loop below.
		int rouletteNum = -1;
		Action deleMethod = ()=>
		{
			rouletteNum = roulette.m_decideIdx;
		};

		const int chatIdx = 77;
		GameUtility.ShowPopupNoneBtnAtConstPos(
			12, GameUtility.SearchNormalText(chatIdx),
			3f, 0f, 0, "turtorial_roulette");

		roulette.ShowButtons();
		roulette.StartRoulette(deleMethod, poteDic.Count, 0.1f, 2, poteDic, 1);
		
		while(rouletteNum == -1)
		{
			yield return null;
		}
		
		Debug.Log("decide roulette idx = " + rouletteNum);
		
		yield return new WaitForSeconds(1f);
		
		roulette.HideButtons();
	}
}
