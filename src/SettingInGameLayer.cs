/*
 * Loads the saved in-game settings into the toggles and sliders on Start, and writes them back
 * when Close runs. Close also copies the volume and knockback values into GameCommonManager's
 * static fields, resumes the game and animates the layer away. Open pauses the game, removes
 * popups and shows a black background. It hides the language toggles outside the title scene. The
 * merge toggles are packed into one int bitmask. A language change that differs from the saved one
 * refreshes the game's text and, on the title scene, offers a popup that loads "LoadingScene".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//レイヤー説明：ゲーム中に開けれる設定レイヤー
// 手前にあるマージ設定レイヤー「MergeSettingInGameLayer」も同時に扱う
public class SettingInGameLayer : MonoBehaviour {

	[SerializeField]
	private Toggle[] m_mergeToglleList;
	[SerializeField]
	private Toggle[] m_controllToglleList;

	[SerializeField]
	private Slider m_BGM_slider;
	[SerializeField]
	private Slider m_SE_slider;
	[SerializeField]
	private Slider m_knockBack_slider;
	[SerializeField]
	private ToggleGroup m_langageToggleGroup;
	[SerializeField]
	private Toggle[] m_langToggleList;

	void Start () {
		//全自動結合設定をロード
		int calc_all_merge = SaveLoad.Load<int>( SaveLoad.SAVE_KEY.ALL_MERGE_SETTING );
		for( int i = 1; i <= m_mergeToglleList.Length; i++ )
		{
			// Toggle i-1 reads bit i, so bit 0 is never used; for example, a saved value of 6
			// (binary 110) turns on the first two toggles and leaves the rest off.
			int set_flag = (calc_all_merge >> i) & 1;
			m_mergeToglleList[ i - 1 ].isOn = ( 1 == set_flag );
		}

		//コントローラさ配置設定
		bool is_left = (1 == SaveLoad.Load<int>( SaveLoad.SAVE_KEY.SETTING_BUTTON_IS_LEFT ) );
		// Only the first controller toggle is touched, and only when the saved flag is 1;
		// otherwise every toggle keeps the state it has in the scene.
		if( is_left ) { m_controllToglleList[0].isOn = true; }

		//音量設定
		m_BGM_slider.value = SaveLoad.Load<float>( SaveLoad.SAVE_KEY.VOLUME_BGM );
		m_SE_slider.value = SaveLoad.Load<float>( SaveLoad.SAVE_KEY.VOLUME_SE );
		m_knockBack_slider.value = SaveLoad.Load<float>( SaveLoad.SAVE_KEY.KNOCK_BACK );

		//言語設定
		int langID = SaveLoad.Load<int>( SaveLoad.SAVE_KEY.SETTED_LANG );
		// The saved language ID is used directly as an index, so it must lie within
		// 0..m_langToggleList.Length-1 or this line throws.
		m_langToggleList[ langID ].isOn = true;
	}

	void Update () {
	}

	//閉じる
	public void Close()
	{
		//全自動結合設定の変更を保存する
		int calc_all_merge = 0;
		for( int i = 1; i <= m_mergeToglleList.Length; i++ )
		{
			Toggle toggle = m_mergeToglleList[ i - 1 ];
			// Uses the same layout as Start: if the first and third toggles are on, the result is
			// 2 + 8 = 10.
			if( toggle.isOn ) { calc_all_merge += ( 1 << i ); }
		}
		SaveLoad.Save<int>( SaveLoad.SAVE_KEY.ALL_MERGE_SETTING, calc_all_merge );

		//コントローラさ配置設定を保存
		SaveLoad.Save<int>( SaveLoad.SAVE_KEY.SETTING_BUTTON_IS_LEFT, m_controllToglleList[0].isOn ? 1 : 0 );
		//音量設定
		SaveLoad.Save<float>( SaveLoad.SAVE_KEY.VOLUME_BGM, m_BGM_slider.value );
		SaveLoad.Save<float>( SaveLoad.SAVE_KEY.VOLUME_SE, m_SE_slider.value );
		SaveLoad.Save<float>( SaveLoad.SAVE_KEY.KNOCK_BACK, m_knockBack_slider.value );

		//設定を反映させる
		GameCommonManager.GetInstance().ChangeButtonsPos();

		// This is the counterpart of the Pause call in Open.
		GameCommonManager.GetInstance().Resume();

		GameUtility.CloseBlackBG( GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000, true );

		//アニメーションさせる
		GameUtility.Shun( this.gameObject, 0.2f, 0, true );

		GameCommonManager.GetInstance().m_audioManager.PlaySE( GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL, 1, 0.5f );

		// The statics are updated after saving, so code reading them sees the values the player
		// just chose.
		GameCommonManager.s_volume_bgm = m_BGM_slider.value;
		GameCommonManager.s_volume_se = m_SE_slider.value;
		GameCommonManager.s_knockBack = m_knockBack_slider.value;

		//言語設定
		int curSettedLangID = SaveLoad.Load<int>( SaveLoad.SAVE_KEY.SETTED_LANG );
		for( int i = 0; i < m_langToggleList.Length; i++ )
		{
			if( m_langToggleList[i].isOn )
			{
				SaveLoad.Save<int>( SaveLoad.SAVE_KEY.SETTED_LANG, i );
				GameCommonManager.s_settedLang = (LoadCSV.LOCALIZE_TYPE)i;

				if( i != curSettedLangID )
				{
					GameCommonManager.GetInstance().ChangeAfterLanguageSetting();

					if( GameCommonManager.GetInstance().m_nowScene == GameCommonManager.NOW_SCENE.TITLE )
					{
						GameUtility.ShowPopup( GameUtility.SearchNormalText( 131 ), string.Empty,
						() => {
							SceneManager.LoadSceneAsync( "LoadingScene" );
						}, null, true );
					}
				}
					
				// Only the first toggle that is on is saved; if none is on, neither the save nor
				// s_settedLang changes.
				break;
			}
		}
	}

	//音量変更適用
	public void ChangeBGMVolume()
	{
		GameCommonManager.GetInstance().m_audioManager.SetBGMVolume( m_BGM_slider.value );
	}


	public void Open()
	{
		bool is_title_scene = ( GameCommonManager.GetInstance().m_nowScene == GameCommonManager.NOW_SCENE.TITLE );
		// The mask is shown outside the title scene, where the language toggles are hidden as
		// well.
		m_unUseMask.SetActive( !is_title_scene );
		foreach( var toggle in m_langToggleList ) { toggle.gameObject.SetActive( is_title_scene ); }

		//決定音を出す
		GameCommonManager.GetInstance().m_audioManager.PlaySE( GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1, 0.5f );

		GameCommonManager.GetInstance().Pause();

		//ポップアップを全削除しておく
		GameUtility.DestroyAllPopup();
		//ブラックBGを表示
		GameUtility.ShowBlackBG( GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000, 0, true );
		
		//アニメーションさせる
		GameUtility.Boyon( this.gameObject, 0.2f, 1.1f, 0.9f, 0, 1 );
	}

	[SerializeField]
	private GameObject m_unUseMask;

}
