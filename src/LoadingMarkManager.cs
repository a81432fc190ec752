/*
 * Each frame this shows and spins two loading marks. The blue mark follows a flag that
 * ActiveBlueLoadingMark and DeactiveBlueLoadingMark set, and the other mark follows
 * Network.IsWaitingNetwork().
 */
using UnityEngine;

public class LoadingMarkManager : MonoBehaviour {

	[SerializeField] private GameObject m_loadingMark = null;
	[SerializeField] private GameObject m_loadingMark_blue = null;
	private bool m_activeBlueLoading = false;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(m_activeBlueLoading)
		{
			m_loadingMark_blue.SetActive(true);
			Vector3 eulerAngles = m_loadingMark_blue.transform.localEulerAngles;
			// The mark turns 2 degrees every frame, so its speed depends on frame rate: at 60 fps
			// it turns 120 degrees per second.
			eulerAngles.z -= 2;
			m_loadingMark_blue.transform.localEulerAngles = eulerAngles;
		}
		else
		{
			m_loadingMark_blue.SetActive(false);
		}


		if(false == Network.IsWaitingNetwork())
		{
			// Checking activeSelf first means SetActive is called only when the mark is still
			// showing.
			if(m_loadingMark.activeSelf) m_loadingMark.SetActive(false);
		}
		else
		{
			m_loadingMark.SetActive(true);
			Vector3 eulerAngles = m_loadingMark.transform.localEulerAngles;
			eulerAngles.z -= 2;
			m_loadingMark.transform.localEulerAngles = eulerAngles;
		}
	}

	public void ActiveBlueLoadingMark()
	{
		m_activeBlueLoading = true;
	}

	public void DeactiveBlueLoadingMark()
	{
		m_activeBlueLoading = false;
	}

}
