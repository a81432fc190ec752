/*
 * Acts as the scene-wide singleton hub for a Unity survival game. Awake sets the static instance,
 * picks the language, loads text tables and caches sibling manager components, and other code
 * reaches them through GetInstance. StartGame fixes the mode and resolution, then hands off to the
 * StartGameCol coroutine, which resets score, day and day-night state, rebuilds islands, enemies,
 * items and crafting, and then clears m_isGameOver so that Update starts driving play. Each frame,
 * Update handles the Escape key, pause, item updates, the material swaps that make trees between
 * camera and player see-through, the one-second clock that moves from day to evening to night, and
 * the death sequence that saves records and opens the game-over layer. Pause and Resume freeze and
 * thaw enemies, the player and every DOTween tween together, and the tutorial popups call them
 * around their close callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameCommonManager : MonoBehaviour
{
	/// <summary>
	/// Language used by every text lookup here; LoadLanguage overwrites it from the saved setting
	/// or the system language before any table is read.
	/// </summary>
	public static LoadCSV.LOCALIZE_TYPE s_settedLang = LoadCSV.LOCALIZE_TYPE.JAPANESE;
	public const float AUTO_STA_HEAL_RATE = 0.2f;//体力自動回復割合
	public static bool s_cannotEnterHouse = false;//敵がいる場合は入れない

    //ゲーム設定先情報
    public enum GAME_MODE
    {
        FREE_RUN,
        DAYS_LIMIT,
    }
    /// <summary>
    /// Chosen in StartGame: mode 2 selects DAYS_LIMIT and anything else selects FREE_RUN.
    /// DAYS_LIMIT changes the BGM choice, skips the go-home and HP tutorials, and leaves the
    /// halfway save flag alone on death.
    /// </summary>
    public static GAME_MODE s_gameMode = GAME_MODE.FREE_RUN;//フリーラン
    /// <summary>
    /// True only when StartGame was called with mode 1, where the run restores halfway data instead
    /// of starting fresh.
    /// </summary>
    public static bool s_isHalfwayMode = false;//中断モードフラグ
    /// <summary>
    /// In DAYS_LIMIT mode, reaching this many days makes IsClearScoreAttack true and makes
    /// PlayBGMbyDay pick BGM10.
    /// </summary>
    public static readonly int MAX_DAY_SCORE_ATTACK = 10;
    public static readonly float STA_START_RATE = 1.8f;//何倍使えるか
    public static readonly int NUM_HOLY_SWORD = 222;//溶岩入りの剣
    /// <summary>
    /// Second count at which Update switches the sky to evening; three seconds later the go-home
    /// tutorial may show.
    /// </summary>
    private static int TIME_FOR_EVENING = 70;//夜に突入するまでの時間
    /// <summary>
    /// Length of a day in seconds and the max of the day gauge. At this count the sky turns to
    /// night and m_isNight is set, and m_passTime stops growing one step after it.
    /// </summary>
    private static int TIME_FOR_NIGHT = 100;//夜になって戻るまでの時間
    public static float s_volume_bgm = 0.5f;
    public static float s_volume_se = 0.5f;
    public static float s_knockBack = 1.0f;
    public static string[] s_tipsString;

	/// <summary>
	/// Set in Awake and returned by GetInstance; it is null until this component's Awake has run.
	/// </summary>
	private static GameCommonManager instance;//シングルトン用

	[SerializeField] public Canvas m_mainCanvas;
	[SerializeField] public GameObject m_enemyGageParent;

	[SerializeField] public EffectManager m_effectManager;//エフェクトマネージャー（are）
	[SerializeField] public AudioManager m_audioManager;//オーディオマネージャー
	/// <summary>
	/// The four trap managers share the MushroomManager type; Awake gives each its own
	/// Item.TYPE_ITEM, and StartGameCol refreshes all four with UpdateMushroomInfo.
	/// </summary>
	[SerializeField] public MushroomManager m_mushroomManager;//仕掛けのマッシュルームの更新処理を管理するマネージャー
	[SerializeField] public MushroomManager m_pitfallsBtnManager;//仕掛けの落とし穴の更新処理を管理するマネージャー
	[SerializeField] public MushroomManager m_firePlaceManager;//仕掛けのたき火の更新処理を管理するマネージャー
	[SerializeField] public MushroomManager m_waraManager;//仕掛けのやの更新処理を管理するマネージャー

	[SerializeField] public LoadingMarkManager m_loadingMarkManager;//ロードマーク（クネクネ回るクラゲのやつの外側の輪っかの部分の、エフェクトの動きを制御
	[SerializeField] private GameObject Player;
	[SerializeField] public float DIR_CAN_ACTIVE_ITEM_BUTTON;//チェスト開ける等のボタンが表示される範囲

	[SerializeField] public Text m_text_gem;
	[SerializeField] private Text m_text_score;//スコアUIテキスト
	[SerializeField] public Text m_text_age;//日数
	[SerializeField] private CircleGage m_age_circleGage;//朝夕夜ゲージ
	[SerializeField] public GameObject m_gameOverLayer;//ゲームオーバー画面
	[SerializeField] private Text m_scoreText;        //ゲームオーバー時のスコアテキスト

	[SerializeField] private GameObject m_openingLayer;//オープニング表示
	[SerializeField] private ItemLayer m_itemLayer;//アイテム一覧画面
	[SerializeField] private CraftLayer m_craftLayer;//クラフト一覧画面
	[SerializeField] private ButtonManager m_buttonManager;//各ボタンのコールバックを管理するクラス
	public GameObject m_AlertRedImage;//赤画面点滅（指輪を外すとき等）
	public GameObject m_buttonsParent;//左右入れ替えの際、全ボタン群を包む親
	[SerializeField] public GameObject m_ageTextObj;
	[SerializeField] public Text m_flavorText;
	[SerializeField] public Text m_UIText;//フキダシUI
	[SerializeField] public Text m_UIText2;
	/// <summary>
	/// Indexed by ID_BLOCK_BG values through GetBlockBG, so elements 0, 1 and 2 must line up with
	/// BLOCK_BG_1000, BLOCK_BG_2000 and BLOCK_BG_FRONT_1000.
	/// </summary>
	[SerializeField] public GameObject[] m_blockBGs;
	[SerializeField] public GameObject m_loadingImage;//ロード用
	[SerializeField] public WordCreateLayer m_wordCreateLayer;//ワード作成画面
	[SerializeField] public MiniWorldMap m_miniWorldMap;
	[SerializeField] public NextDayInfoLayer m_nextDayInfoLayer;//新しい一日が始まったときのレイヤー
	[SerializeField] public EndingLayer m_endingLayer;	        //エンディング画面
	[SerializeField] public Popup m_agreementPopup;		//利用規約のポップ
	[SerializeField] public Popup m_agreementPopup2;		     //アプリ起動時の利用規約ポップ（タイトル時
	[SerializeField] public HighAndLowLayer m_highAndLowLayer;	//ハイアンドロゥ間違えると罰金
	[SerializeField] public Popup m_halfwayStartPopup;	//途中から完了と思った時に再開して完了

	/// <summary>
	/// Tracks whether the children of m_buttonsParent are currently mirrored, so ChangeButtonsPos
	/// flips them only when the saved setting differs.
	/// </summary>
	private bool m_isSetButtonLeft;//ボタンを左側に配置済みか

	private DebugManager m_debugManager;
	[SerializeField] private GameObject m_debugCanvasObj;
	[SerializeField] private CustomButtonEx m_debugCustomBtn;

	/// <summary>
	/// Real-time stamp and frame tally for the FPS readout; every half second Update reports frames
	/// over elapsed seconds and resets both.
	/// </summary>
	private float prevTime;
	private int frameCount;

	public GageManager m_gageManager { get; set; }//ゲージマネージャー（体力とか出る左下のUIまわり）
	public ItemManager m_itemManager { get; private set; }//アイテム更新処理をたくさん管理する
	public ItemPopManager m_ItemPopManager { get; private set; }//アイテム出現管理（木の実を出したりしてる
	public EnemyPopManager m_enemyPopManager { get; private set; }//敵出現管理
	public EnemyManager m_enemyManager { get; private set; }//敵管理
	public ResourceManager m_resManager { get; private set; }//リソース読み込み管理
	public CraftManager m_craftManager { get; private set; }//クラフトに関する管理
	public FoodManager m_foodManager { get; private set; }//食料ストックの管理
	public IslandManager m_islandManager { get; private set; }//島の管理
	public ConstPosManager m_constPosManager { get; private set; }//座標管理
	public PurchaseManager m_purchaseManger { get; private set; }//アイテム購入管理
	public PitfallsManager m_pitfallsManager { get; private set; }//落とし穴設置時の更新を管理
	public HomeManager m_homeManager { get; set; }//巣の管理
	public SkyboxManager m_skyBoxManager { get; private set; }//スカイボックス管理
	public EndingManager m_endingManager { get; private set; }
	public BillingSystem m_billingObj { get; private set; }//iosのみ使用。これで課金処理を行う。

	/// <summary>
	/// Looks the CharaBase up on every call; most of the per-frame and start-up code reaches the
	/// player through here.
	/// </summary>
	public CharaBase GetPlayer() { return Player.GetComponent<CharaBase>();}

	public enum ID_BLOCK_BG
	{
		NONE = -1,
		BLOCK_BG_1000 = 0,
		BLOCK_BG_2000 = 1,
		BLOCK_BG_FRONT_1000 = 2,
	}

	// Slot ids of ConstPosManager
	public enum ID_PLATE_SIZE
	{
		SIZE_3 = 3,
		SIZE_6 = 6,
		SIZE_7 = 7,
		SIZE_9 = 9,
		SIZE_12 = 12,
	}

	// Ids of word_table
	public enum ID_FIELD_TEXT
	{
		TEXT_79 = 79,
		TEXT_80 = 80,
		TEXT_81 = 81,
		TEXT_82 = 82,
		TEXT_83 = 83,
		TEXT_84 = 84,
		TEXT_85 = 85,
		TEXT_86 = 86,
		TEXT_97 = 97,
		TEXT_100 = 100,
	}

	// Craft slots
	public enum ID_PUT
	{
		PUT_1 = 0,
		PUT_2 = 1,
	}

	public const char SPACE_ZENKAKU = '　';
	public const char SPACE_HANKAKU = ' ';
	public const string STR_NEWLINE = "\n";
	public const string STR_LV = "Lv.";

	//背景が会えばそれを返す
	public GameObject GetBlockBG(ID_BLOCK_BG _id)
	{
		if ( _id == ID_BLOCK_BG.NONE)
		{
			return null;
		}

		return m_blockBGs[(int)_id];
	}

	//あらかじめ指定したサイス
	public class CWeaponSizeMap
	{
		public Item.TYPE_WEAPON itemType;
		public float defaultScale;
		public float scaleUp;
		public float defaultAtkSpeed;
		public float atkSpeedUp;
		public float defaultAnimTimeAtk;
		public float animTimeDown;
		public CharaBase.STATE_PLAYER anim;

		public CWeaponSizeMap(Item.TYPE_WEAPON _itemType, float _defaultScale, float _scaleUp, float _defaultAtkSpeed, float _atkSpeedUp, float _defaultAnimTimeAtk, float _animTimeDown, CharaBase.STATE_PLAYER _anim)
		{
			itemType = _itemType;
			defaultScale = _defaultScale;
			scaleUp = _scaleUp;
			defaultAtkSpeed = _defaultAtkSpeed;
			atkSpeedUp = _atkSpeedUp;
			defaultAnimTimeAtk = _defaultAnimTimeAtk;//100が1f
			animTimeDown = _animTimeDown;//アニメの速度上げ
			anim = _anim;
		}

	}
	/// <summary>
	/// Arguments follow the constructor order: itemType, defaultScale, scaleUp, defaultAtkSpeed,
	/// atkSpeedUp, defaultAnimTimeAtk, animTimeDown, anim.
	/// </summary>
	public static List<CWeaponSizeMap> WEAPON_PARAM_MAP = new List<CWeaponSizeMap>()
	{
		new CWeaponSizeMap( Item.TYPE_WEAPON.SPEAR_001, 0.57f, 0.2f, 1.2f, 0.1f, 0.6f, 0.04f, CharaBase.STATE_PLAYER.ATTACK_SPEAR_VERY_SHORT),
		new CWeaponSizeMap( Item.TYPE_WEAPON.SWORD_001, 0.30f, 0.05f, 2.5f, 0.1f, 1.0f, 0.04f, CharaBase.STATE_PLAYER.ATTACK_SWORD ),
		new CWeaponSizeMap( Item.TYPE_WEAPON.SWORD_HOLY_001, 0.5f, 0.03f, 2.5f, 0.05f, 1.0f, 0.04f, CharaBase.STATE_PLAYER.ATTACK_SWORD ),
	};

	private bool m_isGameOver = true;//trueならゲームオーバー//trueに初期化しとくことでゲーム開始まで更新処理が走らないようにしている　
	/// <summary>
	/// Accumulates Time.deltaTime in Update. Each time it reaches one second, the score gains 10
	/// and the day clock ticks.
	/// </summary>
	private float m_oneTimeCnt = 0;//１秒カウンタ

	/// <summary>
	/// Drawn in StartGameCol with the int overload of Random.Range(0, 77), so it lies between 0 and
	/// 76.
	/// </summary>
	public int m_randSeed { get; private set; }//現在のレベルでのランダムシード（マップ生成等に使う


	//テキストファイルから読み込み
	public LoadCSV m_textLoader { get; private set; }//敵名等の文字列をCSVから読みとるクラス。読みたい言語をここでセットして利用
	public LoadCSV m_textLoader_ending { get; set; }//エンディング文
	public LoadCSV m_textLoader_word { get; set; }//ワード文
	public LoadCSV m_textLoader_swordName { get; set; }//剣名
	public LoadCSV m_textLoader_explainWord { get; set; }//ワード操作方法と効果１〜３
	public LoadCSV m_textLoader_longText { get; set; }//長文

	public WarpSystem m_nowWarpSystem { get; set; }//ひとつのワープポイントを管理してるクラス。現在ワープ中のやつ。カメラに渡すために使ってる。

	public bool IsGameOver() { return m_isGameOver; }//ゲーム中かどうかを取得
	/// <summary>
	/// Sets the flag and returns true. Update then skips item updates, see-through handling, death
	/// checks and the day clock until StartGameCol clears the flag.
	/// </summary>
	public bool SetGameOver() { return m_isGameOver = true; }//ゲームオーバーに（すべての更新処理が止まる）

	public ItemLayer GetItemLayer() { return m_itemLayer; }
	public CraftLayer GetCraftLayer() { return m_craftLayer; }
	public ButtonManager GetButtonManager() { return m_buttonManager; }
	public OpeningScene GetOpeningLayer() { return m_openingLayer.GetComponent<OpeningScene>(); }
	public DebugManager GetDebugManager() { return m_debugManager; }

	public float m_score { get; private set; }//現在のスコア
	/// <summary>
	/// 0 means no weapon has been recorded yet. UpdateBestWeaponID replaces it only with a positive
	/// id whose SaveLoad total point beats the current one, and StartGameCol resets it to 0.
	/// </summary>
	public int m_weaponScoreWeaponID { get; private set; }//ランキングボード作成に使う装備ID

	public bool IsGamePause() { return m_isPause; }//ポーズ中

	private bool m_isPause = false;

	public Vector3 m_fieldOffset;
	public NOW_SCENE m_nowScene = NOW_SCENE.TITLE;//現在のシーン

	/// <summary>
	/// Set when m_passTime reaches TIME_FOR_NIGHT and cleared by ResetDayLight.
	/// </summary>
	public bool m_isNight { get; private set; }//trueなら夜中

	public enum DEATH_REASON
	{
		GASHI,
		DAMAGED,
		WATER,
		GASHI_NIGHT,
		NUM,
	};
	public DEATH_REASON m_deathReason { get; set; }
	/// <summary>
	/// Holds display text for each death reason; NUM has no entry.
	/// </summary>
	public static Dictionary<DEATH_REASON, string> DEATH_REASON_STR = new Dictionary<DEATH_REASON,string>
	{
		{ DEATH_REASON.GASHI, "飢え" },
		{ DEATH_REASON.DAMAGED, "獣からの傷" },
		{ DEATH_REASON.WATER, "溺れた" },
		{ DEATH_REASON.GASHI_NIGHT, "就寝中に餓死" },
	};

	/// <summary>
	/// Looks m_deathReason up in DEATH_REASON_STR, so a reason with no entry there, such as NUM,
	/// makes the indexer throw KeyNotFoundException.
	/// </summary>
	public string GetDeathReason()
	{
		return DEATH_REASON_STR[m_deathReason];
	}

	public enum NOW_SCENE
	{
		TITLE,				//タイトル、ゲーム開始前など
		GAME,				//ゲーム中（ハウスもふくむ
		BOSS,				//ボス
		EVENT,				//イベントシーン。会話とか
		GAMEOVER,			//ゲームオーバー
	};

	public int m_passDay { get; set; }//生き残ってる日数

	/// <summary>
	/// Days survived as a fraction: m_passDay plus the share of TIME_FOR_NIGHT already passed. For
	/// example, day 3 at m_passTime 50 gives 3 + 50/100 = 3.5. Once m_passTime goes past
	/// TIME_FOR_NIGHT, to 101, it reads as the next whole day, 4.
	/// </summary>
	public float m_passDayF
	{
		get
		{
			if (TIME_FOR_NIGHT < m_passTime)//夜になって床についたのなら１進める
			{
				return m_passDay + 1;
			}
			return m_passDay + (float)m_passTime / (float)TIME_FOR_NIGHT;
		}
	}

	/// <summary>
	/// Seconds into the current day. Update raises it once per second while it is at most
	/// TIME_FOR_NIGHT, so it stops at TIME_FOR_NIGHT + 1, and ResetDayLight sets it back to 0.
	/// </summary>
	public uint m_passTime = 0;//経過時間。１秒進むごとに１増える
	/// <summary>
	/// Copy of m_passTime from the previous tick; Update compares the two so that the evening,
	/// tutorial and night events fire only on the tick where the count changes.
	/// </summary>
	private uint m_passTimeOld = 0;//夜中演出に入った時に、度々入らないように古い時間を記憶しておく

	//BGM再生
	public void PlayBGMbyDay( AudioManager.ID_BGM _playID = AudioManager.ID_BGM.NUM )
	{
		AudioManager.ID_BGM id = AudioManager.ID_BGM.BGM1;
		float fadeSpd = 0.5f;

		//強制指定があればそれに従う
		if ( _playID != AudioManager.ID_BGM.NUM )
		{
			id = _playID;
		}
		else if( m_nowScene == NOW_SCENE.BOSS )
		{
			id = AudioManager.ID_BGM.BGM9;//戦闘			
		}
		else if (s_gameMode == GAME_MODE.DAYS_LIMIT && MAX_DAY_SCORE_ATTACK <= m_passDay)
		{
			id = AudioManager.ID_BGM.BGM10;//エンディング
		}
		else if (1 < m_passDay && 1f <= GetInstance().m_foodManager.m_stockNumFloat )
		{
			id = AudioManager.ID_BGM.BGM7;//余裕のあるメルヘンをかける
		}
		else
		{
			// Three-day blocks alternate: days 0-2 give 0 (BGM2), days 3-5 give 1 (BGM3) and days
			// 6-8 give 0 again. For day 4, 4 / 3 = 1 and 1 % 2 = 1, so BGM3 plays.
			int i = (m_passDay / 3) % 2;
			if (0 == i)
			{
				id = AudioManager.ID_BGM.BGM2;//通常時
			}
			else
			{
				id = AudioManager.ID_BGM.BGM3;//個火の夜
			}
		}

		// Returning early keeps a track that is already playing from restarting with a fade.
		if ( m_audioManager.GetPlayBGMID() == (int)id )
		{
			return;//既にかかってるならスルー
		}

		switch (id)
		{
			case AudioManager.ID_BGM.BGM9://戦闘時はでかいのでちょっと下げる
			case AudioManager.ID_BGM.BGM7://IDが７は音がでかいので少し下げて再生
				// These two tracks get a fade value of 0.15 instead of the default 0.5.
				fadeSpd = 0.15f;
				break;
		}

		//途中で切り替わるのはかっこ悪いので１秒くらい　濃くして止める
		m_audioManager.PlayBGMwithFadeOut(id, 1.0f, fadeSpd);
	}

	//クリアタイルアタック中かどうかを取得
	public bool IsClearScoreAttack()
	{
		if ( s_gameMode == GAME_MODE.DAYS_LIMIT && MAX_DAY_SCORE_ATTACK <= GetInstance().m_passDay)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Runs before Start and before StartGameCol. The language must be settled before the word,
	/// long-text and explain tables are built and before LoadPotentialText reads localized strings.
	/// </summary>
	private void Awake()
	{
        // s_loaded stays true only while Awake runs and is set back to false at its end.
        s_loaded = true;
		m_debugCanvasObj.SetActive(false);

        //ログを残さない
        Debug.unityLogger.logEnabled = false;

		// LoadLanguage runs first so that s_settedLang is final before the instance is published
		// and the text tables are created.
		LoadLanguage();
		instance = this;
		//セットされている言語情報に従って読み込む
		m_textLoader_word = new LoadCSV("table/word_table");
		m_textLoader_longText = new LoadCSV("table/longText_table");
		m_textLoader_explainWord = new LoadCSV("table/wordCreateWord_table");

		LoadPotentialText();

		// Each manager below is taken from this same GameObject with GetComponent, so it must be
		// attached here; a missing one leaves its property null.
		m_debugManager = this.GetComponent<DebugManager>();
		m_gageManager = this.GetComponent<GageManager>();
		m_itemManager = this.GetComponent<ItemManager>();
		m_ItemPopManager = this.GetComponent<ItemPopManager>();
		m_enemyPopManager = this.GetComponent<EnemyPopManager>();
		m_enemyManager = this.GetComponent<EnemyManager>();
		m_resManager = this.GetComponent<ResourceManager>();
		m_craftManager = this.GetComponent<CraftManager>();
		m_foodManager = this.GetComponent<FoodManager>();
		m_islandManager = this.GetComponent<IslandManager>();
		m_constPosManager = this.GetComponent<ConstPosManager>();
		m_purchaseManger = this.GetComponent<PurchaseManager>();

		//仕掛けのたき火、マッシュルームを管理するマネージャークラスの仕掛けノードを指定しておく
		m_mushroomManager.m_itemType = Item.TYPE_ITEM.MUSHROOM_COMEON;
		m_pitfallsBtnManager.m_itemType = Item.TYPE_ITEM.PITFALLS;
		m_firePlaceManager.m_itemType = Item.TYPE_ITEM.FIRE_PLACE;
		m_waraManager.m_itemType = Item.TYPE_ITEM.WARA;

		m_pitfallsManager = this.GetComponent<PitfallsManager>();
		m_skyBoxManager = this.GetComponent<SkyboxManager>();
		m_endingManager = this.GetComponent<EndingManager>();
		m_billingObj = this.GetComponent<BillingSystem>();

		// The raycast in TransObject hits only colliders on the TREE layer.
		m_layerMask = LayerMask.GetMask(new string[] { "TREE" } );

		// Single replacement material that AlphaObject puts on every blocking object.
		m_transMat = new Material(Shader.Find("Custom/DitherTransparent"));
		//アプリ開いた時点でユーザーIDを取得しておく
		Network.s_userName = SaveLoad.Load<string>( SaveLoad.SAVE_KEY.USER_NAME);
		// An empty or missing saved name falls back to normal text 65.
		Network.s_userName = string.IsNullOrEmpty(Network.s_userName) ? GameUtility.SearchNormalText(65) : Network.s_userName;
		Network.s_userInfo_obj_id = SaveLoad.Load<string>(SaveLoad.SAVE_KEY.OBJ_ID_USER_DATA);
		Network.s_weaponScore_obj_id = SaveLoad.Load<string>(SaveLoad.SAVE_KEY.OBJ_ID_WEAPON_DATA);
		Network.s_weaponScore_obj_id_scoreAttack = SaveLoad.Load<string>(SaveLoad.SAVE_KEY.OBJ_ID_WEAPON_DATA_SCORE_ATTACK);

		s_loaded = false;
	}

    // Use this for initialization
    void Start ()
    {
        //OpeningSceneにあったら移動
        s_tipsString = new string[]
		{
			m_textLoader_longText.SearchText(2, 0, s_settedLang),
			m_textLoader_longText.SearchText(3, 0, s_settedLang),
			m_textLoader_longText.SearchText(4, 0, s_settedLang),
			m_textLoader_longText.SearchText(5, 0, s_settedLang),
			m_textLoader_longText.SearchText(6, 0, s_settedLang),
			m_textLoader_longText.SearchText(7, 0, s_settedLang),
			m_textLoader_longText.SearchText(8, 0, s_settedLang),
			m_textLoader_longText.SearchText(9, 0, s_settedLang),
			m_textLoader_longText.SearchText(10, 0, s_settedLang),
			m_textLoader_longText.SearchText(11, 0, s_settedLang),
			m_textLoader_longText.SearchText(12, 0, s_settedLang),
		};
	}


	// Update is called once per frame
	void Update ()
    {

        // Escape handling runs before the pause check so that the back key still works while the
        // game is paused.
        UpdateAndroid();


		//ポーズ中は何も更新しない
		if ( m_isPause )
		{
			return;
		}


		//ゲームオーバーでなければアイテム更新
		if (!m_isGameOver)
		{
			// Items advance only during play; a paused frame has already returned above.
			m_itemManager.UpdateLocal(Time.deltaTime);
		}


        //フレームレート表示

		m_shaderResetCnt += Time.deltaTime;
		// Once more than a second has gathered, every swapped material is restored. Objects still
		// between camera and player are swapped again by TransObject later in the same frame while
		// play is active, because the dictionary is now empty.
		if (1 < m_shaderResetCnt)
		{
			m_shaderResetCnt = 0;
			ResetShader();
		}

		float now = Time.realtimeSinceStartup;
		float deltaTime = now - prevTime;
		frameCount++;
		// Example: 30 frames over 0.5 seconds shows "fps 60".
		if (0.5 <= deltaTime)
		{
			m_debugManager.m_FPS.text = "fps " + frameCount / deltaTime; //文字列のFPSの表示を切り替え
			frameCount = 0;
			prevTime = Time.realtimeSinceStartup;
		}

		// Everything below needs an active run. While m_isGameOver is true, including before
		// StartGameCol finishes, the frame ends here.
		if ( m_isGameOver )
		{
			return;
		}

		TransObject();//フェンスや木で遮られた星は自動で透過を行っている。

		// Death is read from the player's m_isDeath. Setting m_isGameOver first keeps this block
		// from running again on later frames.
		if ( GetPlayer().m_isDeath)//ゲームオーバー
		{
			m_isGameOver = true;
			// Only a free run erases the halfway save flag on death; a days-limit run leaves it as
			// it is.
			if ( s_gameMode == GAME_MODE.FREE_RUN)
			{
				SaveLoad.Save<bool>( SaveLoad.SAVE_KEY.IS_HALFWAY_DATA , false );//中断データ削除
			}
			m_gageManager.GetTiredGage().StopRedImageFlash();
			GetInstance().m_audioManager.PlayBGMwithFadeOut(AudioManager.ID_BGM.BGM6, 0.5f, 0.3f);

			bool isNewWeaponScore = false;
			// Records are saved before the sequence starts, and the last callback captures the two
			// new-record flags for the game-over screen.
			isNewWeaponScore = SaveLoad.SaveWeaponRankInfoIf(m_weaponScoreWeaponID, s_gameMode);//スコアを自己アタックの武器別で保存

			SaveLoad.SaveDictionaryData();//図鑑開放の経緯を記録した配列を保存

			bool isNewScoreDays = SaveLoad.SaveDaysScoreIf();

			// The first step sets Time.timeScale to 0.4, and DOTween intervals run on scaled time
			// by default, so the 0.4 interval lasts about one real second before normal speed
			// returns. 0.2 seconds later the game-over layer pops in and all enemies are cleared.
			DG.Tweening.Sequence seq = DOTween.Sequence();
			seq.AppendCallback(() =>
			{
				Time.timeScale = 0.4f;//スローモーションにしてからゲームオーバー画面に移行

				GameUtility.ShowRedFlash(GetInstance().m_AlertRedImage, 0.3f, 2);

			});
			seq.AppendInterval(0.4f);
			seq.AppendCallback(() =>
			{
				Time.timeScale = 1.0f;//スローモーションにしてからゲームオーバー画面に移行
			});

			seq.AppendInterval(0.2f);
			seq.AppendCallback(() =>
			{
				GameUtility.Boyon(m_gameOverLayer, 0.2f, 1.2f, 1.0f); 
				m_gameOverLayer.GetComponent<GameOverScene>().Init(isNewScoreDays, isNewWeaponScore, 0.2f);//ゲームオーバー画面を出す
				m_enemyManager.ClearAllEnemy();
			});
		}

		//１秒
		m_oneTimeCnt += Time.deltaTime;
		// The counter is reset to 0 rather than reduced by one, so leftover fractions of a second
		// are dropped.
		if (1 <= m_oneTimeCnt)
		{
			AddScore(10);
			m_oneTimeCnt = 0;
			//1秒カウンタをここで使えばいいかな
			if (m_passTime <= TIME_FOR_NIGHT)
			{
				m_passTime++;
				m_age_circleGage.UpdateValue(m_passTime);
				
				//経過時間が変わった瞬間に朝から夕方に
				if (m_passTimeOld != m_passTime)
				{
					// In the morning part, a light at or below zero intensity is raised to 0.1 and
					// light index 0 is applied again.
					if (m_passTime < TIME_FOR_EVENING && GetInstance().m_skyBoxManager.m_light.intensity <= 0)
					{
						GetInstance().m_skyBoxManager.m_light.intensity = 0.1f;
						GetInstance().m_skyBoxManager.ChangeLight(0, false);
					}

					// Light index 1 is used at evening and 2 at night; the evening popup is
					// skipped in a boss scene.
					if (TIME_FOR_EVENING == m_passTime)
					{
						GetInstance().m_skyBoxManager.ChangeLight(1, false);//夕焼けへ				
						if ( m_nowScene != NOW_SCENE.BOSS) { GameUtility.ShowPopupNoneBtnAtConstPos(1, GameUtility.SearchNormalText(66), 3.0f); }
					}
					else if (TIME_FOR_EVENING+3 == m_passTime)
					{
						// The go-home tutorial shows only in free run, when no warp is moving,
						// outside a boss scene and when FlgManager.InputFlg returns true for its
						// key. It appears 1.5 seconds later and pauses the game until it is
						// closed.
						if (s_gameMode != GAME_MODE.DAYS_LIMIT && !WarpSystem.s_isMoving && FlgManager.InputFlg("Prefab/UI/Tutorial_go_home")
                            && m_nowScene != NOW_SCENE.BOSS )
						{
							DG.Tweening.Sequence seqAgain = DOTween.Sequence();
							seqAgain.AppendInterval(1.5f);//最初のwarpから時間が経っている場合は１秒くらい待機させる
							seqAgain.AppendCallback(() =>
							{
								//チュートリアルポップ
								Pause();
								// The close callback plays the cancel sound and calls Resume,
								// undoing the Pause just above.
								GameUtility.ShowPopupByName("Prefab/UI/Tutorial_go_home", "hoge", null,null, () =>
								{
									GetInstance().m_audioManager.PlaySE(GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL);
									Resume();
								}, new Vector3(0, 30, 0), ID_BLOCK_BG.BLOCK_BG_2000);
							});
						}
					}
					else if (TIME_FOR_NIGHT == m_passTime)
					{
						GetInstance().m_skyBoxManager.ChangeLight(2, false);//夜へいく
						GameUtility.ShowPopupNoneBtnAtConstPos(3, GameUtility.SearchNormalText(67), 5.0f);
						// m_isNight stays true until ResetDayLight. m_passTime still rises once
						// more, to TIME_FOR_NIGHT + 1, and then the clock stops.
						m_isNight = true;
					}
				}
				m_passTimeOld = m_passTime;
            }

		}
	}

	public int GetTimeForNight()
	{
		// TIME_FOR_NIGHT is an int and m_passTime a uint, so the subtraction is done as a long and
		// can go below zero. At m_passTime 101 it gives -1, which is clamped to 0.
		int n = (int)(TIME_FOR_NIGHT - m_passTime);
		return n < 0 ? 0 : n;
	}

	/// <summary>
	/// Ends a cleared run by clearing the halfway flag, stopping game updates and saving weapon,
	/// high-score, dictionary and day records. Unlike the death path and GameClearScoreAttack, it
	/// does not open the game-over screen itself.
	/// </summary>
	public void GameOverByClear()
	{
		SaveLoad.Save<bool>(SaveLoad.SAVE_KEY.IS_HALFWAY_DATA, false);//中断データ削除
		m_isGameOver = true;
		m_gageManager.GetTiredGage().StopRedImageFlash();

		//ランキングに使用する武器別のスコア
		bool isNewWeaponScore = false;
		isNewWeaponScore = SaveLoad.SaveWeaponRankInfoIf(m_weaponScoreWeaponID, s_gameMode);//武器別のpt。スコアメリケン達成したらこれを使ってランキング表示

		bool isNewScoreScore = SaveLoad.SaveHighScoreIf((int)m_score, m_weaponScoreWeaponID);//最高得点。IDでなくていい

		SaveLoad.SaveDictionaryData();//図鑑開放の経緯を記録した配列を保存

		bool isNewScoreDays = SaveLoad.SaveDaysScoreIf();

	}

	/// <summary>
	/// Ends a cleared days-limit run: saves the same records as GameOverByClear, then opens the
	/// game-over layer at once and clears all enemies. It does not change the halfway save flag.
	/// </summary>
	public void GameClearScoreAttack()
	{
		m_isGameOver = true;
		m_gageManager.GetTiredGage().StopRedImageFlash();

		//ランキングに使用する武器別のスコア
		bool isNewWeaponScore = false;
		isNewWeaponScore = SaveLoad.SaveWeaponRankInfoIf(m_weaponScoreWeaponID, s_gameMode);

		//scoreは自己ベストを表示する画面で使う
		bool isNewScoreScore = SaveLoad.SaveHighScoreIf((int)m_score, m_weaponScoreWeaponID);

		SaveLoad.SaveDictionaryData();//図鑑開放の経緯を記録した配列を保存
		bool isNewScoreDays = SaveLoad.SaveDaysScoreIf();

		GameUtility.Boyon(m_gameOverLayer, 0.2f, 1.2f, 1.0f);
		m_gameOverLayer.GetComponent<GameOverScene>().Init(isNewScoreDays, isNewWeaponScore, 0.2f);//ゲームオーバー画面を出す
		m_enemyManager.ClearAllEnemy();
	}

	public Camera GetMainCamera()
	{
		return Camera.main;
	}

	public CameraCtrl GetMainCameraCtrl()
	{
		return Camera.main.GetComponent<CameraCtrl>();
	}

	/// <summary>
	/// The score is kept as a float and shown with Mathf.RoundToInt, which rounds halves to the
	/// even neighbour, so 12.5 shows as 12.
	/// </summary>
	public void	AddScore( float _value )
	{
		m_score += _value;
		m_text_score.text = Mathf.RoundToInt( m_score ).ToString();
	}



	//リザルト画面に移動した際に、武器別ランキング一覧の左下に表記する画像を決定するのに使われる同じIDの武器で一番に高スコアの武器のリザルトを保存しておく
	public void UpdateBestWeaponID(int _weaponID)
	{
		if (_weaponID <= 0)
		{
			return;
		}

		int currentBestPoint = 0;
		if (0 < m_weaponScoreWeaponID)
		{
			currentBestPoint = SaveLoad.GetTotalPoint(m_weaponScoreWeaponID);
		}

		
		int newPoint = SaveLoad.GetTotalPoint(_weaponID);

		//ハイスコア武器報告
		if (currentBestPoint < newPoint)
		{
			m_weaponScoreWeaponID = _weaponID;
		}
	}


	/// <summary>
	/// Shows the day count at once. After 2 seconds it shows the age text with a random flavor
	/// line; the home exit and BGM change happen immediately.
	/// </summary>
	public void	AddDayEffect()//1日経過したときに実行される演出
	{
		m_text_age.text = m_passDay.ToString();

		Sequence seq = DOTween.Sequence();
		seq.AppendInterval(2);//2秒待機

		seq.AppendCallback(() =>
		{
			m_ageTextObj.transform.Find("Text_value").GetComponent<Text>().text = m_passDay.ToString();
			GameUtility.ShowCanvasObjAndFadeOut(m_ageTextObj, 2.0f, "AgeText");
			string str = "今天也要加油哦!";
			// The int overload excludes 3, so results are 0, 1 or 2; a result of 2 keeps the
			// default string.
			switch(Random.Range(0,3))
			{
				case 0:
					str = GameUtility.SearchNormalText(68);//"生存して明日をむかえられて幸せだ"
					break;
				case 1:
					str = GameUtility.SearchNormalText(69);//"星をあつめてランキング上位が夢だ"
					break;
			}
			GameUtility.ShowFlavorText(str, 2.0f);
 
		});
		Debug.Log("けもの声再生" +Time.deltaTime );

		GetInstance().m_buttonManager.OnClick_exitHome();

		// BGM4 (ID 3) is left playing instead of being replaced by the day's music.
		if( m_audioManager.GetPlayBGMID() != (int)AudioManager.ID_BGM.BGM4 )//３は最後の個火の夜
		{
			PlayBGMbyDay();
		}
	}

	/// <summary>
	/// Starts a new day: the gauge goes back to zero with max TIME_FOR_NIGHT, and both time
	/// counters are zeroed so the evening and night events can fire again. The daytime light is
	/// applied at once (second argument true), and night is cleared.
	/// </summary>
	public void ResetDayLight()
	{ 
		m_age_circleGage.Reset();
		m_age_circleGage.SetMax(TIME_FOR_NIGHT);
		m_age_circleGage.UpdateValue(0);
		m_passTime = 0;
		m_passTimeOld = 0;
		GetInstance().m_skyBoxManager.ChangeLight(0,true);
		
		m_isNight = false;
	}

	//////////////////////////////透過/////////////////
	private Dictionary<GameObject, Material> m_transObjDic = new Dictionary<GameObject, Material>();
	private Material m_transMat;
	/// <summary>
	/// Seconds since the last ResetShader; Update restores the materials once this passes one.
	/// </summary>
	float m_shaderResetCnt = 0;

	//キャラとカメラの間にオブジェクトがあれば透明に変える処理
	public void TransObject(){

		Vector3 dir = GetPlayer().transform.position - GetMainCamera().transform.position;
		Ray ray = new Ray(GetMainCamera().transform.transform.position, dir);
		RaycastHit[] hits;
		hits = Physics.RaycastAll( ray, 100, m_layerMask );
		foreach( RaycastHit hit in hits )
		{
			if (m_transObjDic.ContainsKey(hit.transform.gameObject) )
			{
				continue;
			}
			AlphaObject(hit.transform.gameObject);
		}
	}

	//引数のオブジェクトのマテリアルを差し替えて透明に変える関数
	public void AlphaObject(GameObject _obj){

		//すでに透明リストにある場合は差し替え
		if( m_transObjDic.ContainsKey( _obj ) ){
			// For an object already in the list, only the reset timer restarts, which puts off the
			// next ResetShader.
			m_shaderResetCnt = 0;

			return;
		}

		Material nowMat = _obj.transform.GetComponent<Renderer>().sharedMaterial;

		m_transObjDic.Add( _obj, nowMat );

		_obj.transform.GetComponent<Renderer>().sharedMaterial = m_transMat;
	}


	//透過設定を解除する
	void ResetShader()
	{
		// Assigns back every stored material, then empties the dictionary so the next TransObject
		// call starts fresh.
		foreach	(KeyValuePair<GameObject, Material> _pair in m_transObjDic)
		{
			_pair.Key.transform.GetComponent<Renderer>().sharedMaterial = _pair.Value;//透過前の木や柱に戻す
		}
		m_transObjDic.Clear ();
	}

	private int m_layerMask;


	/// <summary>
	/// Any open popup is destroyed before the item list opens or closes.
	/// </summary>
	public void OpenItemLayer()
	{
		GameUtility.DestroyAllPopup();
		m_itemLayer.Open();
	}
	public void CloseItemLayer( bool _isCloseBlackBG = true)
	{
		GameUtility.DestroyAllPopup();
		m_itemLayer.Close(_isCloseBlackBG);
	}

	public void OpenCraftLayer()
	{
		m_craftLayer.Open();
	}

	public void CloseCraftLayer(bool _isResetAll = true)
	{
		m_craftLayer.Close(_isResetAll);
	}

	public bool s_loaded;

	//タイトル画面を開く
	public void OpenOpenignLayer(bool _isHighScoreAnd50)
	{
		m_gameOverLayer.SetActive(false);
		OpeningScene script = m_openingLayer.GetComponent<OpeningScene>();
		m_openingLayer.SetActive(true);
		script.Init();
		GoogleAdmob.ShowBanner();
		bool isShownAd = GoogleAdmob.ShowInterStitial();
		if (!isShownAd && _isHighScoreAnd50)
		{
			GameUtility.ShowRequestReview();
		}
	}

    /// <summary>
    /// Reads the saved left-hand setting, where 1 means left. Only when it differs from
    /// m_isSetButtonLeft does it mirror each child of m_buttonsParent across local x = 0. A second
    /// call with the same setting does nothing, and switching back mirrors the buttons to where
    /// they were.
    /// </summary>
    public void ChangeButtonsPos()
    {
        bool isSettingLeft = 1 == SaveLoad.Load<int>(SaveLoad.SAVE_KEY.SETTING_BUTTON_IS_LEFT);
        if (isSettingLeft == m_isSetButtonLeft)
        {
            //すでに実行済みならリターン
            return;
        }
        m_isSetButtonLeft = !m_isSetButtonLeft;

        for (int i = 0; i < m_buttonsParent.transform.childCount; i++)
        {
            Transform t_obj = m_buttonsParent.transform.GetChild(i);

            if (null == t_obj)
            {
                continue;
            }
            t_obj.transform.localPosition = new Vector3(-t_obj.transform.localPosition.x, t_obj.transform.localPosition.y, t_obj.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Mode 0 starts a fresh free run, 1 resumes a halfway free run and 2 starts a days-limit run;
    /// any other value behaves like 0 here and in StartGameCol.
    /// </summary>
    public void StartGame( int _mode = 0 )
    {
        s_isHalfwayMode = (1 == _mode);

        if ( _mode == 2)
        {
            s_gameMode = GAME_MODE.DAYS_LIMIT;
        }
        else
        {
            s_gameMode = GAME_MODE.FREE_RUN;
        }


        //ゲーム開始時に解像度を半分にする
        float resolutionScale = 1332f / OpeningScene.SIZE_DEFAULT_HEIGHT;
        if (resolutionScale > 1)
        {
            resolutionScale = 1;
        }
        int width = (int)( OpeningScene.SIZE_DEFAULT_WIDTH * resolutionScale );
        int height = (int)( OpeningScene.SIZE_DEFAULT_HEIGHT * resolutionScale );
        // Runs full screen with a preferred refresh rate of 15.
        Screen.SetResolution(width, height, true, 15);

        GoogleAdmob.HideBanner();
        GameUtility.DestroyAllPopup();
        // The rest runs as a coroutine over several frames; until it clears m_isGameOver, Update
        // does no game work.
        StartCoroutine(StartGameCol( _mode ));
    }
    

	//ボタンイベント：ゲーム開始
	public IEnumerator StartGameCol( int _mode = 0)
	{
        m_nowScene = NOW_SCENE.GAME;

        GameObject sliderObj = m_loadingImage.transform.Find("Slider").gameObject;
        sliderObj.SetActive(true);
        Slider loadingSlider = sliderObj.GetComponent<Slider>();
        loadingSlider.value = 0.0f;


		CanvasGroup canvasGroup = m_loadingImage.GetComponent<CanvasGroup>();
		canvasGroup.alpha = 1;
		m_loadingImage.SetActive(true);

		// Alpha is already 1, so this fade holds it at 1; the 0.2 second wait gives the loading
		// image time to show.
		canvasGroup.DOFade(1, 0.2f);
		//ロードしてる画像分待つ
		yield return new WaitForSeconds(0.2f);

        m_score = 0;
        m_weaponScoreWeaponID = 0;//ランキングに使う装備IDを初期化
        //曜日表示をといだ
        m_passDay = 1;
        m_text_age.text = "1";
		ResetDayLight();
        m_nextDayInfoLayer.Init();
        m_endingLayer.Init();

        //エンディング表示状態の初期化
        EndingFlgManager.m_isShowEnding = false;
        EndingFlgManager.m_endTrueEnding = false;

        //各リソースの準備が終わるまで待つ
        while ( ! GetInstance().m_resManager.IsResLoaded() )
        {
            yield return null;
        }

        loadingSlider.value = 0.2f; yield return null;
        m_islandManager.LoadIslandTemplate();
        m_islandManager.ReCreateIslands();

        //各リソースをインスタンス
        m_homeManager.Init();
        ChangeButtonsPos();//左右ボタンの入れ替えをする

        int startIslandIdx = OpeningScene.IDX_START_ISLAND;//ユニーク座標から出現する
        Island island = m_islandManager.GetIsland(startIslandIdx);


        PlayerController playerCtrl = GetPlayer().GetComponent<PlayerController>();
        playerCtrl.Init();
        playerCtrl.HideFollowUI();

        // Places the player at a fixed offset from the start island and sets a fixed facing.
        GetPlayer().transform.position = island.GetPosition() + new Vector3(11, 0.5f, -13);
        GetPlayer().transform.eulerAngles = new Vector3(12.3f, 75, 0);

        GetPlayer().PlayAnimForce(CharaBase.STATE_PLAYER.IDLE);

        loadingSlider.value = 0.3f;
        yield return null;

        // Every island must be loaded before enemies and items are popped onto them.
        while (!m_islandManager.IsLoadedAllIsland() )
        {
            yield return null;
        }

        //ユニークIDは破棄する
        SaveLoad.m_uniqIDDic.Clear();

        m_randSeed = Random.Range(0, 77);//ランダムシードを初期化（この数の段階によって別のマップが出来る

        loadingSlider.value = 0.4f;
        yield return null;

        //アタッチしてる素手を外す
        GetPlayer().RemoveWeapon();

        //敵をスタート地点にいる超弱い奴だけ　ポッポさせると、入れ替わった時に生成し忘れが出てくる
        m_enemyPopManager.m_monster_field_level = 0;
        // The field level is set to 0 before enemies are cleared and popped again. The coroutine
        // is awaited, so items are popped only after it ends.
        m_enemyManager.ClearAllEnemy();
        yield return StartCoroutine(m_enemyPopManager.PopAllEnemyCol());

        //アイテムポップ制御開始
        m_itemManager.ClearItems();
        m_ItemPopManager.StartPop();
        m_ItemPopManager.PopAllItems();

		//島情報を初期化
		m_miniWorldMap.UpdateIslandInfoSymple( startIslandIdx );
		m_miniWorldMap.UpdateIslandArrowIcon( startIslandIdx );
        m_islandManager.UpdateIslandUIInfo(island);

        loadingSlider.value = 0.5f;
        yield return null;

        m_foodManager.ClearFoodStock();
		// The full heal comes after the food stock is emptied.
		GetPlayer().HealAll(false);//回復　スピードアップ状態でも反映される
		GetInstance().m_homeManager.m_canSleep = false;

		m_gameOverLayer.SetActive(false);
		m_openingLayer.SetActive(false);

		//クラフト制御をリセット
		m_craftManager.ResetMargeItem();
		m_craftLayer.ResetLayer();//クラフトの並び順配列をリセットしてからちいき
		//マッシュルームの個別更新処理関係をリセット
		m_mushroomManager.UpdateMushroomInfo();
		m_pitfallsBtnManager.UpdateMushroomInfo();
		m_firePlaceManager.UpdateMushroomInfo();
		m_waraManager.UpdateMushroomInfo();


        //チュートリアルが立て続けに出ないように終わるまでGroupOfItemButtonはactive false
        m_buttonManager.m_itemButtonGroup.gameObject.SetActive(false);
        loadingSlider.value = 0.6f;
        yield return null;

        //記録石が呼ばれた時に発動する文章を求めておく
        m_textLoader = new LoadCSV( "table/story_table");
        m_textLoader_ending = new LoadCSV("table/ending_table");

		m_textLoader_swordName = new LoadCSV("table/swordName_table");
        loadingSlider.value = 0.7f;
        yield return null;//ロードバーを安大橋進ませる処理が入っているのでここで数フレーム動くようにする

        //野良猫はいるだけ♪
        int catNum = GetInstance().m_purchaseManger.GetPurchaseInfo().cat_num;
        // Intervals add up along the sequence, so cat i appears after 0.5 × (0 + 1 + … + i)
        // seconds: 0, 0.5, 1.5 and 3.0 seconds for the first four.
        Sequence catSeq = DOTween.Sequence();//流れるように出すようにしておく
        for ( int i = 0; i < catNum; i++ )
        {
			string catName = string.Empty;
			// Random.Range(0, 6) returns 0 to 5, so one of the six cases always sets a prefab
			// path.
			switch(Random.Range(0,6 ) )
			{
				case 0:
					catName = "Prefab/FreeAnimal/Cat";
					break;
				case 1:
					catName = "Prefab/FreeAnimal/Cat_orange";
					break;
				case 2:
					catName = "Prefab/FreeAnimal/Cat_white";
					break;
				case 3:
					catName = "Prefab/FreeAnimal/Cat_brown";
					break;
				case 4:
					catName = "Prefab/FreeAnimal/Cat_buchi";
					break;
				case 5:
					catName = "Prefab/FreeAnimal/Cat_black2";
					break;
			}

			// The float overload includes both ends, so the scale runs from 1.5 to 2.5; the int
			// ranges for x and z exclude their maximum, giving -8 to 7 and -8 to 4.
			float scale = Random.Range(1.5f, 2.5f );
			GameObject cat = GameUtility.CreateObject(catName, island.GetPosition() + new Vector3( Random.Range( -8, 8 ), 0.5f, Random.Range( -8, 5) ) , new Vector3( scale, scale, scale), Random.Range(0, 360));
			//野良猫も落とし穴に落ちてくれる
			cat.gameObject.SetActive(false);
			// Each cat is registered as a non-enemy animal while still inactive; the sequence
			// callback activates it later.
			m_enemyManager.m_noneEnemyAnimlList.Add(cat);
			catSeq.AppendInterval(0.5f * i);
			catSeq.AppendCallback(() =>
			{
				cat.gameObject.SetActive(true);
			});
        }
        loadingSlider.value = 0.8f;
        yield return null;//ロードバーを安大橋進ませる処理が入っているのでここで数フレーム動くようにする

        //中断モード時は武器情報その他のデータを反映
        if ( 1 == _mode )
        {
            // On failure, the run falls back to mode 0 for the rest of this coroutine, so the
            // fresh-start animation and tutorials play, while s_isHalfwayMode set in StartGame
            // stays true.
            bool isSuccess = HalfwaySaveManager.LoadHalwayData();
            if (!isSuccess)
            {
                Debug.Log("error: 中断データ無いのに中断スタートで入った");
                _mode = 0;
            }
            else
            {
                //体力UI表示開始
                playerCtrl.SetFollowUI();
                playerCtrl.ShowFollowUI();
                //最初のboyonのエフェクトの中で使われてるぴょんぴょんさせる＆戻すコード
                GameUtility.Boyon(m_buttonManager.m_itemButtonGroup.gameObject, 0.2f, 1.2f, 0.8f, 0.0f, 0.0f);
            }
        }

        loadingSlider.value = 1.0f;
        yield return null;

        // NUM lets PlayBGMbyDay choose by day and scene, and it returns early if that track is
        // already playing.
        PlayBGMbyDay( AudioManager.ID_BGM.NUM );//何かのBGMがかかってる場合はスルー//背景が黒になるにはこのように時間が必要

        // Resumed runs keep the loading image up here and fade it later, after the sleep step.
        if (_mode != 1 )
        {
            //ロード画像をフェードアウト
            sliderObj.SetActive(false);
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                canvasGroup.DOFade(0, 0.6f);
            });
            seq.AppendInterval(0.6f);
            seq.AppendCallback(() =>
            {
                m_loadingImage.SetActive(false);
            });
        }

        GetInstance().m_audioManager.PlaySE( GetInstance().GetMainCamera().transform.position, AudioManager.ID_SE.BIRD, 1.0f, 0.5f);

       
        //キャラ立ち上がらせ演出・カメラアニメ

        if (_mode != 1 )
		{
			// Fresh start: stand-up animation, a 3 second wait, idle, then the player's tilt is
			// levelled over one second, keeping only its yaw.
			GetPlayer().PlayAnimForce( CharaBase.STATE_PLAYER.DIE_UP, true);

			yield return new WaitForSeconds(3);//エンジェルが寝るアニメ後待機

			GetPlayer().PlayAnimForce( CharaBase.STATE_PLAYER.IDLE, true);
			 
			GetPlayer().transform.DOLocalRotate( new Vector3( 0, GetPlayer().transform.localEulerAngles.y, 0 ), 1.0f );

            yield return new WaitForSeconds(1);
			// Play begins here, before the tutorial popups, so the day clock and death checks
			// already run while they are queued.
			m_isGameOver = false;//ゲーム中に変更
			StartTutorial();



            //以下「体力UI、アイテム、マッシュルーム」チュートリアルを開始してから表示

            playerCtrl.SetFollowUI();
            playerCtrl.ShowFollowUI();


            //HPバー満タン後、ボタンがあるよの表示
            {
                // Drops a stone, a branch, two home meats and one meat at offsets above the
                // player.
                Vector3 p = GetPlayer().transform.position + new Vector3(-5, 10, 6);
                m_ItemPopManager.PopObj(island, Item.TYPE_ITEM.STONE, Item.TYPE_WEAPON.NONE, true, false, _isAddManager: true, _pos: p);
                p = GetPlayer().transform.position + new Vector3(-10, 10, 8);
                m_ItemPopManager.PopObj(island, Item.TYPE_ITEM.BLANCH, Item.TYPE_WEAPON.NONE, true, false, _isAddManager: true, _pos: p);

                p = GetPlayer().transform.position + new Vector3(-15, 10, 9);
                m_ItemPopManager.PopObj(island, Item.TYPE_ITEM.HOME_MEATS, Item.TYPE_WEAPON.NONE, true, false, _isAddManager: true, _pos: p);


                //何か食べてる最中にザッコ投げ解消になる
                p = GetPlayer().transform.position + new Vector3(-16, 10, 10);
                m_ItemPopManager.PopObj(island, Item.TYPE_ITEM.HOME_MEATS, Item.TYPE_WEAPON.NONE, true, false, _isAddManager: true, _pos: p);
                p = GetPlayer().transform.position + new Vector3(-13, 10, 10);
                m_ItemPopManager.PopObj(island, Item.TYPE_ITEM.MEAT, Item.TYPE_WEAPON.NONE, true, false, _isAddManager: true, _pos: p);

            }


            GameUtility.ShowFlavorText(GameUtility.SearchNormalText(63), 2);
			yield return new WaitForSeconds( 0.5f );//上の演出が表示された後に待つ

			// The HP tutorial shows only in free run when FlgManager.InputFlg returns true for its
			// key; otherwise the item buttons just bounce.
			if ( s_gameMode ==  GAME_MODE.DAYS_LIMIT || !FlgManager.InputFlg("Prefab/UI/Tutorial_HP") )
			{
				//ぴょんぴょんさせる//入力許可コルーチンの中でもやってる解放用
				GameUtility.Boyon( m_buttonManager.m_itemButtonGroup.gameObject, 0.2f, 1.2f, 0.8f, 0.0f, 0.0f);
				
			}
			else
			{
				//ゲーム開始直後チュートリアル
				
				Pause();
				// The game is paused before the popup, and its close callback resumes and then
				// bounces the item buttons.
				GameUtility.ShowPopupByName("Prefab/UI/Tutorial_HP", "hoge", null, ()=>
				{
					GetInstance().m_audioManager.PlaySE(GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL);
					Resume();
					//ぴょん
					GameUtility.Boyon(m_buttonManager.m_itemButtonGroup.gameObject, 0.2f, 1.2f, 0.8f, 0.0f, 0.0f);
				}, null, new Vector3(0, 0, 0), ID_BLOCK_BG.BLOCK_BG_2000);
			}
		}
		else//中断から再開
		{
			// uint.MaxValue means no equipped weapon was saved; an id for which SearchHaveItem
			// returns null is skipped.
			uint equipID = SaveLoad.Load<uint>(SaveLoad.SAVE_KEY.HALFWAY_EQUIP_ID);
			if( equipID != uint.MaxValue )
			{
				Item weapon = GetInstance().m_itemManager.SearchHaveItem(equipID);
				if (!object.ReferenceEquals(null, weapon))
				{
					// The island id is set to the start island before equipping, and the equip
					// coroutine is awaited.
					GetPlayer().status.IslandID = OpeningScene.IDX_START_ISLAND;
					yield return StartCoroutine(GetInstance().m_itemManager.EquipWeapon(weapon));
				}
			}
			GetPlayer().transform.position = GetInstance().m_homeManager.transform.position;


			yield return new WaitForSeconds(1.0f);//ロード完了演出

			// Allows sleeping, then sleeps without the effect while the loading image is still up.
			GetInstance().m_homeManager.m_canSleep = true;
			m_buttonManager.OnClick_sleep( false );//エフェクト無しで寝る
			yield return new WaitForSeconds(1.0f);//朝のエフェクト後、ロードの黒画面が消える～

			sliderObj.SetActive(false);

			//ロード画像をフェードアウト
			{
				Sequence seq = DOTween.Sequence();//初スタートでは無い場合は、フルスクリーンの白いフェードアウトエフェクト
				seq.AppendCallback(() =>
				{
					canvasGroup.DOFade(0, 0.6f);
				});
				seq.AppendInterval(0.6f);
				seq.AppendCallback(() =>
				{
					m_loadingImage.SetActive(false);
				});
				yield return new WaitForSeconds(1.2f);//エフェクト演出待機
			}

			// Play starts only after the 1.2 second wait, which covers the 0.6 second fade.
			m_isGameOver = false;
		}
	}

	//ゲーム開始後チュートリアルをどこで開始させるかと、チュートリアル１が終わったらを分けていれることにしました。ゲーム開始して最初の攻撃が入ったらそのタイミングでいれる。
	void StartTutorial()
	{
		// Shows normal text 64 for 8 seconds, starting 8 seconds after the call; because this is a
		// DOTween sequence, Pause freezes the delay too.
		Sequence seq = DOTween.Sequence(); 
		seq.AppendInterval(8);//攻撃演出後、ミニマップUIが表示されなくなっている
		seq.AppendCallback(() =>
		{
			//ゲーム開始時にボタンチュートリアルからチュートリアル１に変更　移動を先に説明したかった

			GameUtility.ShowPopupNoneBtnAtConstPos(1, GameUtility.SearchNormalText(64), 8.0f);
		});
	}

	private void LoadPotentialText()
	{
		// Builds three lookups: potential keys to fixed Chinese labels, keys to labels in the
		// current language, and those Chinese labels to the same localized labels. The last two
		// read SearchNormalText, so they must be rebuilt after a language change. "strong" uses
		// text 129 and "nockBack" uses 128.
		Item.m_potentioalJapanese = new Dictionary<string, string>()
		{
			{ "power", "攻击力" },
			{ "attackSpeed", "攻击速度" },
			{ "attackRange", "攻击范围" },
			{ "strong", "耐久" },
			{ "nockBack", "仰反" },
		};

		Item.m_potentioalTexts = new Dictionary<string, string>()
		{
			{ "power", GameUtility.SearchNormalText(125) },
			{ "attackSpeed", GameUtility.SearchNormalText(126) },
			{ "attackRange", GameUtility.SearchNormalText(127) },
			{ "strong", GameUtility.SearchNormalText(129) },
			{ "nockBack", GameUtility.SearchNormalText(128) },
		};

		Item.m_potentioalTextsLocalize = new Dictionary<string, string>()
		{
			{ "攻击力", GameUtility.SearchNormalText(125) },
			{ "攻击速度", GameUtility.SearchNormalText(126) },
			{ "攻击范围", GameUtility.SearchNormalText(127) },
			{ "耐久", GameUtility.SearchNormalText(129) },
			{ "仰反", GameUtility.SearchNormalText(128) },
		};
	}

	//言語設定後の処理
	public void ChangeAfterLanguageSetting()
	{
		// Rebuilds the potential labels for the new language and resets the NCMB settings init
		// flag.
		LoadPotentialText();
		//情報先取得を初回にしているのでやっとく
		NCMB.NCMBSettings.ResetInitFlg();
	}


	/// <summary>
	/// On first launch, maps the system language to ENGLISH, JAPANESE or CHINESE, with all three
	/// Chinese variants going to CHINESE, and saves the result. Later launches read the saved
	/// value. Either way the value ends up in s_settedLang.
	/// </summary>
	public static void LoadLanguage()
	{
		int lang = (int)LoadCSV.LOCALIZE_TYPE.JAPANESE;
		if (! SaveLoad.IsExistKey(SaveLoad.SAVE_KEY.SETTED_LANG))
		{
			switch (Application.systemLanguage)
			{
				case SystemLanguage.English:
					lang = (int)LoadCSV.LOCALIZE_TYPE.ENGLISH;
					break;
				case SystemLanguage.Japanese:
					lang = (int)LoadCSV.LOCALIZE_TYPE.JAPANESE;
					break;
				case SystemLanguage.ChineseSimplified:
					lang = (int)LoadCSV.LOCALIZE_TYPE.CHINESE;
					break;
				case SystemLanguage.ChineseTraditional:
					lang = (int)LoadCSV.LOCALIZE_TYPE.CHINESE;
					break;
				case SystemLanguage.Chinese:
					lang = (int)LoadCSV.LOCALIZE_TYPE.CHINESE;
					break;
				default: // 日本語以外での初回起動はすべて英語
					lang = (int)LoadCSV.LOCALIZE_TYPE.ENGLISH;
					break;
			}

			SaveLoad.Save<int>(SaveLoad.SAVE_KEY.SETTED_LANG, lang);
		}
		else
		{
			lang = SaveLoad.Load<int>(SaveLoad.SAVE_KEY.SETTED_LANG);
		}

		s_settedLang = (LoadCSV.LOCALIZE_TYPE)lang;
	}

    /// <summary>
    /// Sets the pause flag so that Update stops right after Escape handling, and freezes enemies,
    /// the player's character and controller, and every DOTween tween, including the sequences
    /// queued by this class.
    /// </summary>
    public void Pause()
    {
        m_isPause = true;

        m_enemyManager.PauseAllEnemy();
        GetPlayer().Pause();
        GetPlayer().GetComponent<PlayerController>().Pause();

        DOTween.PauseAll();

    }

    /// <summary>
    /// Reverses Pause for the same groups; DOTween.PlayAll resumes every paused tween.
    /// </summary>
    public void Resume()
    {
        m_isPause = false;

        m_enemyManager.ResumeAllEnemy();
        GetPlayer().Resume();
        GetPlayer().GetComponent<PlayerController>().Resume();
        DOTween.PlayAll();
    }

    void UpdateAndroid()
    {
        // The Escape key always pauses first and remembers whether the game was already paused.
        // Each branch resumes only if it was not, so an existing pause is never lifted here.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            bool isAlreadyPause = m_isPause;
            GetInstance().Pause();

            switch (m_nowScene)
            {
                case NOW_SCENE.GAME:
                case NOW_SCENE.BOSS:
                case NOW_SCENE.GAMEOVER:
                    // With a pause already active, the back key does nothing more and the game
                    // stays paused.
                    if (isAlreadyPause)
                        break;
                    GameUtility.ShowBackHomePopup(() =>
                    {
                        if (!isAlreadyPause)
                            GetInstance().Resume();
                    });
                    break;
                case NOW_SCENE.TITLE:
                    {
                        //ボーダーが出ていたら閉じる
                        OpeningScene script = m_openingLayer.GetComponent<OpeningScene>();
                        // On the title, an open sub-layer is closed first; the quit popup appears
                        // only when none is open.
                        if (script.IsOpenLayer())
                        {
                            script.CloseLayer();
                            if (!isAlreadyPause)
                                GetInstance().Resume();
                        }
                        else//タイトル表示画面
                        {
                            GameUtility.ShowQuitGamePopup(() => 
                            { 
                                if (!isAlreadyPause)
                                    GetInstance().Resume(); 
                            });
                        }
                        break;
                    }
                default:
                    // Nothing opens in the other scenes, so the pause is undone at once.
                    if (!isAlreadyPause)
                        GetInstance().Resume();
                    break;
            }
        }
    }

    /// <summary>
    /// Returns the instance set in Awake; calls made before that Awake get null.
    /// </summary>
    public static GameCommonManager GetInstance()
	{
		return instance;
	}
}
