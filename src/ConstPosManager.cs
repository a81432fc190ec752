using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

////<summary>
////特定地点に飛ばすときの目的地管理クラス！
////</summary>
public class ConstPosManager : MonoBehaviour
{
	/////<summary> 地点のリスト </summary>
	[SerializeField]
	List<GameObject> POS_LIST = new List<GameObject>();

	/////<summary> 各地点を使用中のオブジェクト </summary>
	public GameObject[] m_usingList { get; private set;}
	
	/////<summary> 指定番目の地点のワールド座標を返す </summary>
	///<param name="_posIdx"> 地点id </param>
	public Vector3 GetPos(int _posIdx)
	{
		return POS_LIST[_posIdx].transform.position;
	}

	public Vector3 GetLocalPos(int _posIdx)
	{
		return POS_LIST[_posIdx].transform.localPosition;
	}

	////<summary> 指定番目のオブジェクトを返す </summary>
	///<param name="_posIdx"> オブジェクトid </param>
	public GameObject GetPosObj(int _posIdx)
	{
		return POS_LIST[_posIdx];
	}

	////<summary> 指定した地点を一定時間使用中にする </summary>
	///<param name="_obj"> 使用するオブジェクト </param>
	///<param name="_id"> 地点のid </param>
	///<param name="_time"> 使用中にしておく秒数 </param>
	public void SetUsing(GameObject _obj, int _id, float _time)
	{
		// Claiming a slot that is already held is ignored, not overwritten, and the first
		// claimant's timer keeps running.
		if (null != m_usingList[_id])
		{
			Debug.Log("使用中のconst idです" + _id);
			return;
		}
		
		m_usingList[_id] = _obj;
		
		Sequence seq = DOTween.Sequence ();
		seq.AppendInterval (_time);
		// Clears the slot after _time seconds, unless ResetUsing freed it earlier and another
		// object has since claimed it.
		seq.AppendCallback (() => {
			if (m_usingList[_id] == _obj) m_usingList[_id] = null;
		});
	}

	////<summary> 指定した地点の使用中の解除 </summary>
	///<param name="_id"> 解除する地点のid </param>
	public void ResetUsing(int _id)
	{
		m_usingList[_id] = null;
	}

	///<summary> 空いているpositionidxか調べる </summary>
	///<param name="_id"> 調べる地点のid </param>
	public bool IsEmptyID(int _id)
	{
		return null == m_usingList [_id];
	}

	void Start()
	{
		// Sized from the list at Start, so the using methods throw if called before Start.
		m_usingList = new GameObject[POS_LIST.Count];
	}

	void Update()
	{
	}
}
