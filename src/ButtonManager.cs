/*
 * Runs the player's on-screen buttons and routes each tap to subsystems reached through the
 * GameCommonManager singleton. Every 0.5 s, Update shows or hides the meat-creation button
 * depending on whether a pitfall is close enough. Opening the item and craft layers pauses the
 * game, and OnClickCloseItemLayer resumes it, except inside the house. The island manager's
 * m_isHolyCraftMode flag is set by SwordSetAndOpenWeaponMenu and cleared by OnClickCloseItemLayer.
 * While it is set, OnClickOpenItemLayer and OnClickEquip do nothing. Sleeping pauses the game and
 * hands control to the next-day layer, whose skip button is wired up in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

////<summary>
////プレイヤー回りのボタンクラス
////</summary>
public class ButtonManager : MonoBehaviour
{
	/// <summary>
	/// Compared as an int with the _id argument of ActiveDashBtn and DeactiveDashBtn: SUPER (0)
	/// selects m_dashButton, and any other id, HOME included, selects m_dashHomeButton.
	/// </summary>
	public enum DASH_BTN_STATE
	{
		SUPER = 0,
		HOME = 1,
	}

	/// <summary>
	/// Player character used for the weapon check, attack animations and long jump; the handlers
	/// call it without a null check.
	/// </summary>
	[SerializeField]
	CharaBase m_player;

	[SerializeField]
	private GameObject m_attackBtnObj;

	// アイテムボタン
	[SerializeField]
	private Button m_itemButton;

	/// <summary>
	/// ActiveSwordBtn and DeactiveSwordBtn read a CanvasGroup on this object and a Button on it or
	/// a child, so both components must be present.
	/// </summary>
	[SerializeField]
	public GameObject m_swordInButton;

	/// <summary>
	/// Shown and hidden by the pitfall-distance check in Update; ActiveMeetsBtn and
	/// DeactiveMeetsBtn switch it directly, without animation.
	/// </summary>
	[SerializeField]
	private GameObject m_createMeetsButton;

	// sleepボタン
	[SerializeField]
	private GameObject m_sleepButton;

	// 眠れないときの警告
	[SerializeField]
	private GameObject m_meetAlert;

	// 備蓄肉を食べるボタン
	[SerializeField]
	private GameObject m_meatButton;

	// 家から外に続く扉を開けるボタン
	[SerializeField]
	private GameObject m_exitButton;

	[SerializeField]
	private GameObject m_dashButton;

	[SerializeField]
	private GameObject m_dashHomeButton;

	[SerializeField]
	private GameObject m_godButton;

	[SerializeField]
	public GameObject m_scoreAttackStartBtn;

	[SerializeField]
	public Button m_scoreAttackRankBtn;

	// アイテムボタンのCanvasGroup
	public CanvasGroup m_itemButtonGroup { get; set; }
	
	// フレームレート
	int m_FPS = 30;
	
	// テキスト
	public Text m_remainMeatsTextUnder;

	// 処理間隔
	float m_cntTime = 0.0f;

	/// <summary>
	/// Returns the inspector-assigned attack button object as is.
	/// </summary>
	public GameObject GetAttackButton()
	{
		return m_attackBtnObj;
	}

	/// <summary>
	/// Applies the starting 30 FPS, caches the CanvasGroup from the item button's parent, and hooks
	/// the next-day skip button. GameCommonManager and its m_nextDayInfoLayer must already exist
	/// when this runs.
	/// </summary>
	void Awake()
	{
		Application.targetFrameRate = m_FPS;

		// ボタンのCanvasGroup取得
		m_itemButtonGroup = m_itemButton.transform.parent.GetComponent<CanvasGroup>();

		// The lambda looks the layer up again when clicked, so it closes whatever layer the
		// singleton holds at that moment.
		GameCommonManager.GetInstance ().m_nextDayInfoLayer.m_skipButton.onClick.AddListener (() => {
			GameCommonManager.GetInstance ().m_nextDayInfoLayer.Close();
		});
	}

	void Update()
	{
	    // After game over the periodic check stops, so the meat button stays in its current state.
	    if ( GameCommonManager.GetInstance().IsGameOver() ) {
		    return;
	    }

		// Throttles the check: at 30 FPS (about 0.033 s per frame), it passes roughly every 15
		// frames.
		m_cntTime += Time.deltaTime;

		if(0.5f > m_cntTime)
		{
			// 処理間隔
			return;
		}

		// Resets to zero instead of subtracting 0.5, so time beyond 0.5 s is dropped rather than
		// carried over.
		m_cntTime = 0.0f;

		// 周囲に落とし穴エネミーがいるかのチェック
		if(IsNearPitfallEnemy())
		{
			// 生成ボタンを出す
			if(!m_createMeetsButton.activeSelf)
			{
				// The activeSelf check keeps the pop-in from restarting on every 0.5 s tick while
				// the button is already shown.
				GameUtility.Boyon(m_createMeetsButton.gameObject, 0.2f, 1.1f);
			}
		}
		else
		{
			// 出していたら消す
			if(m_createMeetsButton.activeSelf)
			{
				// Scales to zero over 0.2 s and only then deactivates, so activeSelf stays true
				// while the tween runs.
				Sequence seq = DOTween.Sequence ();
				seq.Append (m_createMeetsButton.transform.DOScale (Vector3.zero, 0.2f));
				seq.AppendCallback ( () => {
					m_createMeetsButton.SetActive(false);
				});
			}
		}
	}

	/// <summary>
	/// True only when SearchNearPitfalls finds a pitfall and its reported distance is strictly
	/// below DIR_PIT_FALL_BUTTON; a distance equal to the limit counts as not near.
	/// </summary>
	private bool IsNearPitfallEnemy()
	{
		float min_dis = 0.0f;
		PitfallsManager.PitFallInfo info_ = GameCommonManager.GetInstance ().m_pitfallsManager.SearchNearPitfalls (out min_dis);
		if (null == info_) {
			return false;
		}
		if (min_dis < PitfallsManager.DIR_PIT_FALL_BUTTON) {
			return true;
		}
		return false;
	}

	void LateUpdate () {
	}

	public void OnClick_createMeets()
	{
		GameCommonManager.GetInstance ().m_pitfallsManager.CreateMeats ();
	}

	/////<summary>
	/////攻撃ボタンのクリック動作
	/////</summary>
	public void OnClick_attack()
	{
        // Without a weapon, the attack button does nothing at all.
        if (!m_player.IsEquipWeapon()) {
	        return;
        }

        Island island = GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland();
    	// Near the sword stone, the attack is replaced by the sword-setting flow. The game is
    	// paused first; OpenIsSwordSetPopup either resumes it on cancel or goes on to the weapon
    	// menu.
    	bool isNearSwordStone = ((int)SwordStone.NEAR_SWORD_STATE.IN == island.IsNearSwordStone());
        if (isNearSwordStone) {
			GameCommonManager.GetInstance().Pause();
			OpenIsSwordSetPopup();
	        return;
        }

		// A normal attack goes through the PlayerController on the singleton's player object, not
		// through m_player.
		GameCommonManager.GetInstance().GetPlayer().GetComponent<PlayerController> ().Attack();
	}

	/// <summary>
	/// 聖剣設定確認ポップアップを開く
	/// </summary>
	public void OpenIsSwordSetPopup() {
		// True only in DAYS_LIMIT mode once m_passDay has reached MAX_DAY_SCORE_ATTACK (equal
		// counts). Only then does a confirmation appear; otherwise the sword is set at once.
		bool isOverMaxDay = (GameCommonManager.s_gameMode == GameCommonManager.GAME_MODE.DAYS_LIMIT) && (GameCommonManager.MAX_DAY_SCORE_ATTACK <= GameCommonManager.GetInstance().m_passDay);
		if ( isOverMaxDay ) {
			GameUtility.ShowPopup(GameUtility.SearchNormalText(96), string.Empty, (() => {
				GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);
				this.SwordSetAndOpenWeaponMenu();
			}),
			(() => {
				GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL);
				GameCommonManager.GetInstance().Resume();
			}));

			return;
		}
		this.SwordSetAndOpenWeaponMenu();
	}

	/// <summary>
	/// Sets the holy craft flag before anything else, so the item-layer and equip buttons are
	/// ignored until OnClickCloseItemLayer clears it. Also dims the sword button.
	/// </summary>
	public void SwordSetAndOpenWeaponMenu() {
		GameCommonManager.GetInstance().m_islandManager.m_isHolyCraftMode = true;
		this.DeactiveSwordBtn();
		GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);
		Item playerEquipItem = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
		// Passes the equipped item only if it is SWORD_HOLY_001; with no item or any other weapon,
		// the sword stone receives null.
		playerEquipItem = !object.ReferenceEquals(null, playerEquipItem) && (playerEquipItem.m_weaponType == Item.TYPE_WEAPON.SWORD_HOLY_001) ? playerEquipItem : null;
		Island island = GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland();
		island.m_swordStone.SetSwordAndShowItemLayer(playerEquipItem);
	}

	/////<summary>
	/////攻撃ボタン002のクリック動作
	/////</summary>
	public void OnClick_attack_002()
	{
		Debug.Log("OnClick attack001");

        if (!m_player.IsEquipWeapon())
        {
	        // 武器を装備していないじゃん！
	        return;
        }

        // Only spear and sword pick an animation; any other weapon type skips the switch, but the
        // slash effect below still plays.
        Item item = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
        switch (item.m_weaponType)
        {
	        case Item.TYPE_WEAPON.SPEAR_001:
		        m_player.AttackAnim(CharaBase.STATE_PLAYER.ATTACK_SPEAR);
		        break;
	        case Item.TYPE_WEAPON.SWORD_001:
		        m_player.AttackAnim(CharaBase.STATE_PLAYER.ATTACK_SWORD_COMBO_1);
		        break;
        };

		// The effect is attached to the player object, offset 2 units upward.
		EffectManager.PlayEffectNew( GameCommonManager.GetInstance().GetPlayer().gameObject,
	        EffectManager.PARTICLE.LEFT_SLASH,
			new Vector3( 0f,2f,0f )
        );
	}
	
	/////<summary>
	/////転がるボタンのクリック動作
	/////</summary>
	public void OnClick_rolling()
	{
		Debug.Log("OnClick rolling");

		// Ignored while a long jump is already playing, so a tap never restarts it.
		if (m_player.GetAnimState () == CharaBase.STATE_PLAYER.LONG_JUMP) {
			return;
		}

		m_player.LongJump ();
	}


	/////<summary>
	/////フレームレートを切り替えるボタンのクリック動作
	/////</summary>
    public void OnClickChangeFPS()
	{
		// m_FPS starts at 30 and changes only here, so it alternates 30 → 60 → 30; any other value
		// would also become 60.
		if (m_FPS == 60) {
			m_FPS = 30;
		} else {
			m_FPS = 60;
		}
		Application.targetFrameRate = m_FPS;
	}

	public void OnClickOpenItemLayer()
	{
		// Blocked during a warp move and while in holy craft mode, whose flow opens its own menu.
		if (WarpSystem.s_isMoving) {
			return;
		}

		if (GameCommonManager.GetInstance ().m_islandManager.m_isHolyCraftMode) {
			return;
		}

        OnClickSwordStoneItemButton();
	}


   /// <summary>
   /// Returns on game over or while SwordStone.s_porotto is set. Otherwise it pauses, then opens
   /// the item and craft layers together; OnClickCloseItemLayer closes both.
   /// </summary>
   public void OnClickSwordStoneItemButton()
    {
        if (GameCommonManager.GetInstance().IsGameOver())
        {
            return;
        }
        if (SwordStone.s_porotto) {
	        return;
	    }
		// ゲーム一時停止
		GameCommonManager.GetInstance().Pause();

		// アイテムレイヤーを開く
        GameCommonManager.GetInstance().OpenItemLayer();
		GameCommonManager.GetInstance ().OpenCraftLayer ();

		// SE鳴らす
		GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.MENU_OK);
	}

	public void OnClickCloseItemLayer()
	{
		// Inside the house, Resume is not called here, so the pause from opening the layer stays
		// in effect.
		bool is_in_house_ = GameCommonManager.GetInstance ().m_homeManager.m_isInHouse;
		if ( false == is_in_house_ ) {
			GameCommonManager.GetInstance ().Resume ();
		}

		// アイテムレイヤーを閉じる
		GameCommonManager.GetInstance().CloseItemLayer(true);
		GameCommonManager.GetInstance().CloseCraftLayer(true);

		// SE鳴らす
		GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.MENU_CANCEL);

		// The flag is read before it is cleared on the next lines, so PorottoSword runs only when
		// this close ends a holy-craft session.
		GameCommonManager.GetInstance().m_islandManager.UpdateHolySwordInfoUI();
		if(GameCommonManager.GetInstance().m_islandManager.m_isHolyCraftMode)
		{
			GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland().m_swordStone.PorottoSword(false, true);
		}

		GameCommonManager.GetInstance().m_islandManager.m_isHolyCraftMode = false;

        // Checked after the layers are closed, so the day-limit ending starts with no menu open.
        if( GameCommonManager.GetInstance().IsClearScoreAttack() ) {
			GameCommonManager.GetInstance().m_endingManager.StartEnding( EndingFlgManager.ENDING_PATTERN.DAY_MAX_END );
        }
	}
	
	/// <summary>
	/// Ignores the request in holy craft mode, for non-weapons, and when the selected item has the
	/// same m_itemUniqID as the equipped one. Otherwise it removes the current weapon, starts
	/// EquipWeapon as a coroutine on this component, marks the choice and closes the layer, which
	/// may resume the game.
	/// </summary>
	public void OnClickEquip()
	{
		if (GameCommonManager.GetInstance ().m_islandManager.m_isHolyCraftMode) {
			return;
		}

		Item select_item = GameCommonManager.GetInstance ().GetItemLayer ().m_selectItem;

		if (select_item.GetItemType () != Item.TYPE_ITEM.WEAPON) {
			return;
		}

		Item equip_item = GameCommonManager.GetInstance ().m_itemManager.GetPlayerEquipItem ();

		// A null equipped item means nothing is worn, so equipping goes ahead.
		if (null != equip_item && (select_item.m_itemUniqID == equip_item.m_itemUniqID)) {
			return;
		}

		m_player.RemoveWeapon ();

		StartCoroutine (GameCommonManager.GetInstance().m_itemManager.EquipWeapon(select_item));

		GameCommonManager.GetInstance().GetItemLayer().SetEquipWeaponMark();

		OnClickCloseItemLayer();
	}

	public void ActiveSwordBtn()
	{
		// Full alpha with the button enabled; DeactiveSwordBtn keeps it visible at half alpha but
		// disables clicks.
		m_swordInButton.GetComponent<CanvasGroup>().alpha = 1.0f;
		m_swordInButton.GetComponentInChildren<Button>().enabled = true;
	}

	public void DeactiveSwordBtn()
	{
		m_swordInButton.GetComponent<CanvasGroup>().alpha = 0.5f;
		m_swordInButton.GetComponentInChildren<Button>().enabled = false;
	}

	public void ActiveMeetsBtn()
	{
		m_createMeetsButton.SetActive (true);
	}

	public void DeactiveMeetsBtn()
	{
		m_createMeetsButton.SetActive (false);
	}

	/// <summary>
	/// Shows meat, sleep and exit. The sleep warning is shown exactly when m_canSleep is false.
	/// </summary>
	public void ActiveHomeButtons()
	{
		ActiveButtons (m_meatButton);
		ActiveButtons (m_sleepButton);
		ActiveButtons (m_exitButton);

		if (GameCommonManager.GetInstance ().m_homeManager.m_canSleep) {
			m_meetAlert.SetActive (false);
		} else {
			m_meetAlert.SetActive (true);
		}
	}
	
	/// <summary>
	/// Same as ActiveHomeButtons but without the sleep button or the warning.
	/// </summary>
	public void ActiveHomeExitButtonOnly()
	{
		ActiveButtons (m_exitButton);
		ActiveButtons (m_meatButton);
	}

	public void DeactiveHomeButtons()
	{
		DeactiveButtons (m_meatButton);
		DeactiveButtons (m_sleepButton);
		DeactiveButtons (m_exitButton);
	}

	/// <summary>
	/// Animated wrappers: show uses GameUtility.Boyon with 0.3 and 1.2, hide uses GameUtility.Shun.
	/// </summary>
	public void ActiveButtons(GameObject _buttonObj)
	{
		GameUtility.Boyon (_buttonObj, 0.3f, 1.2f);
	}

	public void DeactiveButtons(GameObject _buttonObj)
	{
		GameUtility.Shun (_buttonObj);
	}

	/// <summary>
	/// The default id 0 selects the SUPER button; the activeSelf check keeps a visible button from
	/// replaying its animation.
	/// </summary>
	public void ActiveDashBtn(int _id = 0)
	{
		GameObject button_ = null;
		if ((int)DASH_BTN_STATE.SUPER == _id) {
			button_ = m_dashButton;
		} else {
			button_ = m_dashHomeButton;
		}

		if (false == button_.activeSelf) {
			ActiveButtons (button_);
		}
	}

	public void DeactiveDashBtn(int _id = 0)
	{
		GameObject button_ = null;
		if ((int)DASH_BTN_STATE.SUPER == _id) {
			button_ = m_dashButton;
		} else {
			button_ = m_dashHomeButton;
		}

		// Hides only a button that is currently active, mirroring ActiveDashBtn.
		if (true == button_.activeSelf) {
			DeactiveButtons (button_);
		}
	}
	
	/// <summary>
	/// Does nothing without a current warp system. A connected island moves the player; an
	/// unconnected one in the BOSS scene shows flavor text; otherwise the player warps home.
	/// </summary>
	public void OnClickDashButton()
	{
		if (GameCommonManager.GetInstance ().m_nowWarpSystem) {
			if (GameCommonManager.GetInstance ().m_nowWarpSystem.IsConnectIsland ()) {
				GameCommonManager.GetInstance ().m_nowWarpSystem.Move ();
			} else if(GameCommonManager.GetInstance ().m_nowScene == GameCommonManager.NOW_SCENE.BOSS){
				GameUtility.ShowFlavorText ( GameUtility.SearchNormalText(122) );
			}
			else
			{
				GameCommonManager.GetInstance ().m_nowWarpSystem.WarpToHome ();
			}
		}
	}

	/// <summary>
	/// Returns early if sleeping is not allowed. Otherwise it blocks the screen, pauses, clears
	/// popups and shows the next-day layer. In DAYS_LIMIT mode saving is forced off:
	/// OnClick_sleep(true) passes false.
	/// </summary>
	public void OnClick_sleep(bool _save = true)
	{
		if (false == GameCommonManager.GetInstance ().m_homeManager.m_canSleep) {
			return;
		}
		
		GameUtility.ShowBlackBG (GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000);
		GameCommonManager.GetInstance ().Pause ();
		
		GameUtility.DestroyAllPopup ();
		ShowNextDayLayer ( (GameCommonManager.s_gameMode == GameCommonManager.GAME_MODE.DAYS_LIMIT) ? false : _save );
	}

	public void OnClick_homeMeats()
	{
		// Uses one stored-meat item: stamina heals by its m_value, the item is deleted, the house
		// count drops by 1, and the sleep warning is hidden.
		Item homeMeats_ = GameCommonManager.GetInstance ().m_itemManager.GetItemByType (Item.TYPE_ITEM.HOME_MEATS);
		if (null == homeMeats_) {
			Debug.Log ("備蓄肉ありませんでした");
			return;
		}
	
		GameCommonManager.GetInstance ().m_gageManager.STAHeal (homeMeats_.m_value, true);
		GameCommonManager.GetInstance ().m_itemManager.DeleteHaveItem (homeMeats_);
		GameCommonManager.GetInstance ().m_homeManager.DecHomeMeats (1);
		EffectManager.PlayCureEffect (GameCommonManager.GetInstance ().GetPlayer ().gameObject, EffectManager.PARTICLE.HOLY_LIGHT_UPDOWN_GREEN_FAST);
		m_meetAlert.SetActive (false);
	}

	public void OnClick_god()
	{
		GameCommonManager.GetInstance ().m_highAndLowLayer.gameObject.SetActive (true);
		GameCommonManager.GetInstance ().m_highAndLowLayer.Show ();
	}

	public void OnClick_exitHome()
	{
		GameCommonManager.GetInstance ().m_homeManager.ExitHome ();
	}

	/// <summary>
	/// Starts the coroutine on the GameCommonManager instance, so it runs on that object rather
	/// than on this component.
	/// </summary>
	private void ShowNextDayLayer( bool _save = true)
	{
		NextDayInfoLayer nextDayInfoLayer_ = GameCommonManager.GetInstance ().m_nextDayInfoLayer;
		GameCommonManager.GetInstance ().StartCoroutine (nextDayInfoLayer_.ShowLayer (_save));
	}

	/// <summary>
	/// Page 2 reaches the final branch, which shows both tutorial pages.
	/// </summary>
	public void OnClickOpenItemTutorial()
	{
		OpenItemTutorial( 2 );
	}

	///<summary> チュートリアル表示 </summary>
	///<param name="_page"> 0 : Tutorial_item
	/// 1 : Tutorial_item_1
	/// それ以外 : 両方 </param>
	public void OpenItemTutorial( int _page ) {
		GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);

		// A single page uses BLOCK_BG_FRONT_1000. Showing both stacks two popups: the first uses
		// BLOCK_BG_2000, the second NONE, giving one background for the pair.
		if ( 0 == _page ) {
			GameUtility.ShowPopupByName (  "Prefab/UI/Tutorial_item", "hoge", null, () => {
				GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL);
			} , null, new Vector3( 0, 182.75f ), GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000);
		} else if ( 1 ==_page ) {
			GameUtility.ShowPopupByName (  "Prefab/UI/Tutorial_item_1", "hoge", null, () => {
				GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL);
			} , null, new Vector3( 0, 160.0f ), GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000);
		} else {
			GameUtility.ShowPopupByName (  "Prefab/UI/Tutorial_item", "hoge", null, () => {
				GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL);
			} , null, new Vector3( 0, 182.75f ), GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000);

			GameUtility.ShowPopupByName (  "Prefab/UI/Tutorial_item_1", "hoge", null, () => {
				GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL);
			} , null, new Vector3( 0, 160.0f ), GameCommonManager.ID_BLOCK_BG.NONE);
		}
	}

	/// <summary>
	/// Turns on the BLOCK_BG_2000 background before popping the recipe layer;
	/// OnClickCloseRecipeLayer turns the same background off and hides the layer.
	/// </summary>
	public void OnClickOpenRecipeLayer()
	{
		GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);

        // BGオン
        GameCommonManager.GetInstance().GetBlockBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000).SetActive(true);
		
		// レイヤー開く
		GameObject itemRecipeLayer_ = GameCommonManager.GetInstance ().GetItemLayer ().m_itemRecipeLayer;
		GameUtility.Boyon (itemRecipeLayer_.gameObject, 0.2f, 1.1f);
	}

	public void OnClickCloseRecipeLayer()
	{
        // BGオフ
        GameCommonManager.GetInstance().GetBlockBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000).SetActive(false);
		
		// レイヤー閉じる
		GameObject itemRecipeLayer_ = GameCommonManager.GetInstance ().GetItemLayer ().m_itemRecipeLayer;
		GameUtility.Shun (itemRecipeLayer_.gameObject);
		
		// SE鳴らす
		GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL);
	}
}
