/*
 * Reflects the saved left/right button placement into two toggles on Awake and saves the left
 * toggle's state whenever either toggle changes, writing 1 for left. It also shows or hides a name
 * explanation object and passes Init on to the child InputName component.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingLayer : MonoBehaviour {

	[SerializeField]
	private Toggle m_toggle_button_left;
	[SerializeField]
	private Toggle m_toggle_button_right;

	[SerializeField]
	private GameObject m_nameExplain;

	void Awake () {

		bool is_left = (1 == SaveLoad.Load<int>( SaveLoad.SAVE_KEY.SETTING_BUTTON_IS_LEFT ));
		m_toggle_button_left.isOn = is_left;
		m_toggle_button_right.isOn = !is_left;
	}

	public void Init()
	{
		//名前入力の初期化
		GetComponentInChildren<InputName>().Init();
	}

	void Start () {
		
	}

	void Update () {
	}

	//トグルが変わった際の処理
	public void OnChangeToggle_button( int _id )
	{
		//１を左配置を意味する。
		SaveLoad.Save<int>( SaveLoad.SAVE_KEY.SETTING_BUTTON_IS_LEFT, m_toggle_button_left.isOn ? 1 : 0 );
	}

	//設定の名前説明を表示する
	public void ShowNameExplain()
	{
		m_nameExplain.SetActive( true );
	}
	//設定の名前説明を非表示にする
	public void CloseNameExplain()
	{
		m_nameExplain.SetActive( false );
	}



}
