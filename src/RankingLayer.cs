/*=========================================================================================================*/
//  @file   RankingLayer.cs
//  @brief  ランキングレイヤー.
/*=========================================================================================================*/
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
/*=========================================================================================================*/
/*! ランキングレイヤー
 */
/*=========================================================================================================*/
public class RankingLayer : MonoBehaviour 
{
	//─────────────────────────────────────────────
	//! @name ノード.
	//─────────────────────────────────────────────
	/** ランキングリストノード(スコア).  */
	[SerializeField] private GameObject m_itemNodeParent_score;
	/** ランキングリストノード(武器).  */
	[SerializeField] private GameObject m_itemNodeParent_weapon;
	/** ランキングリストノード(島).  */
	[SerializeField] private GameObject m_itemNodeParent_island;
	/** ランキングリストノード(スコアアタック).  */
	[SerializeField] private GameObject m_itemNodeParent_scoreAttack;
	/** ランキング数値テキスト.  */
	[SerializeField] private Text m_myRankText;

	/** ヘッダー画像(スコア).  */
	[SerializeField] private GameObject m_headerImgScore;
	/** ヘッダー画像(武器).  */
	[SerializeField] private GameObject m_headerImgWeapon;
	/** ヘッダー画像(島).  */
	[SerializeField] private GameObject m_headerImgIsland;
    /** ヘッダー画像(スコアアタック).  */
    [SerializeField] private GameObject m_headerImgScoreAttack;

	/** ボタンキャンバスグループ(スコア).  */
	[SerializeField] private CanvasGroup m_scoreBtnCanvasGroup;
	/** ボタンキャンバスグループ(武器).  */
	[SerializeField] private CanvasGroup m_weaponBtnCanvasGroup;
	/** ボタンキャンバスグループ(島).  */
	[SerializeField] private CanvasGroup m_islandBtnCanvasGroup;
    /** ボタンキャンバスグループ(スコアアタック).  */
    [SerializeField] private CanvasGroup m_scoreAttackBtnCanvasGroup;

	/** 武器リストビュー.  */
	[SerializeField] private ScrollRect m_scrollRect;
	/** 武器詳細オブジェクト.  */
	[SerializeField] private GameObject m_itemDetailObj;
	/** 名前テキスト.  */
	[SerializeField] private Text m_nameText;
	/** レベルテキスト.  */
	[SerializeField] private Text m_levelText;
	/** 武器画像.  */
	[SerializeField] private Image m_weaponImage;
	/** 武器詳細潜在能力テキスト.  */
	[SerializeField] private Text m_potentialText;

	/** 武器UI情報.  */
	[SerializeField] private ItemUIInfo m_itemUIInfo;

	/** テキスト(伝説の英雄が使用した聖剣).  */
	[SerializeField] private Text m_expText;
	/** テキスト(聖剣リストの見出し).  */
	[SerializeField] private Text m_islandListTitle;
	/** テキスト(島の聖剣リスト).  */
	[SerializeField] private Text m_islandSwordListText;
	/** 島選択BGオブジェクト.  */
	[SerializeField] private GameObject m_islandBG;
	/** 通常時BGオブジェクト.  */
	[SerializeField] private GameObject m_normalBG;

	/** ランキングノードリスト(スコア).  */
	private List<GameObject> m_addScoreNodeList;
	/** ランキングノードリスト(武器).  */
	private List<GameObject> m_addWeaponNodeList;
	/** ランキングノードリスト(島).  */
	private List<GameObject> m_addIslandNodeList;
    /** ランキングノードリスト(スコアアタック).  */
    private List<GameObject> m_addScoreAttackNodeList;
    /** スコアNCMBオブジェクトリスト.  */
    private List<NCMB.NCMBObject> m_scoreNCMBobjList;
	/** 武器NCMBオブジェクトリスト.  */
	private List<NCMB.NCMBObject> m_weaponNCMBobjList;
	/** 武器NCMBオブジェクトリスト(スコアアタック).  */
	private List<NCMB.NCMBObject> m_scoreAttackNCMBobjList;

	/** 選択中の武器インスタンス(スコア).  */
	private Item	m_selectItem_score			= new Item();
	/** 選択中の武器インスタンス(武器).  */
	private Item	m_selectItem_weapon			= new Item();
    /** 選択中の武器インスタンス(スコアアタック).  */
    private Item    m_selectItem_scoreAttack    = new Item();

	/** 流派名(スコア).  */
	private string	m_creatorName_score;
	/** 流派名(武器).  */
	private string	m_creatorName_weapon;
    /** 流派名(スコアアタック).  */
    private string  m_creatorName_scoreAttack;

	/** どの表示か.  */
	private int	m_whitchShow;
	//─────────────────────────────────────────────
	//! @name Unityイベント関数群.
	//─────────────────────────────────────────────
	/*! @brief  Start(初回Update前の処理). */
	void Start () 
	{
		// Empties the detail panel before any row is chosen, so nothing from the scene's initial
		// state shows until a ranking entry or stored selection fills it.
		ClearItemDetail();
	}
	
	/*! @brief  Update(毎フレーム処理).*/
	void Update () 
	{
	}
	//─────────────────────────────────────────────
	//! @name 内部処理郡.
	//─────────────────────────────────────────────
	/*! @brief  ランキングレイヤー表示処理.*/
	private void ShowRankingLayer(int _startNum = 0)
	{
		// Starts the score list build without waiting on it; the caller goes on to set the rank
		// text and detail panel from values already held while the fetch is still running.
		StartCoroutine(ShowRankingListCol(_startNum));
	}

	/*! @brief  ランキングレイヤー表示処理.*/
	private void ShowScoreAttackRankingLayer(int _startNum = 0)
	{
		// Same pattern for the score attack list: the build continues as a coroutine after this
		// returns.
		StartCoroutine(ShowScoreAttackRankingListCol(_startNum));
	}

	/*! @brief  武器レイヤー表示処理.*/
	private void ShowWeaponLayer(int _startNum = 0)
	{
		// Same pattern for the weapon list, starting from offset zero, so the page begins at the
		// top rank.
		StartCoroutine(ShowWeaponListCol(_startNum));
	}

    /*! @brief  レイヤー閉じる処理.*/
    public void CloseLayer()
	{
        // Restores the default tab layout with only the score list active, so the layer reopens on
        // the score tab.
        m_itemNodeParent_score.SetActive(true);
        m_itemNodeParent_weapon.SetActive(false);
        m_itemNodeParent_island.SetActive(false);
        m_itemNodeParent_scoreAttack.SetActive(false);
        // Dropping the built node lists makes each tab fetch and build again the next time it is
        // shown.
        ClearData();
	}

	/*! @brief データ削除処理.*/
    private void ClearData()
	{
		// Each built list is torn down the same way: destroy every row object, then set the list
		// to null. Null is the signal the Show...ListCol coroutines use to fetch afresh instead of
		// just reactivating existing rows.
		if(null != m_addScoreNodeList)
		{
			foreach(GameObject node in m_addScoreNodeList)
			{
				Object.Destroy(node);
			}
			m_addScoreNodeList.Clear();
			m_addScoreNodeList = null;
		}
		if(null != m_addWeaponNodeList)
		{
			foreach(GameObject node in m_addWeaponNodeList)
			{
				Object.Destroy(node);
			}
			m_addWeaponNodeList.Clear();
			m_addWeaponNodeList = null;
		}
        if (null != m_addScoreAttackNodeList)
        {
            foreach (GameObject node in m_addScoreAttackNodeList)
            {
                Object.Destroy(node);
            }
            m_addScoreAttackNodeList.Clear();
            m_addScoreAttackNodeList = null;
        }
        // Fresh Item instances and empty names reset the per-tab selections that the OnClick_
        // handlers replay into the detail panel when switching tabs.
        m_selectItem_score = new Item();
        m_selectItem_weapon = new Item();
        m_selectItem_scoreAttack = new Item();
        m_creatorName_score = string.Empty;
        m_creatorName_weapon = string.Empty;
        m_creatorName_scoreAttack = string.Empty;
        ClearItemDetail();
	}

	/*! @brief  ランキングリスト表示のコルーチン.*/
	private IEnumerator ShowRankingListCol(int _startNum = 0)
	{
		// A non-null list means this tab has been built already, or its build is under way, so the
		// rows are reactivated and no request is sent.
		if(null != m_addScoreNodeList)
		{
			foreach(GameObject node in m_addScoreNodeList)
			{
				node.SetActive(true);
			}
			yield break;
		}
		//ランキング情報送信
		yield return StartCoroutine(GameCommonManager.GetInstance().GetOpeningLayer().SendRankScoreAndSetScore(this));
		while (Network.IsWaitingNetwork())
		{
			yield return null;
		}
		int	rank = Network.s_myRank_score;
        // A rank of 0 means no rank is known and is shown as a dash.
        m_myRankText.text = (0 == rank) ? "-" : rank.ToString();

		// The list is created before the next yield, so a repeated call during the fetch takes the
		// reuse path above instead of starting a second build.
		m_addScoreNodeList = new List<GameObject>();

		//リソース読み込み.
		GameObject resObj = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/RankingNode");
		if(null == resObj)
		{
			yield break;
		}

        //ランキング上位を取得
        yield return new WaitWhile(Network.IsWaitingNetwork);
        // Waits for any earlier request to finish, asks for up to 100 entries starting at offset
        // _startNum, then waits again before reading the result.
        Network.SetScoreList(100, _startNum);
        yield return new WaitWhile(Network.IsWaitingNetwork);
        m_scoreNCMBobjList = Network.GetHighScoreList();
		if(null == m_scoreNCMBobjList)
		{
			// Not built, so the next open fetches again.
			m_addScoreNodeList = null;
			yield break;
		}

		// Competition ranking over a list taken in fetched order: allCnt is the rank shown and
		// sameCnt counts the rows sharing the current value. The rank only advances when the value
		// drops, and then by the size of the tied group. With _startNum 0 and days 50, 40, 40, 30
		// the ranks come out as 1, 2, 2, 4.
		int	allCnt = _startNum;
		int sameCnt = 1;
		float	scoreBefore = float.MaxValue;
		//fetchしたランキングを出力
		foreach(NCMB.NCMBObject scoreObj in m_scoreNCMBobjList)
		{
			// Rows missing a name or score are skipped and do not advance the rank, but they still
			// count toward the list height set after the loop.
			if(!scoreObj.ContainsKey("Name")||
				!scoreObj.ContainsKey("Score"))
			{
				continue;
			}
			//Instantiateと親子関係の設定.
			GameObject obj = Instantiate(resObj, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
			obj.transform.SetParent(m_itemNodeParent_score.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = resObj.transform.localScale;

			ItemUIInfo itemUIInfo = obj.GetComponent<ItemUIInfo>();
			itemUIInfo.m_itemNameText.text = scoreObj["Name"].ToString();

            // Days is parsed as a float and defaults to 0 when absent; it is the value the ranking
            // compares, not the Score field.
            float day = scoreObj.ContainsKey("Days")
                      ? float.Parse(scoreObj["Days"].ToString())
                      : 0.0f;
            if(day < scoreBefore)
			{
				allCnt += sameCnt;
                scoreBefore = day;
				sameCnt = 1;
			}
			else
			{
				sameCnt++;
			}

            // The "f0" format rounds to whole days, so 12.6 shows as "13 days".
            itemUIInfo.m_lvText.text = day.ToString("f0") + " days";
			itemUIInfo.m_potentialText.text = allCnt.ToString();

			// The first three objects are all hidden, and then at most one is chosen. Ranks 1 to 3
			// turn on m_objects[rank - 1] and hide the number text, while any rank above 3 shows
			// the number alongside m_objects[3]. For example, rank 2 turns on only m_objects[1].
			itemUIInfo.m_objects[0].SetActive(false);
			itemUIInfo.m_objects[1].SetActive(false);
			itemUIInfo.m_objects[2].SetActive(false);
			if(3 < allCnt)
			{
				itemUIInfo.m_potentialText.gameObject.SetActive(true);
				itemUIInfo.m_objects[3].SetActive(true);
			}
			else
			{
				itemUIInfo.m_potentialText.gameObject.SetActive(false);
				itemUIInfo.m_objects[allCnt - 1].SetActive(true);
				itemUIInfo.m_objects[3].SetActive(false);
			}

			// Without a weapon string the empty string is passed on. An empty resource ID result
			// becomes -1, and any ID of 0 or below hides the row's image instead of loading one.
			bool	isWeaponStr = scoreObj.ContainsKey("WeaponInfoStr");
			string weaponStr = isWeaponStr
				? scoreObj["WeaponInfoStr"].ToString()
				: string.Empty;
			string rscIDStr = SaveLoad.GetWeaponInfo(
				weaponStr, SaveLoad.WEAPON_STR_KEY.RESOURCE_ID);
			int resourceID = string.IsNullOrEmpty(rscIDStr) 
						   ? -1 
						   : int.Parse(rscIDStr);
			if(resourceID <= 0)
			{
				itemUIInfo.m_image.gameObject.SetActive(false);
			}
			else
			{
				GameUtility.UpdateHolyWeaponImage(resourceID, itemUIInfo.m_image);
			}

			//表示状態にする
			obj.SetActive(true);

			// The lambda captures this iteration's weaponStr and scoreObj, so each row's button
			// rebuilds the Item from its own entry when clicked, rather than from the last row
			// built.
			Button button = obj.GetComponentInChildren<Button>();
			button.onClick.AddListener(() => 
				{
					ShowItemDetail(SaveLoad.CreateItemInfo(weaponStr), scoreObj["Name"].ToString());
				});
			//リストに追加.
			m_addScoreNodeList.Add(obj);

			//初登場の時だけ詳細表示.
			if(allCnt - 1 == _startNum)
			{
				// Only rows whose rank equals the page's first rank, _startNum + 1, fill the
				// detail panel and become the tab's stored selection. With a tie at the top each
				// tied row passes this check, and the last one stays selected.
				Item item = SaveLoad.CreateItemInfo(weaponStr);
				string creatorName = scoreObj["Name"].ToString();
				ShowItemDetail(item, creatorName);
				m_selectItem_score = item;
				m_creatorName_score = creatorName;
			}
		}
		//リストのサイズ変更.
		RectTransform rectTrans = m_itemNodeParent_score.GetComponent<RectTransform>();
		// Content height is 68.8 per fetched entry plus one spare row; for example, 100 entries
		// give 68.8 × 101 = 6948.8.
		rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, 68.8f * (m_scoreNCMBobjList.Count + 1));
	}
	/*! @brief  ランキングリスト表示のコルーチン.*/
	private IEnumerator ShowWeaponListCol(int _startNum = 0)
	{
		// Same reuse path as the score list. Unlike it, this tab sends nothing first;
		// OnClick_weapon reads its rank from Network.s_myRank_weapon.
		if(null != m_addWeaponNodeList)
		{
			foreach(GameObject node in m_addWeaponNodeList)
			{
				node.SetActive(true);
			}
			yield break;
		}

		m_addWeaponNodeList = new List<GameObject>();

		//リソース読み込み.
		GameObject resObj = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/RankingNode");
		if(null == resObj)
		{
			yield break;
		}

		//ランキング上位を取得
        yield return new WaitWhile(Network.IsWaitingNetwork);
		// The third argument selects which ranking is fetched, 0 here and 1 for score attack, and
		// GetWeaponList is read back with the same value.
		Network.SetWeaponList(100, _startNum, 0);
		yield return new WaitWhile(Network.IsWaitingNetwork);
		m_weaponNCMBobjList = Network.GetWeaponList(0);

		if(null == m_weaponNCMBobjList)
		{
			m_addWeaponNodeList = null;
			yield break;
		}

		// Same tie handling as the score list, applied to TotalPoint as an int. Points 900, 900,
		// 800 from _startNum 10 give ranks 11, 11, 13.
		int	allCnt = _startNum;
		int sameCnt = 1;
        int pointBefore = int.MaxValue;
		//fetchしたランキングを出力
		foreach(NCMB.NCMBObject weaponObj in m_weaponNCMBobjList)
		{
			//Instantiateと親子関係の設定.
			GameObject obj = Instantiate(resObj, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
			obj.transform.SetParent(m_itemNodeParent_weapon.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = resObj.transform.localScale;

			ItemUIInfo itemUIInfo = obj.GetComponent<ItemUIInfo>();
			// Unlike the score list, no entry is skipped here; WeaponName, TotalPoint and
			// CreatorName are read directly from each entry.
			itemUIInfo.m_itemNameText.text = weaponObj["WeaponName"].ToString();

            int point = int.Parse(weaponObj["TotalPoint"].ToString());
            if (point < pointBefore)
			{
				allCnt += sameCnt;
				pointBefore = point;
				sameCnt = 1;
			}
			else
			{
				sameCnt++;
			}

            itemUIInfo.m_lvText.text = point.ToString();
			itemUIInfo.m_potentialText.text = allCnt.ToString();

			itemUIInfo.m_objects[0].SetActive(false);
			itemUIInfo.m_objects[1].SetActive(false);
			itemUIInfo.m_objects[2].SetActive(false);
			// The rank marker is chosen the same way as in the score list: ranks 1 to 3 get their
			// own object and the number stays hidden.
			if(3 < allCnt)
			{
				itemUIInfo.m_potentialText.gameObject.SetActive(true);
				itemUIInfo.m_objects[3].SetActive(true);
			}
			else
			{
				itemUIInfo.m_potentialText.gameObject.SetActive(false);
				itemUIInfo.m_objects[allCnt - 1].SetActive(true);
				itemUIInfo.m_objects[3].SetActive(false);
			}

			bool	isWeaponStr = weaponObj.ContainsKey("WeaponInfoStr");
			string weaponStr = isWeaponStr
				? weaponObj["WeaponInfoStr"].ToString()
				: string.Empty;
			string rscIDStr = SaveLoad.GetWeaponInfo(
				weaponStr, SaveLoad.WEAPON_STR_KEY.RESOURCE_ID);
			int resourceID = string.IsNullOrEmpty(rscIDStr) 
						   ? -1 
						   : int.Parse(rscIDStr);
			if(resourceID <= 0)
			{
				itemUIInfo.m_image.gameObject.SetActive(false);
			}
			else
			{
				GameUtility.UpdateHolyWeaponImage(resourceID, itemUIInfo.m_image);
			}

			//表示状態にする
			obj.SetActive(true);

			Button button = obj.GetComponentInChildren<Button>();
			// A clicked row's detail names the entry's CreatorName, whereas the score list uses
			// the player Name.
			button.onClick.AddListener(() => 
				{
					ShowItemDetail(SaveLoad.CreateItemInfo(weaponStr), weaponObj["CreatorName"].ToString());
				});
			//リストに追加.
			m_addWeaponNodeList.Add(obj);

			//初登場の時だけ詳細表示.
			if(allCnt - 1 == _startNum)
			{
				// The same first-rank rule applies; the chosen item becomes the weapon tab's
				// stored selection.
				Item item = SaveLoad.CreateItemInfo(weaponStr);
				string creatorName = weaponObj["CreatorName"].ToString();
				ShowItemDetail(item, creatorName);
				m_selectItem_weapon = item;
				m_creatorName_weapon = creatorName;
			}
		}
		//リストのサイズ変更.
		RectTransform rectTrans = m_itemNodeParent_weapon.GetComponent<RectTransform>();
		// Height is sized from the fetched count, the same 68.8 per row plus one spare row.
		rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, 68.8f * (m_weaponNCMBobjList.Count + 1));
	}


	/*! @brief  ランキングリスト表示のコルーチン(スコアアタック).*/
	private IEnumerator ShowScoreAttackRankingListCol(int _startNum = 0)
	{
		// Mirrors ShowWeaponListCol for ranking 1, building into its own parent and node list so
		// both tabs can stay built at the same time.
		if(null != m_addScoreAttackNodeList)
		{
			foreach(GameObject node in m_addScoreAttackNodeList)
			{
				node.SetActive(true);
			}
			yield break;
		}

		m_addScoreAttackNodeList = new List<GameObject>();

		//リソース読み込み.
		GameObject resObj = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/RankingNode");
		if(null == resObj)
		{
			yield break;
		}

		//ランキング上位を取得
        yield return new WaitWhile(Network.IsWaitingNetwork);
		// Ranking 1 is requested and then read back with the same index.
		Network.SetWeaponList(100, _startNum, 1);
		yield return new WaitWhile(Network.IsWaitingNetwork);
		m_scoreAttackNCMBobjList = Network.GetWeaponList(1);

		if(null == m_scoreAttackNCMBobjList)
		{
			m_addScoreAttackNodeList = null;
			yield break;
		}

		int	allCnt = _startNum;
		int sameCnt = 1;
        int pointBefore = int.MaxValue;
		//fetchしたランキングを出力
		foreach(NCMB.NCMBObject weaponObj in m_scoreAttackNCMBobjList)
		{
			//Instantiateと親子関係の設定.
			GameObject obj = Instantiate(resObj, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
			obj.transform.SetParent(m_itemNodeParent_scoreAttack.transform);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = resObj.transform.localScale;

			ItemUIInfo itemUIInfo = obj.GetComponent<ItemUIInfo>();
			itemUIInfo.m_itemNameText.text = weaponObj["WeaponName"].ToString();

            // Ties are handled as in the other lists: equal TotalPoint values share a rank, and
            // the next lower value skips ahead by the group size.
            int point = int.Parse(weaponObj["TotalPoint"].ToString());
            if (point < pointBefore)
			{
				allCnt += sameCnt;
				pointBefore = point;
				sameCnt = 1;
			}
			else
			{
				sameCnt++;
			}

            itemUIInfo.m_lvText.text = point.ToString();
			itemUIInfo.m_potentialText.text = allCnt.ToString();

			itemUIInfo.m_objects[0].SetActive(false);
			itemUIInfo.m_objects[1].SetActive(false);
			itemUIInfo.m_objects[2].SetActive(false);
			if(3 < allCnt)
			{
				itemUIInfo.m_potentialText.gameObject.SetActive(true);
				itemUIInfo.m_objects[3].SetActive(true);
			}
			else
			{
				itemUIInfo.m_potentialText.gameObject.SetActive(false);
				itemUIInfo.m_objects[allCnt - 1].SetActive(true);
				itemUIInfo.m_objects[3].SetActive(false);
			}

			bool	isWeaponStr = weaponObj.ContainsKey("WeaponInfoStr");
			string weaponStr = isWeaponStr
				? weaponObj["WeaponInfoStr"].ToString()
				: string.Empty;
			string rscIDStr = SaveLoad.GetWeaponInfo(
				weaponStr, SaveLoad.WEAPON_STR_KEY.RESOURCE_ID);
			int resourceID = string.IsNullOrEmpty(rscIDStr) 
						   ? -1 
						   : int.Parse(rscIDStr);
			if(resourceID <= 0)
			{
				itemUIInfo.m_image.gameObject.SetActive(false);
			}
			else
			{
				GameUtility.UpdateHolyWeaponImage(resourceID, itemUIInfo.m_image);
			}

			//表示状態にする
			obj.SetActive(true);

			Button button = obj.GetComponentInChildren<Button>();
			button.onClick.AddListener(() => 
				{
					// The detail shows the entry's CreatorName, matching the weapon tab.
					ShowItemDetail(SaveLoad.CreateItemInfo(weaponStr), weaponObj["CreatorName"].ToString());
				});
			//リストに追加.
			m_addScoreAttackNodeList.Add(obj);

			//初登場の時だけ詳細表示.
			if(allCnt - 1 == _startNum)
			{
				Item item = SaveLoad.CreateItemInfo(weaponStr);
				string creatorName = weaponObj["CreatorName"].ToString();
				ShowItemDetail(item, creatorName);
				// Stored as the score attack selection so that OnClick_scoreAttack can replay it
				// later.
				m_selectItem_scoreAttack = item;
				m_creatorName_scoreAttack = creatorName;
			}
		}
		//リストのサイズ変更.
		RectTransform rectTrans = m_itemNodeParent_scoreAttack.GetComponent<RectTransform>();
		// Same height rule: 68.8 per fetched entry plus one spare row.
		rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, 68.8f * (m_scoreAttackNCMBobjList.Count + 1));
	}

	/*! @brief  武器ボタン押下時の処理.*/
	public void OnClick_weapon()
	{
		// m_whitchShow selects the tab: 0 for score, 1 for weapon and 3 for score attack.
		// ShowItemDetail, ShowItemDetailByObjId and OnClick_toMyRank all branch on it.
		m_whitchShow = 1;

		m_itemNodeParent_score.SetActive(false);
		m_itemNodeParent_weapon.SetActive(true);
		m_itemNodeParent_island.SetActive(false);
        m_itemNodeParent_scoreAttack.SetActive(false);

		// The scroll view is rebound to this tab's list, with its parent as the viewport and the
		// list itself as the scrolled content.
		m_scrollRect.viewport = m_itemNodeParent_weapon.transform.parent.GetComponent<RectTransform>();
		m_scrollRect.content  = m_itemNodeParent_weapon.GetComponent<RectTransform>();

		m_headerImgScore.SetActive(false);
		m_headerImgWeapon.SetActive(true);
		m_headerImgIsland.SetActive(false);
        m_headerImgScoreAttack.SetActive(false);

		m_scoreBtnCanvasGroup.alpha = 1.0f;
		// The active tab's button is dimmed to half alpha and the others stay at full.
		m_weaponBtnCanvasGroup.alpha = 0.5f;
		m_islandBtnCanvasGroup.alpha = 1.0f;
        m_scoreAttackBtnCanvasGroup.alpha = 1.0f;

		ShowWeaponLayer();

		// The list build was only started, so this rank is whatever Network already holds, not a
		// value from the new fetch.
		int	rank = Network.s_myRank_weapon;
        m_myRankText.text = (0 == rank) ? "-" : rank.ToString();

		// Replays the weapon tab's stored selection. ShowItemDetail returns early when that item's
		// type is NONE, leaving the panel as it was.
		ShowItemDetail(m_selectItem_weapon, m_creatorName_weapon);

		// The island background stays off for each of the three list tabs handled here.
		m_islandBG.SetActive(false);
		m_normalBG.SetActive(true);
	}

	/*! @brief  スコアボタン押下時の処理.*/
	public void OnClick_score()
	{
		m_whitchShow = 0;

		m_itemNodeParent_score.SetActive(true);
		m_itemNodeParent_weapon.SetActive(false);
		m_itemNodeParent_island.SetActive(false);
        m_itemNodeParent_scoreAttack.SetActive(false);

		m_scrollRect.viewport = m_itemNodeParent_score.transform.parent.GetComponent<RectTransform>();
		m_scrollRect.content  = m_itemNodeParent_score.GetComponent<RectTransform>();

		m_headerImgScore.SetActive(true);
		m_headerImgWeapon.SetActive(false);
		m_headerImgIsland.SetActive(false);
        m_headerImgScoreAttack.SetActive(false);

		m_scoreBtnCanvasGroup.alpha = 0.5f;
		m_weaponBtnCanvasGroup.alpha = 1.0f;
		m_islandBtnCanvasGroup.alpha = 1.0f;
        m_scoreAttackBtnCanvasGroup.alpha = 1.0f;

		ShowRankingLayer();

		// On a first build, ShowRankingListCol sets this text again after its score send
		// completes.
		int	rank = Network.s_myRank_score;
        m_myRankText.text = (0 == rank) ? "-" : rank.ToString();

		ShowItemDetail(m_selectItem_score, m_creatorName_score);

		m_islandBG.SetActive(false);
		m_normalBG.SetActive(true);
	}

	/*! @brief  スコアアタックボタン押下時の処理.*/
    public void OnClick_scoreAttack()
	{
		m_whitchShow = 3;

		m_itemNodeParent_score.SetActive(false);
		m_itemNodeParent_weapon.SetActive(false);
		m_itemNodeParent_island.SetActive(false);
        m_itemNodeParent_scoreAttack.SetActive(true);

		m_scrollRect.viewport = m_itemNodeParent_scoreAttack.transform.parent.GetComponent<RectTransform>();
        m_scrollRect.content = m_itemNodeParent_scoreAttack.GetComponent<RectTransform>();

        m_headerImgScoreAttack.SetActive(true);
		m_headerImgWeapon.SetActive(false);
		m_headerImgIsland.SetActive(false);
		m_headerImgScore.SetActive(false);

		m_scoreBtnCanvasGroup.alpha = 1.0f;
		m_weaponBtnCanvasGroup.alpha = 1.0f;
		m_islandBtnCanvasGroup.alpha = 1.0f;
        m_scoreAttackBtnCanvasGroup.alpha = 0.5f;

        ShowScoreAttackRankingLayer();

        // The score attack rank is likewise read from Network as it currently stands.
        int rank = Network.s_myRank_scoreAttack;
        m_myRankText.text = (0 == rank) ? "-" : rank.ToString();

        ShowItemDetail(m_selectItem_scoreAttack, m_creatorName_scoreAttack);

		m_islandBG.SetActive(false);
		m_normalBG.SetActive(true);
	}

	/*! @brief  自分の物まで移動ボタン押下時の処理.*/
	public void OnClick_toMyRank()
	{
		if(0 == m_whitchShow)
		{
			// Nothing happens when the active tab has no rank, meaning 0 or below.
			if(0 >= Network.s_myRank_score)
			{
				return;
			}
			// When the player's entry is not among the fetched rows, every built list is cleared
			// and this tab is refetched from offset rank - 4. For rank 150 the page starts at
			// offset 146, so displayed ranks begin at 147 and the player's row is fourth. The
			// detail lookup then runs after that build.
			if(ShowItemDetailByObjId(Network.s_userInfo_obj_id, Network.s_userName))
			{
				//移動.
				RectTransform rectTrans = m_itemNodeParent_score.GetComponent<RectTransform>();
				// Slides the list by 68.8 per row for rank - 1 - Network.s_highScore_topIdx rows
				// over 0.4 seconds. For rank 12 with a top index of 0, the target Y is 68.8 × 11 =
				// 756.8.
				rectTrans.transform.DOLocalMoveY(68.8f * (Network.s_myRank_score - 1 - Network.s_highScore_topIdx), 0.4f);
				return;
			}
			//更新.
			ClearData();
			// The detail is looked up once the new page has been fetched and built.
			StartCoroutine(ShowItemDetailByObjIdCol(ShowRankingListCol(Network.s_myRank_score - 4), Network.s_userInfo_obj_id));
		}
		else if(1 == m_whitchShow)
		{
			if(0 >= Network.s_myRank_weapon)
			{
				return;
			}
			// Same steps for the weapon tab, keyed by the weapon score object ID and the weapon
			// top index.
			if(ShowItemDetailByObjId(Network.s_weaponScore_obj_id, Network.s_userName))
			{
				//移動.
				RectTransform rectTrans = m_itemNodeParent_weapon.GetComponent<RectTransform>();
				rectTrans.transform.DOLocalMoveY(68.8f * (Network.s_myRank_weapon - 1 - Network.s_weaponScore_topIdx), 0.4f);
				return;
			}
			//更新.
			ClearData();
			StartCoroutine(ShowItemDetailByObjIdCol(ShowWeaponListCol(Network.s_myRank_weapon - 4), Network.s_weaponScore_obj_id));
		}
		else if(3 == m_whitchShow)
		{
			if(0 >= Network.s_myRank_scoreAttack)
			{
				return;
			}
			// Same steps for the score attack tab, with its own object ID, rank and top index.
			if(ShowItemDetailByObjId(Network.s_weaponScore_obj_id_scoreAttack, Network.s_userName))
			{
				//移動.
				RectTransform rectTrans = m_itemNodeParent_scoreAttack.GetComponent<RectTransform>();
				rectTrans.transform.DOLocalMoveY(68.8f * (Network.s_myRank_scoreAttack - 1 - Network.s_highScore_scoreAttack_topIdx), 0.4f);
				return;
			}
			//更新.
			ClearData();
			StartCoroutine(ShowItemDetailByObjIdCol(ShowScoreAttackRankingListCol(Network.s_myRank_scoreAttack - 4), Network.s_weaponScore_obj_id_scoreAttack));
		}
	}

	/// <summary>
	/// Runs the given list build to completion inside this coroutine, so the object ID lookup sees
	/// the freshly fetched list rather than the one just cleared.
	/// </summary>
	private IEnumerator ShowItemDetailByObjIdCol(IEnumerator _showListCol, string _objID)
	{
		yield return StartCoroutine(_showListCol);
		ShowItemDetailByObjId(_objID, Network.s_userName);
	}

	/// <summary>
	/// Shows the entry with the given object ID from the current tab's list. It returns false when
	/// the tab has no list or no entry matches, and OnClick_toMyRank treats that as a cue to
	/// refetch.
	/// </summary>
	private bool ShowItemDetailByObjId(string _objID, string _creatorName)
	{
		List<NCMB.NCMBObject> bufList = null;
		// Any tab value other than 0, 1 or 3 leaves bufList null, so the lookup returns false.
		switch(m_whitchShow)
		{
			case 0:
				bufList = m_scoreNCMBobjList;
				break;
			case 1:
				bufList = m_weaponNCMBobjList;
				break;
			case 3:
				bufList = m_scoreAttackNCMBobjList;
				break;
		}
		if(null == bufList)
		{
			return false;
		}

		NCMB.NCMBObject	selectWeaponObj = null;
		bool	isFind = false;
		// The whole list is scanned without stopping early, so if object IDs repeat, the last
		// match is shown.
		foreach(NCMB.NCMBObject weaponObj in bufList)
		{
			if(weaponObj.ObjectId != _objID)
			{
				continue;
			}

			selectWeaponObj = weaponObj;
			isFind = true;
		}
		if(!isFind)
		{
			return false;
		}

		bool	isWeaponStr = selectWeaponObj.ContainsKey("WeaponInfoStr");
		string weaponStr = isWeaponStr
			? selectWeaponObj["WeaponInfoStr"].ToString()
			: string.Empty;
		ShowItemDetail(SaveLoad.CreateItemInfo(weaponStr), _creatorName);
		return true;
	}

	/*! @brief  武器詳細表示.*/
	private void ShowItemDetail(Item _item, string _creatorName)
	{
		// Items of type NONE are ignored outright: no sound plays, no selection is stored and the
		// panel keeps what it showed.
		if(Item.TYPE_WEAPON.NONE == _item.m_weaponType)
		{
			return;
		}

		GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1.0f, 0.5f);

		// The selection is stored under the current tab so that switching tabs can replay it. Any
		// value other than 0 or 1 counts as score attack.
		if(0 == m_whitchShow)
		{
			m_selectItem_score = _item;
			m_creatorName_score = _creatorName;
		}
		else if(1 == m_whitchShow)
		{
			m_selectItem_weapon = _item;
			m_creatorName_weapon = _creatorName;
		}
		else
		{
			m_selectItem_scoreAttack = _item;
			m_creatorName_scoreAttack = _creatorName;
		}

		// Clearing first hides the island-only widgets and anything left over from the previous
		// item before the panel is refilled.
		ClearItemDetail();
		Debug.Log("詳細表示" + _item.m_explainText);

		List<string>	potentialTextList = new List<string>();
		List<string>	valueTextList     = new List<string>();
		// The saved potential string is split into parallel lists of names and values. Each list
		// is joined into one text, so the two columns line up row by row.
		SaveLoad.SplitSaveWeaponPotentialStr(_item.m_potentialTextBySave,
											 ref potentialTextList,
											 ref valueTextList);
		m_potentialText.gameObject.SetActive(true);
		m_potentialText.text = GameUtility.CreateBRstrByList(potentialTextList);
		m_itemUIInfo.m_potentialTextValue.gameObject.SetActive(true);
		m_itemUIInfo.m_potentialTextValue.text = GameUtility.CreateBRstrByList(valueTextList);
		m_itemUIInfo.m_weaponTotalScore.transform.parent.gameObject.SetActive(true);
		m_itemUIInfo.m_weaponTotalScore.text = _item.GetTotalScore().ToString();
		m_itemUIInfo.m_creatorNameText.text = _creatorName;
		m_itemUIInfo.m_creatorNamePlate.SetActive(true);

		//武器名描画.
		bool isList = GameUtility.UpdateItemTexAndName(m_itemDetailObj, _item,
													   m_nameText, m_levelText, m_weaponImage,
													   false);
		// When UpdateItemTexAndName returns false, the image and total score panel are hidden, and
		// an item with an empty saved potential string also gets a blank level text.
		if(!isList) //in List ならスコアに関するレイアウト関連不要.
		{
			m_weaponImage.gameObject.SetActive(false);
			if(_item.m_potentialTextBySave == string.Empty) //素材武器の時.
			{
				m_itemUIInfo.m_lvText.text = string.Empty;//レベルを表示しない.
			}
			m_itemUIInfo.m_weaponTotalScore.transform.parent.gameObject.SetActive(false);
		}

		// Holy items turn on both the title mark and the particle; all other items turn both off.
		bool isHoly = _item.CheckHoly();
		m_itemUIInfo.m_holyTitleMark.SetActive(isHoly);
		m_itemUIInfo.m_particle.SetActive(isHoly);
		
		//聖剣説明.
		if(null != m_expText &&
			!string.IsNullOrEmpty(_item.m_swordExplainText))
		{
			// Line breaks are removed so the explanation shows as one continuous run of text.
			string swordExplainText = _item.m_swordExplainText
									.Replace("\n", string.Empty);
			m_expText.text = swordExplainText;
		}
		else
		{
			m_expText.text = string.Empty;
		}
	}

	/*! @brief  島詳細表示.*/
	private void ShowIslandDetail(List<IslandInfo> _islandInfoList, string _masterName)
	{
		// The first island supplies the sword drawn in the name and image area, so the list must
		// contain at least one entry.
		IslandInfo	island = _islandInfoList[0];

		StringBuilder islandPosText = new StringBuilder();
		StringBuilder swordListText = new StringBuilder();

		int	i = 0;
		foreach (IslandInfo buf in _islandInfoList)
		{
			// At most five islands are listed, each adding one line for its position word and one
			// for its sword name, in list order.
			if (5 <= i)
			{
				break;
			}
			islandPosText.Append(GameCommonManager.GetInstance().m_islandManager.CreatePosWord(buf.m_isLandID));
			islandPosText.Append("\n");
			swordListText.Append(buf.m_holySword.m_name);
			swordListText.Append("\n");
			++i;
		}
		// The strings are built first and the panel is cleared only just before being filled, so
		// no blank state lasts between steps.
		ClearItemDetail();
		m_potentialText.gameObject.SetActive(true);
		m_potentialText.text = islandPosText.ToString();
		// The title and sword list are widgets that ClearItemDetail hides, so they appear only on
		// this island path.
		m_islandListTitle.gameObject.SetActive(true);
		m_islandSwordListText.gameObject.SetActive(true);
		m_islandSwordListText.text = swordListText.ToString();
		m_itemUIInfo.m_creatorNameText.text = _masterName;
		m_itemUIInfo.m_creatorNamePlate.SetActive(true);
		

		//武器名描画.
		bool isList = GameUtility.UpdateItemTexAndName(m_itemDetailObj, island.m_holySword,
													   m_nameText, m_levelText, m_weaponImage,
													   false);
		if(!isList) //in List ならスコアに関するレイアウト関連不要.
		{
			m_weaponImage.gameObject.SetActive(false);
			if(island.m_holySword.m_potentialTextBySave == string.Empty) //素材武器の時.
			{
				m_itemUIInfo.m_lvText.text = string.Empty;//レベルを表示しない.
			}
			m_itemUIInfo.m_weaponTotalScore.transform.parent.gameObject.SetActive(false);
		}

		// Unlike ShowItemDetail, this path always turns on the holy mark and particle.
		m_itemUIInfo.m_holyTitleMark.SetActive(true);
		m_itemUIInfo.m_particle.SetActive(true);

		//聖剣説明.
		if(null != m_expText &&
			!string.IsNullOrEmpty(island.m_holySword.m_swordExplainText))
		{
			string swordExplainText = island.m_holySword.m_swordExplainText
									.Replace("\n", string.Empty);
			m_expText.text = swordExplainText;
		}
		else
		{
			m_expText.text = string.Empty;
		}
	}

	/*! @brief  詳細表示初期化.*/
	private void ClearItemDetail()
	{
		// Resets every widget that ShowItemDetail or ShowIslandDetail may fill, so each call
		// starts from a blank panel.
		m_potentialText.text = string.Empty;
		m_itemUIInfo.m_creatorNameText.text = string.Empty;
		m_itemUIInfo.m_creatorNamePlate.SetActive(false);
		m_itemUIInfo.m_weaponTotalScore.transform.parent.gameObject.SetActive(false);
		m_weaponImage.gameObject.SetActive(false);
		m_levelText.text = string.Empty;
		m_nameText.text = string.Empty;
		m_itemUIInfo.m_holyTitleMark.SetActive(false);
		m_itemUIInfo.m_particle.SetActive(false);
		m_expText.text = string.Empty;
		m_itemUIInfo.m_potentialTextValue.text = string.Empty;
		// The value column's alignment is set back to upper center on every reset.
		m_itemUIInfo.m_potentialTextValue.alignment = TextAnchor.UpperCenter;
		m_islandListTitle.gameObject.SetActive(false);
		m_islandSwordListText.gameObject.SetActive(false);

	}
}
