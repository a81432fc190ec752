/*
 * Builds the weapon collection grid from the saved weapon entries. ShowWeaponList creates one node
 * per listed weapon, up to the number of owned slots, then fills the rest with empty slot nodes,
 * sizes the content rect and selects the first weapon. SelectItem and ShowItemDetail fill the
 * detail panel. The explanation button starts a coroutine that waits on the shared WordCreateLayer
 * and saves the entered text onto the selected weapon. Deleting saves a removal and then, 0.2 s
 * later, either re-marks the nodes that are over the limit (game-over view) or appends an empty
 * slot through OpenStone. The owned slot count is the purchased stone sum plus
 * NUM_DEFAULT_STONE_NUM.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;          //追加

public class WeaponListLayer : MonoBehaviour {

	//武器アイテムのノード
	[SerializeField]
	private GameObject m_itemNodeParent;

	//右側のテキスト項目たち
	[SerializeField]
	private Text m_potentialText;
	[SerializeField]
	private Text m_levelText;
	[SerializeField]
	private Text m_nameText;

	//詳細説明などの表示にしようするオブジェクト
	[SerializeField]
	private GameObject m_itemDetailObj;

	//詳細表示のUI情報
	[SerializeField]
	private ItemUIInfo m_itemUIInfo;

	//武器の画像
	[SerializeField]
	private Image m_weaponImage;

	//ギリギリの獲得神器で説明入力できるUI
	[SerializeField]
	private GameObject m_explainPlate;
	//説明入力ボタン
	[SerializeField]
	private GameObject m_explainButton;
	//受け取った武器の説明文章
	[SerializeField]
	private Text m_explainText;


	//パーセンテージ数
	[SerializeField]
	private Text m_percent_sita;
	[SerializeField]
	private Text m_percent_ue;

	[SerializeField]
	private Text m_percent_sita_have;
	[SerializeField]
	private Text m_percent_ue_have;

	//説明表示用テキスト
	private Text m_expText;

	/// <summary>
	/// Holds the weapon nodes first and the empty slot nodes after them, in grid order;
	/// RefreshRedStone and OpenStone rely on these index positions.
	/// </summary>
	private List<GameObject> m_itemNodeList = new List<GameObject>();

	//選択中の武器
	private GameObject m_selectNode;
	/// <summary>
	/// A value of -1 means nothing is selected; SelectItem sets it and ClearItemDetail resets it.
	/// </summary>
	private int m_selectNetSwordUniqID = -1;

	//この画面を表示したときが、ゲームオーバーからかどうか
	private bool m_isShowByGameOver;

	//初期所持の枠数
	public static readonly int NUM_DEFAULT_STONE_NUM = 5;

	/// <summary>
	/// Set to true by ShowWeaponList and to false by DeleteAllNode.
	/// </summary>
	public bool m_isOpen;

	//説明を入力したかどうか
	public bool m_isInputExplain { get; set; }


	// Use this for initialization
	void Start () {
		m_isInputExplain = false;
	}
	
	// Update is called once per frame
	void Update () {

	}

	//ノードを全削除
	public void DeleteAllNode()
	{
		foreach( GameObject node in m_itemNodeList )
		{
			Destroy( node );
		}
		// Clearing the list makes the next ShowWeaponList build the nodes again instead of reusing
		// them.
		m_itemNodeList.Clear();

		m_isOpen = false;
	}

	//実際に武器をノードに入れる
	//引数：ゲームオーバーで図鑑を表示しているかどうか
	public void ShowWeaponList( bool _openByGameOver = false )
	{
		//説明に使うテキスト
		m_expText = m_itemUIInfo.m_objects[ 0 ].GetComponent<Text>();

		m_isShowByGameOver = _openByGameOver;

		m_isOpen = true;

		//アイテムリストからノード（プレファブ）を取得
		GameObject node_prefab = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>( "Prefab/UI/ItemNode_weapon" );
		if( null == node_prefab )
		{
			// When the prefab is missing, the method returns with m_isOpen already true and
			// without writing the ownership counts or building nodes.
			return;
		}

		//設定武器数と設定神器数を入れる
		int SettedWeapon = SaveLoad.CalcWeaponNumExclude();
		int SittedStone = GameCommonManager.NUM_HOLY_SWORD;

		m_percent_ue.text = SettedWeapon.ToString();
		m_percent_sita.text = SittedStone.ToString();

		//神器をとった数を計算

		int have_num_stone = 0;

		// Purchased stones count only once the purchase info has been fetched; for example, a sum
		// of 3 gives 8 slots with the info and 5 without it.
		int sum = GameCommonManager.GetInstance().m_purchaseManger.GetStoneNumSum();

		if( GameCommonManager.GetInstance().m_purchaseManger.IsGettedPurchaseInfo() )
		{
			have_num_stone = sum;
		}

		//初期神器何かしらを所有設定
		have_num_stone += NUM_DEFAULT_STONE_NUM;

		//所持武器数
		int SittedWeapon = SaveLoad.CalcWeaponNum();
		m_percent_ue_have.text = SittedWeapon.ToString();
		m_percent_sita_have.text = have_num_stone.ToString();

		//既に剣リストが入っている場合は飛ばす
		if( 0 < m_itemNodeList.Count )
		{
			if( 0 < m_itemNodeList.Count )
			{
				int top_key = 0;
				// Takes the first key in the dictionary's enumeration order as the top weapon.
				foreach( KeyValuePair<int, string> info in SaveLoad.m_saveInfo_weaponList )
				{
					top_key = info.Key;
					break;
				}

				//説明時、開いた先頭アイテムを表示しておく
				SelectItem( m_itemNodeList[ 0 ], int.Parse( SaveLoad.GetWeaponInfo( top_key, SaveLoad.WEAPON_STR_KEY.NETWORK_SWORD_UNIQ_ID ) ) );
			}

			return;
		}

		int savedWeaponNum = SaveLoad.CalcWeaponNum();
		// In the game-over view the slot count is raised to the saved weapon count so that every
		// saved weapon gets a node; for example, 8 slots with 10 weapons becomes 10.
		if( _openByGameOver && have_num_stone < savedWeaponNum )
		{
			have_num_stone = savedWeaponNum;
		}
		//武器の数ぶん、ノードを作成
		int count = 0;

		foreach (var saveItemInfo in SaveLoad.m_saveInfo_weaponList)
		{
			//表示武器リストに表示するものなら
			if ( SaveLoad.SHOW_LIST_ON != SaveLoad.GetWeaponInfo( saveItemInfo.Key, SaveLoad.WEAPON_STR_KEY.IS_SHOW_LIST ) )
			{
				// Entries not flagged for the list are skipped and do not add to count.
				continue;
			}

			//武器アイテムを作成
			Item item = SaveLoad.CreateItemInfo( SaveLoad.GetWeaponInfoStr( saveItemInfo.Key ) );

			//朝くノードを作成
			GameObject itemNode = Instantiate( node_prefab, new Vector3(0, 0, 0), Quaternion.identity );
			//図鑑用レイヤの子要素にする
			itemNode.transform.SetParent( m_itemNodeParent.transform );
			//座標をリセット
			itemNode.transform.localPosition = Vector3.zero;
			// SetParent keeps the world transform, so the local position, rotation and scale are
			// reset to place the node cleanly in the grid.
			itemNode.transform.localRotation = Quaternion.identity;
			//拡大率をリセット
			itemNode.transform.localScale = node_prefab.transform.localScale;
			//オブジェクトを表示状態にする
			itemNode.SetActive( true );

			//ノードにアイテムを付与
			itemNode.GetComponent<Item>().Clone( item );

			//ノードの要素にアイテムの画像を適応させる
			GameUtility.UpdateItemTexAndName( itemNode, item );

			//総合点をノードに書き込む
			ItemUIInfo iinfo = itemNode.GetComponent<ItemUIInfo>();
			iinfo.m_weaponTotalScore.text = item.GetTotalScore().ToString();
			iinfo.m_weaponTotalScore.transform.parent.gameObject.SetActive( true );
			
			++count;
			
			//ボタンのアクションを設定
			Button button = itemNode.GetComponentInChildren<Button>();
			// Each iteration captures its own itemNode and saveItemInfo, so each button selects
			// its own weapon and that weapon's network ID.
			button.onClick.AddListener( () => {
				SelectItem( itemNode, int.Parse( SaveLoad.GetWeaponInfo( saveItemInfo.Key, SaveLoad.WEAPON_STR_KEY.NETWORK_SWORD_UNIQ_ID ) ) );
			} );

			//リストに追加する
			m_itemNodeList.Add( itemNode );

			// The temporary Item from CreateItemInfo is destroyed once its data has been cloned
			// into the node's own Item component.
			Destroy( item );

			//説明入力できるなら
			if( _openByGameOver && 
				( sum + NUM_DEFAULT_STONE_NUM ) < count )
			{
				// Weapons beyond the owned slots are marked in the game-over view; with 3
				// purchased stones and 5 default slots, marking starts at the 9th weapon (count 9
				// > 8).
				iinfo.m_objects[ 0 ].SetActive( true );
			}

			// Outside the game-over view, node creation stops once the owned slots are full; with
			// 8 slots, it stops after the 8th weapon.
			if( !_openByGameOver && have_num_stone <= count ) { break; }
		}

		//１つでも作ってるなら、レイヤーの表示状態を変える。
		//非表示にしてないと、ユーザーにもマウスイベントが起きない状態になってる。
		m_explainPlate.SetActive( 0 < count );
		// The explanation plate and button appear only when at least one weapon node exists.
		m_explainButton.SetActive( 0 < count );

		if( 0 < count )
		{
			int top_key = 0;
			foreach( KeyValuePair<int, string> info in SaveLoad.m_saveInfo_weaponList )
			{
				top_key = info.Key;
				break;
			}

			//先頭武器のネットワークIDを
			string uniq_id = SaveLoad.GetWeaponInfo( top_key, SaveLoad.WEAPON_STR_KEY.NETWORK_SWORD_UNIQ_ID );
			// An empty or missing network ID skips the initial selection instead of failing in
			// int.Parse.
			if( !string.IsNullOrEmpty( uniq_id ) )
			{
				//説明描画時、開いた先頭アイテムを表示しておく
				SelectItem( m_itemNodeList[ 0 ], int.Parse( uniq_id ) );
			}
		}

		//足りない分は空ノードで埋める
		GameObject none_node_prefab = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>( "Prefab/UI/ItemNode_none_sword" );
		// The empty slots needed are the slots minus the weapon nodes; a value of zero or less
		// adds none.
		int num_none_ndoe = have_num_stone - count;
		for (int i = 0; i < num_none_ndoe; ++i)
		{
			//朝くノードを作成
			GameObject ItemNode = Instantiate( none_node_prefab, new Vector3(0, 0, 0), Quaternion.identity );

			//図鑑用レイヤの子要素にする
			ItemNode.transform.SetParent( m_itemNodeParent.transform );

			//座標をリセット
			ItemNode.transform.localPosition = Vector3.zero;
			ItemNode.transform.localRotation = Quaternion.identity;

			//拡大率をリセット
			ItemNode.transform.localScale = none_node_prefab.transform.localScale;

			//オブジェクトを表示状態にする
			ItemNode.SetActive( true );

			//リストに追加する
			m_itemNodeList.Add( ItemNode );

			++count;
		}

		//サイズを変える
		RectTransform rect = m_itemNodeParent.GetComponent<RectTransform>();
		// Assumes four nodes per row at 130 units each, plus one extra row; for example, 9 nodes
		// give (9/4)+1 = 3 rows, or 390, and exactly 8 nodes also give 3 rows.
		rect.sizeDelta = new Vector2( rect.sizeDelta.x, 130 * (( count / 4 ) + 1 ));

		CheckAndShowVideoButton();
	}

	//武器アイテムを選択する
	//引数：武器アイテムのノード、選択した武器のネットワークID
	private void SelectItem( GameObject _itemObj, int _selectNetSwordUniqID )
	{
		m_expText.text = string.Empty;
		foreach( GameObject node in m_itemNodeList )
		{
			//選択マークを消す
			ItemUIInfo node_info = node.GetComponent<ItemUIInfo>();
			// Empty slot nodes may have no selection mark, so each one is checked before it is
			// hidden.
			if( null != node_info.m_selectedMark )
			{
				node_info.m_selectedMark.SetActive( false );
			}
		}

		_itemObj.GetComponent<ItemUIInfo>().m_selectedMark.SetActive( true );
		Item item = _itemObj.GetComponent<Item>();

		//詳細描画
		ShowItemDetail( item );

		//選択したアイテムの選択中
		GameCommonManager.GetInstance().m_audioManager.PlaySE( GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1, 0.5f );

		//選択中のもの設定
		m_selectNode = _itemObj;
		// The stored node and ID are what the explanation coroutine and deleteWeapon act on.
		m_selectNetSwordUniqID = _selectNetSwordUniqID;
	}

	//引数：動的生成アイテム
	private void ShowItemDetail( Item _item )
	{
		Debug.Log( "詳細表示" +  _item.m_explainText );

		//画像と名前更新それぞれ
		GameUtility.UpdateItemTexAndName( m_itemDetailObj, _item, m_nameText, m_levelText, m_weaponImage );

		//発露の名前と内容に分ける
		List<string> namelist = new List<string>();
		List<string> actlist = new List<string>();
		// The saved potential string is split into a list of names and a matching list of effects,
		// and each list is shown as its own multi-line text.
		SaveLoad.SplitSaveWeaponPotentialStr( _item.m_potentialTextBySave, ref namelist, ref actlist );

		//名前
		m_potentialText.text = GameUtility.CreateBRstrByList( namelist );
		//発露内容
		m_itemUIInfo.m_potentialTextValue.gameObject.SetActive( true );
		m_itemUIInfo.m_potentialTextValue.text = GameUtility.CreateBRstrByList( actlist );

		//神器タイトルを描画
		_item.CheckHoly();
		m_itemUIInfo.m_holyTitleMark.SetActive( true );

		m_itemUIInfo.m_particle.SetActive( true );

		//総合点をノードに書き込む
		m_itemUIInfo.m_weaponTotalScore.text = _item.GetTotalScore().ToString();
		m_itemUIInfo.m_weaponTotalScore.transform.parent.gameObject.SetActive( true );

		//ここででているExplainは外部の説明が出る場所
		if( null != m_expText && !string.IsNullOrEmpty( _item.m_swordExplainText ) )
		{
			//入力ブロックしておく
			m_explainButton.SetActive( false );

			//改行を含んでいるなら除去しておく
			string replace_str = _item.m_swordExplainText.Replace("\n", string.Empty);
			
			//説明
			m_expText.text = replace_str;
		}
		else
		{
			m_explainButton.SetActive( true );
		}
	}

	//説明入力ボタン
	public void OnClick_inputExplain()
	{
		// Nothing is done when the plate is not assigned.
		if( null == m_explainPlate ) { return; }

		//セーブデータを破壊する警告を出す
		if( SaveLoad.Load<bool>( SaveLoad.SAVE_KEY.IS_HALFWAY_DATA ) )
		{
			// While halfway save data exists, a warning popup is shown instead of the input layer.
			GameCommonManager.GetInstance().m_audioManager.PlaySE( GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1, 0.5f );

			ShowSaveDestroyPopup();

			return;
		}

		//WordCreateLayerを開く
		ItemUIInfo iinfo = m_explainPlate.GetComponent<ItemUIInfo>();
		iinfo.OpenWordCreateLayer( iinfo );

		// The flag keeps only one waiting coroutine alive, even if the button is pressed again
		// while the input layer is open.
		if( false == m_isWaiting )
		{
			StartCoroutine( WaitSettedExplainText() );
		}
	}

	/// <summary>
	/// This is true while WaitSettedExplainText is running.
	/// </summary>
	private bool m_isWaiting;

	IEnumerator WaitSettedExplainText()
	{
		m_isWaiting = true;

		//文章入力レイヤー
		WordCreateLayer layer = GameCommonManager.GetInstance().m_wordCreateLayer;
		//入力が終わるまで待つ
		while( layer.m_state == WordCreateLayer.STATE_LAYER.SHOW || layer.m_state == WordCreateLayer.STATE_LAYER.START )
		{
			// Polls once per frame while the input layer is in START or SHOW.
			yield return null;
		}

		// A cancelled input leaves the flag cleared and saves nothing.
		if( layer.m_state == BaseLayer.STATE_LAYER.CANCEL )
		{
			m_isWaiting = false;
			yield break;
		}

		//編集ボタンをオフる
		m_explainButton.SetActive( false );

		//選択中の武器に説明を設定
		Item item = m_selectNode.GetComponent<Item>();
		// The entered text goes onto the selected node's Item and is saved under the selected
		// network ID, so a selection must still exist at this point.
		item.m_swordExplainText = layer.compTextSb.ToString();

		SaveLoad.SaveWeaponInfoByNetUniqID( item, m_selectNetSwordUniqID, true );

		m_isWaiting = false;

		// The flag stays true from here on; nothing in this class resets it except Start.
		m_isInputExplain = true;
	}

	//引数：開く数、エフェクトをつけるかどうか
	public void OpenStone(int _num, bool _isEffect = true )
	{

		//数がそろってたら赤色光らせて終わらせる
		if( GameCommonManager.GetInstance().m_nowScene == GameCommonManager.NOW_SCENE.GAMEOVER )
		{
			//武器数を更新しておく
			int numWeapon = SaveLoad.CalcWeaponNum();

			// When the weapons already fill the slots in the game-over scene, no node is added;
			// the marks are refreshed and an effect plays on the last owned slot, at index slots-1
			// (for example, index 7 for 8 slots).
			int have_num_stone = GameCommonManager.GetInstance().m_purchaseManger.GetStoneNumSum() + NUM_DEFAULT_STONE_NUM;
			if( have_num_stone <= numWeapon )
			{
				RefreshRedStone();
				Vector3 rot = GameCommonManager.GetInstance().m_mainCanvas.transform.localEulerAngles;
				EffectManager.PlayEffectNew( m_itemNodeList[ have_num_stone - 1 ], EffectManager.PARTICLE.BLUE_GURUGURU, null, rot, true, new Vector3(0.8f, 0.8f, 1f ) );
				return;
			}
		}

		GameObject none_node_prefab = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>( "Prefab/UI/ItemNode_none_sword" );
		if( null == none_node_prefab )
		{
			return;
		}
		// Appends _num empty slot nodes to the end of the list.
		for (int i = 0; i < _num; ++i)
		{
			//空ノードを作成
			GameObject ItemNode = Instantiate( none_node_prefab, new Vector3(0, 0, 0), Quaternion.identity );

			//図鑑用レイヤの子要素にする
			ItemNode.transform.SetParent( m_itemNodeParent.transform );

			//座標をリセット
			ItemNode.transform.localPosition = Vector3.zero;
			ItemNode.transform.localRotation = Quaternion.identity;

			//拡大率をリセット
			ItemNode.transform.localScale = none_node_prefab.transform.localScale;

			if( _isEffect ) { GameUtility.Boyon( ItemNode, 1, 1, 0.5f, 0, 0 ); }

			//オブジェクトを表示状態にする
			ItemNode.SetActive( true );

			//リストに追加する
			m_itemNodeList.Add( ItemNode );

			//エフェクト起動
			if( _isEffect )
			{
				Vector3 canvasRot = GameCommonManager.GetInstance().m_mainCanvas.transform.localEulerAngles;
				EffectManager.PlayEffectNew( ItemNode, EffectManager.PARTICLE.BLUE_GURUGURU, null, canvasRot, true, new Vector3(1.2f, 1.2f, 1f ) );
			}
		}

		if( _isEffect )
		{
			//サイズを変える
			RectTransform rect = m_itemNodeParent.GetComponent<RectTransform>();
			rect.sizeDelta = new Vector2( rect.sizeDelta.x, 130 * (( m_itemNodeList.Count / 4 ) + 1 ));

			//移動させる
			m_itemNodeParent.transform.DOLocalMoveY( 130 * (( m_itemNodeList.Count / 4 ) + 1 ) - m_itemNodeParent.transform.localPosition.y - 520.0f, 0.2f, false );

			//音楽
			GameCommonManager.GetInstance().m_audioManager.PlaySE( GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.HOLY, 1, 0.5f );
		}


		// The label uses the purchased sum plus the default slots, whether or not the purchase
		// info has been fetched.
		int max_num = GameCommonManager.GetInstance().m_purchaseManger.GetStoneNumSum() + NUM_DEFAULT_STONE_NUM;
		m_percent_sita_have.text = max_num.ToString();
	}

	//削除ボタン
	public void OnClick_deleteWeapon()
	{
		// Deleting requires a selected weapon.
		if( null == m_selectNode ) { return; }

		GameCommonManager.GetInstance().m_audioManager.PlaySE( GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1, 0.5f );

		//セーブデータを破壊する警告を出す
		if( SaveLoad.Load<bool>( SaveLoad.SAVE_KEY.IS_HALFWAY_DATA ) )
		{
			ShowSaveDestroyPopup();
			return;
		}

		// The weapon is deleted only when the player confirms this popup.
		GameUtility.ShowPopup( GameUtility.SearchNormalText( 103 ), string.Empty,
		() => {
			//本番処理は別メソッドに任せる
			deleteWeapon();
		}, null, false );
	}

	//セーブデータを破壊するポップアップを出す
	private void ShowSaveDestroyPopup()
	{
		//ブラックBG表示
		GameUtility.ShowBlackBG( GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000, 0, false );

		GameUtility.ShowPopup( GameUtility.SearchNormalText( 101 ), string.Empty,
		() => {
			//決定音
			GameCommonManager.GetInstance().m_audioManager.PlaySE( GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1, 0.5f );

			GameUtility.CloseBlackBG( GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000, true );
		
			// Confirming clears the halfway flag, so the next delete or explanation attempt is
			// allowed to proceed.
			SaveLoad.Save<bool>( SaveLoad.SAVE_KEY.IS_HALFWAY_DATA, false );
		}, 
		() => {
			//戻る音
			GameCommonManager.GetInstance().m_audioManager.PlaySE( GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL, 1, 0.5f );
				
			GameUtility.CloseBlackBG( GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000, true );
		}, false );
	}

	//武器を消す
	private void deleteWeapon()
	{
		Debug.Log( "OnClick_delete" );

		int targetKey = -1;
		// Picks the first saved entry whose stored string contains the text of the selected ID.
		foreach( KeyValuePair<int, string> info in SaveLoad.m_saveInfo_weaponList )
		{
			if( info.Value.Contains( m_selectNetSwordUniqID.ToString() ) )
			{
				targetKey = info.Key;
				break;
			}
		}

		// With no matching entry, the method logs and returns without changing any data.
		if( targetKey == -1 )
		{
			Debug.Log( "error: 選択中の武器IDが見つからなかった" );
			return;
		}

		//削除武器作成
		Item item = m_selectNode.GetComponent<Item>();

		//武器情報をまとめたリストをセーブする
		SaveLoad.SaveWeaponInfo( item, SaveLoad.SAVE_MODE_DELETE, m_selectNetSwordUniqID.ToString() );

		///削除武器を	リストから消す
		m_itemNodeList.Remove( m_selectNode );

		///削除武器削除
		GameUtility.Shun( m_selectNode, 0.2f, 0, false );

		//武器が消えて増えるアクション
		Sequence seq = DOTween.Sequence();
		// The wait matches the 0.2 s Shun animation, so the follow-up runs after the node has
		// gone.
		seq.AppendInterval( 0.2f );
		// The game-over view re-marks the nodes that are over the limit; otherwise one empty slot
		// is added without an effect, which fills the freed place in the grid.
		seq.AppendCallback( () => {
			//ゲームオーバーで表示していたら
			if( m_isShowByGameOver )
			{
				//赤をつける
				RefreshRedStone();
			}
			else
			{
				//神器を一つ増やす
				OpenStone( 1, false );
			}
		});

		//音楽鳴らす
		GameCommonManager.GetInstance().m_audioManager.PlaySE( GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL, 1, 0.5f );

		//選択状態も
		ClearItemDetail();
	}


	//図鑑の武器を押して、図鑑説明内容を消す
	private void ClearItemDetail()
	{
		///武器消してく
		// 画像
		m_weaponImage.gameObject.SetActive( false );
		// タイトル名
		m_levelText.text = string.Empty;
		// 武器名
		m_nameText.text = string.Empty;
	
		//発露内容
		m_potentialText.text = string.Empty;
		m_itemUIInfo.m_potentialTextValue.gameObject.SetActive( false );
		m_itemUIInfo.m_potentialTextValue.text = string.Empty;

		//神器の強さタイトルの描画を消す
		m_itemUIInfo.m_holyTitleMark.SetActive( false );

		m_itemUIInfo.m_particle.SetActive( false );

		//説明背景
		m_explainButton.SetActive( false );

		//総合点
		m_itemUIInfo.m_weaponTotalScore.transform.parent.gameObject.SetActive( false );

		//説明テキスト
		m_expText.text = string.Empty;		

		//選択状態の武器を空っぽにしておく
		m_selectNode = null;
		// Clearing the selection means the delete button and explanation input both need a new
		// selection first.
		m_selectNetSwordUniqID = -1;
	}

	//赤いオブジェクトも含めて、赤く表示なおす
	private void RefreshRedStone()
	{
		int count = 0;
		// Nodes at index purchased sum + default or above get their first object turned on, and
		// earlier ones have it turned off; with 3 purchased stones, marking starts at index 8.
		// Nodes without objects still advance count.
		int max_num = GameCommonManager.GetInstance().m_purchaseManger.GetStoneNumSum();
		foreach( GameObject objNode in m_itemNodeList )
		{
			//赤いオブジェを持ってる場合
			if( 1 <= objNode.GetComponent<ItemUIInfo>().m_objects.Length )
			{
				GameObject red_obj = objNode.GetComponent<ItemUIInfo>().m_objects[ 0 ];
				if( max_num + NUM_DEFAULT_STONE_NUM <= count ) { red_obj.SetActive( true ); }
				else{ red_obj.SetActive( false ); }
			}

			++count;
		}
	}

	// 穴開き武器を入手できるビデオを流す場面だったら、ビデオボタンを表示させる
	// 1. オフラインモードじゃないか
	// 2. 枠数が追加できる状態じゃないか
	private void CheckAndShowVideoButton()
	{
		if( Network.GetNetworkState() == Network.MODE_ONLINE.OFFLINE )
		{
			// No video button is shown while offline.
			return;
		}

		if( PurchaseManager.IsOverMaxStone() )
		{
			// No video button is shown once the stone maximum has been reached.
			return;
		}

		m_videoRecommend.gameObject.SetActive( true );
		m_videoRecommend.StartFuwafuwa();
		m_videoButton.SetActive( true );
	}

	/// <summary>
	/// Hides both the recommendation and the video button that CheckAndShowVideoButton shows.
	/// </summary>
	public void CloseVideoButton()
	{
		m_videoRecommend.gameObject.SetActive( false );
		m_videoButton.SetActive( false );
	}

	[SerializeField]
	private FuwaFuwaShun m_videoRecommend;

	[SerializeField]
	private GameObject m_videoButton;
}
