/*
 * Drives the title screen: it restores settings, starts network and purchase loading, shows the
 * agreement popup on first run, and keeps a camera orbiting the demo island until a game starts.
 * Menu layers (weapon list, ranking, settings, credits, purchase) are opened by OnClick_ handlers
 * that push an OPENING_LAYER ID onto a stack, and CloseLayer pops the top one by calling its
 * matching Close method. Start waits on the shared manager before Init runs, and StartGame swaps
 * from the title camera to the main camera behind a white fade. Score uploads and rank lookups run
 * as chained coroutines that remember the last sent values so unchanged scores are not resent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;

public class OpeningScene : MonoBehaviour
{
    /// <summary>
    /// Values pushed as ints onto m_openLayerIDStack; CloseLayer switches on them to pick which
    /// Close method runs.
    /// </summary>
    public enum OPENING_LAYER
    {
        WEAPON,
        RANKING,
        SETTING,
        CREDIT,
        PURCHASE,
    }

    /// <summary>
    /// Screen size captured by the first Init call; zero means not yet captured, and later Init
    /// calls rescale from these stored values instead of the current screen size.
    /// </summary>
    static public int SIZE_DEFAULT_WIDTH;
    static public int SIZE_DEFAULT_HEIGHT;

    /// <summary>
    /// Open menu layers, newest on top. Only CloseLayer pops, so calling a Close method directly
    /// leaves its ID in place; IsOpenLayer reports true while any ID remains.
    /// </summary>
    Stack<int> m_openLayerIDStack = new Stack<int>();

    [SerializeField]
    private GameObject m_mainCameraObj;
    [SerializeField]
    private GameObject m_openingSceneCameraObj;
    [SerializeField]
    private GameObject m_UIobjects;
    [SerializeField]
    private GameObject m_Buttonobjects;
    [SerializeField]
    private GameObject m_OpeningButtonobjects;

    [SerializeField]
    private GameObject m_seaObj;

    [SerializeField]
    private Shader m_waveShader;

    [SerializeField]
    private Shader m_unlitShader;

    [SerializeField]
    private GameObject m_tochStartBG;

    [SerializeField]
    private GameObject whiteFadeObj;

    [SerializeField]
    private GameObject m_seagul;

    [SerializeField]
    private GameObject m_demoAnimals;

    [SerializeField]
    private GameObject m_blackBGObj;

    [SerializeField]
    private GameObject m_blackBGObj_purchase;

    [SerializeField]
    private GameObject m_enemyCardList;

    [SerializeField]
    private Text m_tipsText;

    [SerializeField]
    private GameObject m_creditLayer;

    [SerializeField]
    public GameObject m_weaponList;

    [SerializeField]
    private GameObject m_settingLayer;

    [SerializeField]
    private GameObject m_rankingLayer;

    [SerializeField]
    private GameObject m_purchaseLayer;

    [SerializeField]
    private GameObject m_worldMapLayer;

    [SerializeField]
    private Text m_highScoreText;
    [SerializeField]
    private Text m_rankText;
    [SerializeField]
    private Text m_scoreAttackPoint;
    [SerializeField]
    private Text m_scoreAttackRank;

    [SerializeField]
    private GameObject m_tutorialPopup;

    public static readonly int IDX_START_ISLAND = 12;
    private GameObject m_centerObj;

    //リスト
    [SerializeField]
    private GameObject[] m_purchaseList_0;

    [SerializeField]
    private GameObject[] m_purchaseList_1;

    [SerializeField]
    private GameObject[] m_purchaseList_2;

    [SerializeField]
    private CanvasGroup[] m_purchaseChangeBtns;

    [SerializeField]
    private GameObject[] m_scoreAattackRankMask;

    [SerializeField]
    private Popup m_scoreAttackTutorial;

    /// <summary>
    /// Last values handed to the rank lookups in GetMyRankCol. They start at zero, so the first
    /// upload sends any positive score, and later uploads only send values that grew.
    /// </summary>
    private float m_pastSendDaysScore;
    private float m_pastSendWeaponScore;
    private float m_pastSendWeaponScore_scoreAttack;
    /// <summary>
    /// Set while a start is in progress so repeated StartGame calls are ignored until StartGameCol
    /// finishes.
    /// </summary>
    private bool m_isStartGame = false;
    /// <summary>
    /// True when the weapon list was opened from the game over screen; it decides whether
    /// CloseSword may refuse to close and whether this object is hidden afterwards.
    /// </summary>
    private bool m_openByGameOver = false;

    public bool IsOpenLayer()
    {
        return 0 < m_openLayerIDStack.Count;
    }

    /// <summary>
    /// Loads the saved dictionary first so the agreement flag can be read, shows the tutorial popup
    /// only while the network agreement is not saved, and starts fetching master data.
    /// </summary>
    void Awake()
    {
        SaveLoad.LoadDictionaryData();

        bool is_network_agreement = SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.IS_NETWORK_AGREE);
        m_tutorialPopup.SetActive(!is_network_agreement);
        StartCoroutine(LoadMasterData());
    }

    /// <summary>
    /// Requests master data and waits until Network reports it is no longer waiting; nothing else
    /// runs after the wait.
    /// </summary>
    IEnumerator LoadMasterData()
    {
        Network.GetMasterData();
        yield return new WaitWhile(Network.IsWaitingNetwork);
    }
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(StartCol());
    }

    IEnumerator StartCol()
    {
        // Resumes only once the manager's s_loaded flag reads false, checking each frame; Init
        // runs before ShowAgreePopup so the title scene is set up before the popup can open the
        // settings layer.
        yield return new WaitWhile(() => GameCommonManager.GetInstance().s_loaded);
        Init();
        ShowAgreePopup();
    }

    /// <summary>
    /// Shows the agreement popup only while the agreement flag is unset. Its first callback saves
    /// the agreement and, on the very first boot, opens the settings layer with the name
    /// explanation and marks the first boot as done so that happens once. Its second callback shows
    /// a second popup whose own callback brings the first popup back, letting the player move
    /// between the two.
    /// </summary>
    void ShowAgreePopup()
    {
        if (!SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.IS_NETWORK_AGREE))
        {
            // Stores the current language as the ranking language before the agreement is given.
            SaveLoad.Save<int>(SaveLoad.SAVE_KEY.SETTED_LANG_RANKING, (int)GameCommonManager.s_settedLang);
            GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
            Popup popup = GameCommonManager.GetInstance().m_agreementPopup;
            Popup popup2 = GameCommonManager.GetInstance().m_agreementPopup2;
            // Captured by the lambdas below, so it survives between presses: the first press calls
            // ShowPopup on popup2 to wire its callback, and later presses only rescale and
            // reactivate it instead of calling ShowPopup again.
            bool setPop2Event = false;
            Vector3 size = new Vector3(0.7f, 0.7f, 0.7f);
            popup.ShowPopup(string.Empty, GameCommonManager.GetInstance().m_textLoader_longText.SearchText(49, 0, GameCommonManager.s_settedLang), () =>
            {
                SaveLoad.Save<bool>(SaveLoad.SAVE_KEY.IS_NETWORK_AGREE, true);
                if (SaveLoad.Load<int>(SaveLoad.SAVE_KEY.IS_FIRST_BOOT_ONECE) == 0)
                {
                    OnClick_Setting();
                    m_settingLayer.GetComponent<SettingLayer>().ShowNameExplain();
                    SaveLoad.Save<int>(SaveLoad.SAVE_KEY.IS_FIRST_BOOT_ONECE, 1);
                }
            }, () =>
            {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);

                if (setPop2Event)
                {
                    popup2.transform.localScale = size;
                    popup2.gameObject.SetActive(true);
                }
                else
                {
                    setPop2Event = true;
                    popup2.transform.localScale = size;
                    popup2.ShowPopup(string.Empty, GameCommonManager.GetInstance().m_textLoader_longText.SearchText(49, 0, GameCommonManager.s_settedLang),
                       () =>
                       {
                           GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
                           popup.transform.localScale = size;
                           popup.gameObject.SetActive(true);
                       });
                }
            });
        }
    }

    /// <summary>
    /// Applies defaults on a fresh install, fits the canvas and resolution to the screen, starts
    /// loading purchase info online or from the save, switches to the title camera and UI, and
    /// fills the high score, score attack and enemy card displays. The save dictionary is reloaded
    /// first so every following Load reads current data.
    /// </summary>
    public void Init()
    {
        SaveLoad.LoadDictionaryData();

        // Without the agreement flag the install is treated as fresh: volumes default to 0.5,
        // knock-back to 1 and the merge setting bitmask is written, both to the save and to the
        // manager's static fields.
        if (!SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.IS_NETWORK_AGREE))
        {
            SaveLoad.Save<float>(SaveLoad.SAVE_KEY.VOLUME_BGM, 0.5f);
            SaveLoad.Save<float>(SaveLoad.SAVE_KEY.VOLUME_SE, 0.5f);
            SaveLoad.Save<float>(SaveLoad.SAVE_KEY.KNOCK_BACK, 1f);

            GameCommonManager.s_volume_bgm = 0.5f;
            GameCommonManager.s_volume_se = 0.5f;
            GameCommonManager.s_knockBack = 1f;

            SaveLoad.Save<int>(SaveLoad.SAVE_KEY.ALL_MERGE_SETTING, 0b11000);
        }
        else
        {
            GameCommonManager.s_volume_bgm = SaveLoad.Load<float>(SaveLoad.SAVE_KEY.VOLUME_BGM);
            GameCommonManager.s_volume_se = SaveLoad.Load<float>(SaveLoad.SAVE_KEY.VOLUME_SE);
            GameCommonManager.s_knockBack = SaveLoad.Load<float>(SaveLoad.SAVE_KEY.KNOCK_BACK);
        }

        // Marks the manager as being on the title scene before any title objects are shown.
        GameCommonManager.GetInstance().m_nowScene = GameCommonManager.NOW_SCENE.TITLE;

        CanvasScaler canvasScaler = GameCommonManager.GetInstance().m_mainCanvas.gameObject.GetComponent<CanvasScaler>();
        float screenAspect = (float)Screen.width / Screen.height;

        // 750/1334 is about 0.562. A 1080x1920 screen (0.5625) is wider, so the scaler matches
        // height (1); a 1080x2340 screen (about 0.46) is narrower, so it matches width (0).
        if (screenAspect > 750f / 1334f)
        {
            canvasScaler.matchWidthOrHeight = 1;
        }
        else
        {
            canvasScaler.matchWidthOrHeight = 0;
        }

        #region reso
        // The first call only records the native size. Later calls scale it so the height is at
        // most 1920 and never enlarge it: a stored 1080x2400 gives ratio 0.8 and 864x1920, while a
        // stored 750x1334 gives 1.44, clamped to 1, so the size stays the same.
        if (SIZE_DEFAULT_WIDTH == 0)
        {
            SIZE_DEFAULT_WIDTH = Screen.width;
            SIZE_DEFAULT_HEIGHT = Screen.height;
        }
        else
        {
            float ratio = 1920f / SIZE_DEFAULT_HEIGHT;
            if (ratio > 1.0f)
            {
                ratio = 1.0f;
            }

            int n_width = (int)(SIZE_DEFAULT_WIDTH * ratio);
            int n_height = (int)(SIZE_DEFAULT_HEIGHT * ratio);
            Screen.SetResolution(n_width, n_height, true, 15);
        }
        #endregion


        // Sets online mode, then checks the resulting state. Offline, purchase info is rebuilt
        // from the save and the offline warning coroutine runs on the manager; online, purchase
        // info is fetched from the server on this object.
        Network.SetOnLineMode();

        if (Network.GetNetworkState() == Network.MODE_ONLINE.OFFLINE)
        {
            GameCommonManager.GetInstance().m_purchaseManger.CreatePurchaseInfoFromSave();
            GameCommonManager.GetInstance().StartCoroutine(CheckOnLineCol());
        }
        else
        {
            StartCoroutine(GameCommonManager.GetInstance().m_purchaseManger.GetPurchaseInfoFromSearverCol());
        }


        // Only the title camera is active here, and the canvas's world camera is pointed at it so
        // world-space UI renders through that camera.
        m_mainCameraObj.SetActive(false);
        m_openingSceneCameraObj.SetActive(true);
        //m_mainCameraObjにcloudが乗ってるので、m_mainCameraObjがActiveの状態だと無理ぽ
        GameCommonManager.GetInstance().m_mainCanvas.worldCamera = m_openingSceneCameraObj.GetComponent<Camera>();
        m_UIobjects.SetActive(false);
        m_Buttonobjects.SetActive(false);

        //OPのUIを表示
        m_OpeningButtonobjects.SetActive(true);

        GameCommonManager.GetInstance().m_skyBoxManager.ChangeLight(0, false);

        // Setting this starts the camera orbit in Update.
        m_centerObj = GameCommonManager.GetInstance().m_islandManager.GetDemoIsland().GetCenterObj();

        // Pulses the touch-to-start background forever: 2 s up to 1.2 times its starting scale, 2
        // s back down, repeated by SetLoops(-1).
        float defaultScale = m_tochStartBG.transform.localScale.x;
        var seq = DOTween.Sequence();
        seq.Append(m_tochStartBG.transform.DOScale(defaultScale * 1.2f, 2.0f).SetEase(Ease.Linear));
        seq.Append(m_tochStartBG.transform.DOScale(defaultScale, 2.0f).SetEase(Ease.Linear));
        seq.SetLoops(-1);

        GameCommonManager.GetInstance().m_audioManager.PlayBGM(AudioManager.ID_BGM.BGM1, 1, 0.3f);

        GameCommonManager.GetInstance().m_islandManager.GetDemoIsland().gameObject.SetActive(true);
        m_seagul.SetActive(true);
        m_demoAnimals.SetActive(true);

        #region ハイスコア表示
        // The day count is shown with no decimals ("f0"), and the score attack point is the total
        // point of the saved best score attack weapon.
        m_highScoreText.text = SaveLoad.Load<float>(SaveLoad.SAVE_KEY.DAYS).ToString("f0");
        m_scoreAttackPoint.text = SaveLoad.GetTotalPoint(SaveLoad.Load<int>(SaveLoad.SAVE_KEY.MY_BEST_WEAPON_ID_SCORE_ATTACK)).ToString();
        #endregion

        #region ENEMY_FIND_LIST表示
        UpdateKillList();
        #endregion
    }

    /// <summary>
    /// Runs on the manager. Polls until the resource manager reports its resources loaded, then
    /// shows the offline popup only if the network is still offline at that moment.
    /// </summary>
    IEnumerator CheckOnLineCol()
    {
        yield return new WaitWhile(() => GameCommonManager.GetInstance().m_resManager.IsResLoaded() != true);

        if (Network.GetNetworkState() == Network.MODE_ONLINE.OFFLINE)
        {
            GameUtility.ShowPopup(GameUtility.SearchNormalText(34),
                                      GameUtility.SearchNormalText(59),
                                      null, null, true, new Vector2(0f, 0f)
                                        );

        }
    }
    /// <summary>
    /// Orbits the title camera around the demo island centre at 1 degree per second about the world
    /// up axis; does nothing until Init has set m_centerObj.
    /// </summary>
    private void Update()
    {
        if (null == m_centerObj)
        {
            return;
        }

        m_openingSceneCameraObj.transform.RotateAround(m_centerObj.transform.position, Vector3.up, 1f * Time.deltaTime);
    }

    /// <summary>
    /// Proceeds only when the manager reports game over and no start is already in progress; the
    /// flag is cleared at the end of StartGameCol. Half a second later the seagull, demo animals
    /// and demo island are hidden, matching the 0.5 s wait in StartGameCol before the cameras swap.
    /// </summary>
    public void StartGame(int _mode = 0)
    {
        if (!GameCommonManager.GetInstance().IsGameOver() || m_isStartGame)
        {
            return;
        }
        m_isStartGame = true;
        GameUtility.SetTipsRand(m_tipsText);
        m_enemyCardList.GetComponent<OpeningEnemyList>().ResetCard();
        StartCoroutine(StartGameCol(_mode));

        var seq = DOTween.Sequence();
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
        {
            m_seagul.SetActive(false);
            m_demoAnimals.SetActive(false);

            GameCommonManager.GetInstance().m_islandManager.GetDemoIsland().gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// With no halfway save a normal run starts at once. Otherwise a blocking background and the
    /// resume popup appear: the first callback starts mode 1, the second clears the halfway flag
    /// and starts mode 0, and both remove the blocking background first.
    /// </summary>
    public void StartGameWithSavePopup(int _mode = 0)
    {
        if (!SaveLoad.Load<bool>(SaveLoad.SAVE_KEY.IS_HALFWAY_DATA))
        {
            StartGame(0);
            return;
        }

        GameUtility.ShowBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000, 0f);
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
        Popup popup = GameCommonManager.GetInstance().m_halfwayStartPopup;
        Vector3 size = new Vector3(0.7f, 0.7f, 0.7f);
        popup.transform.localScale = size;
        popup.ShowPopup(string.Empty, string.Empty,
           () =>
           {
               GameUtility.CloseBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000);
               StartGame(1);
           }, () =>
           {
               GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
               GameUtility.CloseBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000);
               SaveLoad.Save<bool>(SaveLoad.SAVE_KEY.IS_HALFWAY_DATA, false);
               StartGame(0);
           });
    }

    /// <summary>
    /// Plays the start sound and begins a 0.7 s white fade; after 0.5 s it switches to the main
    /// camera, hides the title buttons, points the canvas at the main camera, places that camera
    /// 100 units above the player, shows the game UI and hands the mode to the manager's StartGame.
    /// The player must exist by then because its position is read.
    /// </summary>
    IEnumerator StartGameCol(int _mode = 0)
    {
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.START_OK, 1);
        whiteFadeObj.SetActive(true);
        GameUtility.ShowCanvasObjAndFadeOut(whiteFadeObj, 0.7f, "whiteFade");
        yield return new WaitForSeconds(0.5f);
        m_mainCameraObj.SetActive(true);
        m_openingSceneCameraObj.SetActive(false);

        //OPのUIを非表示
        m_OpeningButtonobjects.SetActive(false);
        GameCommonManager.GetInstance().m_mainCanvas.worldCamera = m_mainCameraObj.GetComponent<Camera>();
        CharaBase player = GameCommonManager.GetInstance().GetPlayer();
        m_mainCameraObj.transform.position = player.transform.position + new Vector3(0f, 100, 0f);
        m_UIobjects.SetActive(true);
        m_Buttonobjects.SetActive(true);
        whiteFadeObj.SetActive(false);
        GameCommonManager.GetInstance().StartGame(_mode);

        m_isStartGame = false;
        yield break;
    }

    /// <summary>
    /// Opens the weapon list from the title menu, pushing WEAPON before hiding the banner and the
    /// enemy card list.
    /// </summary>
    public void OnClick_Sword()
    {
        m_openLayerIDStack.Push((int)OPENING_LAYER.WEAPON);
        CloseOther(true);
        GameUtility.FadeOutInImage(m_blackBGObj, 0.2f, true, 0f, 0.5f);
        m_weaponList.GetComponent<WeaponListLayer>().ShowWeaponList(false);
        GameUtility.Boyon(m_weaponList, 0.2f, 1.1f, 1.2f, 0f, 1.3f);
    }

    /// <summary>
    /// Closes the weapon list, or refuses and returns false so CloseLayer keeps WEAPON on the
    /// stack. Refusal happens only when the list came from game over and the stone total plus the
    /// default stone count is below the number of shown weapons; for example, if those two add up
    /// to 5 while 6 weapons are shown, the popup appears and nothing closes.
    /// </summary>
    public bool CloseSword()
    {
        //アプリ起動時に武器取り出せないようにする
        if (m_openByGameOver && GameCommonManager.GetInstance().m_purchaseManger.GetStoneNumSum() + WeaponListLayer.NUM_DEFAULT_STONE_NUM < Item.CountShowWeapon())
        {
            GameUtility.ShowPopup(GameUtility.SearchNormalText(60),
                                    string.Empty,
                                    null, null, true, new Vector3(0f, 0f, 0f)
                                    );

            return false;
        }

        WeaponListLayer list = m_weaponList.GetComponent<WeaponListLayer>();
        // When the list's m_isInputExplain flag is set, scores are uploaded and the flag cleared,
        // so one opening triggers at most one upload.
        if (list.m_isInputExplain)
        {
            // Run on the manager: from game over this object is hidden 0.2 s after closing.
            GameCommonManager.GetInstance().StartCoroutine(SendRankScoreAndSetScore(GameCommonManager.GetInstance()));
            list.m_isInputExplain = false;
        }

        list.DeleteAllNode();
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
        GameUtility.FadeOutInImage(m_blackBGObj, 0.2f, false, 0f, 0.5f);
        // The list shrinks to zero over 0.2 s and is deactivated once that time has passed.
        var seq = DOTween.Sequence();
        seq.AppendCallback(() => m_weaponList.transform.DOScale(Vector3.zero, 0.2f));
        seq.AppendInterval(0.2f);
        seq.AppendCallback(() => m_weaponList.SetActive(false));
        // From the title menu an interstitial ad is shown; from game over no ad appears and this
        // whole object is deactivated after 0.2 s, undoing the SetActive(true) in
        // OpenWeaponLayerByGameOverScene.
        if (!m_openByGameOver)
        {
            GoogleAdmob.ShowInterStitial();
        }
        else
        {
            var seq2 = DOTween.Sequence();
            seq2.AppendInterval(0.2f);
            seq2.AppendCallback(() => this.gameObject.SetActive(false));
        }
        OpenOther();
        // Cleared so a later opening from the title menu follows the title menu rules.
        m_openByGameOver = false;

        return true;
    }

    /// <summary>
    /// Entry point from the game over screen: activates this object, marks the opening as coming
    /// from game over, and shows the list with ShowWeaponList(true), where the title menu passes
    /// false.
    /// </summary>
    public void OpenWeaponLayerByGameOverScene()
    {
        m_openLayerIDStack.Push((int)OPENING_LAYER.WEAPON);
        m_openByGameOver = true;
        this.gameObject.SetActive(true);
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
        GameUtility.FadeOutInImage(m_blackBGObj, 0.2f, true, 0f, 0.5f);
        m_weaponList.GetComponent<WeaponListLayer>().ShowWeaponList(true);
        GameUtility.Boyon(m_weaponList, 0.2f, 1.1f, 1.2f, 0f, 1.3f);

        CloseOther(true);
    }

    /// <summary>
    /// Refuses to open while offline, before anything is pushed, so the stack stays unchanged.
    /// </summary>
    public void OnClick_Ranking()
    {
        //オフラインだったら新しく開始しない
        if (Network.GetNetworkState() == Network.MODE_ONLINE.OFFLINE)
        {
            GameUtility.ShowPopup(GameUtility.SearchNormalText(61),
                                    null, null, null, true, new Vector2(0f, 0f)
                                    );
            return;
        }
        m_openLayerIDStack.Push((int)OPENING_LAYER.RANKING);
        CloseOther(true);
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
        GameUtility.FadeOutInImage(m_blackBGObj, 0.2f, true, 0f, 0.5f);
        m_rankingLayer.SetActive(true);
        m_rankingLayer.GetComponent<RankingLayer>().OnClick_score();
        GameUtility.Boyon(m_rankingLayer, 0.2f, 1.2f, 1f, 0f, 1.2f);
    }

    /// <summary>
    /// Shows an interstitial ad on every close, lets the ranking layer run its own CloseLayer, then
    /// shrinks and deactivates it after 0.2 s.
    /// </summary>
    public void CloseRanking()
    {
        GoogleAdmob.ShowInterStitial();
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
        GameUtility.FadeOutInImage(m_blackBGObj, 0.2f, false, 0f, 0.5f);
        m_rankingLayer.GetComponent<RankingLayer>().CloseLayer();
        var seq = DOTween.Sequence();
        seq.AppendCallback(() => m_rankingLayer.transform.DOScale(Vector3.zero, 0.2f));
        seq.AppendInterval(0.2f);
        seq.AppendCallback(() => m_rankingLayer.SetActive(false));
        OpenOther();
    }

    /// <summary>
    /// Also reached from the agreement popup on first boot. Passes false to CloseOther, so the
    /// enemy card list stays active under the settings layer, unlike the weapon, ranking and
    /// purchase layers.
    /// </summary>
    public void OnClick_Setting()
    {
        m_openLayerIDStack.Push((int)OPENING_LAYER.SETTING);
        Debug.Log("OnClick_Setting");
        CloseOther(false);
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);

        GameUtility.FadeOutInImage(m_blackBGObj, 0.2f, true, 0f, 0.5f);

        m_settingLayer.SetActive(true);
        GameUtility.Boyon(m_settingLayer, 0.2f, 1.2f, 1f, 0f, 1f);
        m_settingLayer.GetComponent<SettingLayer>().Init();
    }

    public void CloseSetting()
    {
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
        GameUtility.FadeOutInImage(m_blackBGObj, 0.2f, false, 0f, 0.5f);
        var seq = DOTween.Sequence();
        seq.AppendCallback(() => m_settingLayer.transform.DOScale(Vector3.zero, 0.2f));
        seq.AppendInterval(0.2f);
        seq.AppendCallback(() => m_settingLayer.SetActive(false));
        // Closes the name explanation that the first-boot path in ShowAgreePopup may have opened.
        m_settingLayer.GetComponent<SettingLayer>().CloseNameExplain();
        OpenOther();
    }

    /// <summary>
    /// Like settings, passes false to CloseOther and keeps the enemy card list active.
    /// </summary>
    public void OnClick_Credit()
    {
        m_openLayerIDStack.Push((int)OPENING_LAYER.CREDIT);
        CloseOther(false);
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
        GameUtility.FadeOutInImage(m_blackBGObj, 0.2f, true, 0f, 0.5f);
        GameUtility.Boyon(m_creditLayer, 0.2f, 1.2f, 1f, 0f, 1f);
    }

    public void CloseCredit()
    {
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
        GameUtility.FadeOutInImage(m_blackBGObj, 0.2f, false, 0f, 0.5f);
        var seq = DOTween.Sequence();
        seq.AppendCallback(() => m_creditLayer.transform.DOScale(Vector3.zero, 0.2f));
        seq.AppendInterval(0.2f);
        seq.AppendCallback(() => m_creditLayer.SetActive(false));
        OpenOther();
    }

    /// <summary>
    /// Plays the confirm sound and asks the network for the player's presents; no layer is pushed.
    /// </summary>
    public void OnClick_Oshirase()
    {
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
        Network.GetMyPresent();
    }

    /// <summary>
    /// Hides the button under the third entry of m_purchaseList_1; that array needs at least three
    /// entries.
    /// </summary>
    public void HideAdDeleteBtn()
    {
        Button btn = m_purchaseList_1[2].GetComponentInChildren<Button>();
        if (btn)
        {
            btn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same offline guard as ranking. When the ad removal is already owned the ad delete button is
    /// hidden, and this layer fades its own black background rather than the shared one.
    /// </summary>
    public void OnClick_Purchase()
    {
        //オフラインだったら新しく開始しない
        if (Network.GetNetworkState() == Network.MODE_ONLINE.OFFLINE)
        {
            GameUtility.ShowPopup(GameUtility.SearchNormalText(61),
                                    null, null, null, true, new Vector2(0f, 0f)
                                    );

            return;
        }
        m_openLayerIDStack.Push((int)OPENING_LAYER.PURCHASE);
        CloseOther(true);
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
        if (GameCommonManager.GetInstance().m_purchaseManger.GetPurchaseInfo().deleteADs)
        {
            HideAdDeleteBtn();
        }
        GameUtility.FadeOutInImage(m_blackBGObj_purchase, 0.2f, true, 0f, 0.5f);
        GameUtility.Boyon(m_purchaseLayer, 0.2f, 1.2f, 1f, 0f, 1.1f);
    }

    public void ClosePurchase()
    {
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
        GameUtility.FadeOutInImage(m_blackBGObj_purchase, 0.2f, false, 0f, 0.5f);
        var seq = DOTween.Sequence();
        seq.AppendCallback(() => m_purchaseLayer.transform.DOScale(Vector3.zero, 0.2f));
        seq.AppendInterval(0.2f);
        seq.AppendCallback(() => m_purchaseLayer.SetActive(false));
        OpenOther();
    }

    //各変数の0と01がそれぞれ0,0,0か1,0,0か0,1,0かで別れている
    public void OnClick_purchaseChange(int _num)
    {
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
        // The button at index _num is dimmed to alpha 0.5 and the rest set to 1, marking the
        // selected tab; null entries are skipped here and in the lists below.
        for (int i = 0; i < this.m_purchaseChangeBtns.Length; i++)
        {
            CanvasGroup changeBtn = this.m_purchaseChangeBtns[i];
            if (null == changeBtn)
            {
                continue;
            }

            if (i == _num)
            {
                changeBtn.alpha = 0.5f;
            }
            else
            {
                changeBtn.alpha = 1f;
            }
        }

        // Only the list whose number equals _num stays active: for _num = 1, list 1 is shown and
        // lists 0 and 2 hidden, while a value outside 0 to 2 hides all three.
        foreach (GameObject obj in m_purchaseList_0)
        {
            if (null == obj)
            {
                continue;
            }
            obj.SetActive(0 == _num);
        }

        foreach (GameObject obj in m_purchaseList_1)
        {
            if (null == obj)
            {
                continue;
            }
            obj.SetActive(1 == _num);
        }

        foreach (GameObject obj in m_purchaseList_2)
        {
            if (null == obj)
            {
                continue;
            }
            obj.SetActive(2 == _num);
        }
    }

    /// <summary>
    /// Uploads the best scores in three steps, each followed by a wait until Network is idle: the
    /// normal best weapon, the score attack best weapon (mode 1), then the user data. A weapon
    /// upload happens only if its score grew beyond the value last recorded by GetMyRankCol, and a
    /// weapon ID of 0 or less skips it and leaves that score at 0. The rank lookup is started on
    /// _mono, so it keeps running on that object even if this one is deactivated.
    /// </summary>
    public IEnumerator SendRankScoreAndSetScore(MonoBehaviour _mono)
    {
        float days = SaveLoad.Load<float>(SaveLoad.SAVE_KEY.DAYS);
        int score = SaveLoad.Load<int>(SaveLoad.SAVE_KEY.HIGH_SCORE);
        int weaponId = SaveLoad.Load<int>(SaveLoad.SAVE_KEY.MY_BEST_WEAPON_ID);
        int weaponId_scoreAttack = SaveLoad.Load<int>(SaveLoad.SAVE_KEY.MY_BEST_WEAPON_ID_SCORE_ATTACK);

        m_highScoreText.text = days.ToString("f0");

        int bestTotalScore = 0;
        if (0 < weaponId)
        {
            bestTotalScore = SaveLoad.GetTotalPoint(weaponId);
            string weaponInfoStr = SaveLoad.GetWeaponInfoStr(weaponId);
            Item item = SaveLoad.CreateItemInfo(weaponInfoStr);
            if (m_pastSendWeaponScore < bestTotalScore)
            {
                Network.SendWeaponInfo(bestTotalScore, item);
            }
        }
        yield return new WaitWhile(Network.IsWaitingNetwork);

        int bestTotalScore_scoreAttack = 0;
        if (0 < weaponId_scoreAttack)
        {
            bestTotalScore_scoreAttack = SaveLoad.GetTotalPoint(weaponId_scoreAttack);
            string weaponInfoStr = SaveLoad.GetWeaponInfoStr(weaponId_scoreAttack);
            Item item = SaveLoad.CreateItemInfo(weaponInfoStr);
            if (m_pastSendWeaponScore_scoreAttack < bestTotalScore_scoreAttack)
            {
                Network.SendWeaponInfo(bestTotalScore_scoreAttack, item, 1);
            }
        }
        yield return new WaitWhile(Network.IsWaitingNetwork);

        // User data goes up when either the days or the normal weapon score grew; with days 12
        // against a recorded 10 it is sent even if the weapon score is unchanged.
        if (m_pastSendDaysScore < days || m_pastSendWeaponScore < bestTotalScore)
        {
            Network.SendUserData(days, score, SaveLoad.GetWeaponInfoStr(weaponId));
        }
        yield return new WaitWhile(Network.IsWaitingNetwork);
        _mono.StartCoroutine(GetMyRankCol(days, bestTotalScore, bestTotalScore_scoreAttack));
    }

    /// <summary>
    /// Looks up the day rank and both weapon ranks one after another, recording each value as last
    /// sent before waiting, then shows the ranks read from Network's static fields; a rank of zero
    /// or less is shown as "-".
    /// </summary>
    private IEnumerator GetMyRankCol(float _days, int _weaponTotalScore, int _scoreAttackScore)
    {
        Network.GetMyRank(_days);
        m_pastSendDaysScore = _days;
        yield return new WaitWhile(Network.IsWaitingNetwork);
        Network.GetWeaponRank(_weaponTotalScore);
        m_pastSendWeaponScore = _weaponTotalScore;
        yield return new WaitWhile(Network.IsWaitingNetwork);
        Network.GetWeaponRank(_scoreAttackScore, 1);
        m_pastSendWeaponScore_scoreAttack = _scoreAttackScore;
        yield return new WaitWhile(Network.IsWaitingNetwork);

        int myRank = Network.s_myRank_score;
        m_rankText.text = (myRank <= 0 ? "-" : myRank.ToString());

        int scoreAttackRank = Network.s_myRank_scoreAttack;
        m_scoreAttackRank.text = (scoreAttackRank <= 0 ? "-" : scoreAttackRank.ToString());
    }

    /// <summary>
    /// Fills every enemy card, using the card index i as the enemy type. A found enemy shows its
    /// name and hides the placeholder image; an unseen one shows "???" and the placeholder. Each
    /// card needs the Text_enemyName, Text_swordInfo, Image and DoneMark children, while Enemy may
    /// be missing.
    /// </summary>
    private void UpdateKillList()
    {
        OpeningEnemyList enemyList = m_enemyCardList.GetComponent<OpeningEnemyList>();
        for (int i = 0; i < enemyList.m_enemyDoneList.Count; i++)
        {
            GameObject enemyCardObj = enemyList.m_enemyDoneList[i];
            Text enemyNameText = enemyCardObj.transform.Find("Text_enemyName").GetComponent<Text>();
            Text enemyKillWeaponText = enemyCardObj.transform.Find("Text_swordInfo").GetComponent<Text>();
            Transform enemyFindObjTf = enemyCardObj.transform.Find("Enemy");
            GameObject enemyFindObj = (enemyFindObjTf ? enemyFindObjTf.gameObject : null);
            GameObject noneObj = enemyCardObj.transform.Find("Image").gameObject;
            GameObject doneMark = enemyCardObj.transform.Find("DoneMark").gameObject;

            if (-1 != SaveLoad.m_saveInfo_enemyFind.FindIndex(a => a == i))
            {
                enemyNameText.text = EnemyAI.GetEnemyName((EnemyAI.TYPE_ENEMY)i);
                enemyKillWeaponText.text = "未討伐";
                if (enemyFindObj)
                {
                    enemyFindObj.SetActive(true);
                }
                noneObj.SetActive(false);
            }
            else
            {
                enemyNameText.text = "???";
                enemyKillWeaponText.text = "未遭遇";
                if (enemyFindObj)
                {
                    enemyFindObj.SetActive(false);
                }
                noneObj.SetActive(true);
            }

            doneMark.SetActive(false);

            // A kill record for this enemy overrides the state set above: the label becomes the
            // killing weapon's name, the enemy is shown and the done mark turned on, even if the
            // enemy is not in the found list.
            foreach (KeyValuePair<int, int> enemyKillData in SaveLoad.m_saveInfo_killEnemyList)
            {
                if (i == enemyKillData.Key)
                {
                    int weaponId = enemyKillData.Value;
                    enemyKillWeaponText.text = SaveLoad.GetWeaponInfo(weaponId, SaveLoad.WEAPON_STR_KEY.NAME);
                    if (enemyFindObj)
                    {
                        enemyFindObj.SetActive(true);
                    }
                    noneObj.SetActive(false);
                    doneMark.SetActive(true);
                }
            }
        }
    }

    public void CloseEnemyList()
    {
        m_enemyCardList.GetComponent<OpeningEnemyList>().ResetCard();
    }

    /// <summary>
    /// Hides the banner ad and resets the enemy cards when a layer opens; the card list itself is
    /// hidden only when _isCloseEnemyList is true. OpenOther brings the banner back when a layer
    /// closes.
    /// </summary>
    private void CloseOther(bool _isCloseEnemyList = true)
    {
        GoogleAdmob.HideBanner();
        m_enemyCardList.GetComponent<OpeningEnemyList>().ResetCard();
        if (_isCloseEnemyList)
        {
            m_enemyCardList.SetActive(false);
        }
    }

    private void OpenOther()
    {
        GoogleAdmob.ShowBanner();
    }

    /// <summary>
    /// Closes the layer on top of the stack and does nothing on an empty stack. The ID is popped
    /// only when the close succeeded, which for the weapon list depends on CloseSword's result; an
    /// ID outside the enum matches no case and is popped without closing anything.
    /// </summary>
    public void CloseLayer()
    {
        if (0 >= m_openLayerIDStack.Count)
        {
            return;
        }

        int layer = m_openLayerIDStack.Peek();
        bool isClose = true;

        switch (layer)
        {
            case (int)OPENING_LAYER.WEAPON:
                {
                    isClose = CloseSword();
                    break;
                }
            case (int)OPENING_LAYER.RANKING:
                {
                    CloseRanking();
                    break;
                }
            case (int)OPENING_LAYER.SETTING:
                {
                    CloseSetting();
                    break;
                }
            case (int)OPENING_LAYER.CREDIT:
                {
                    CloseCredit();
                    break;
                }
            case (int)OPENING_LAYER.PURCHASE:
                {
                    ClosePurchase();
                    break;
                }
        }

        if (isClose)
        {
            m_openLayerIDStack.Pop();
        }
    }

    /// <summary>
    /// Shows the score attack help at full scale over a blocking background; its callback plays the
    /// cancel sound and removes that background. The popup is never put on the layer stack.
    /// </summary>
    public void OnClick_scoreAttackHelp()
    {
        GameUtility.ShowBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000, 0f);
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
        m_scoreAttackTutorial.transform.localScale = Vector3.one;
        m_scoreAttackTutorial.ShowPopup(string.Empty, GameUtility.SearchNormalText(62)
            , () =>
            {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL, 1);
                GameUtility.CloseBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000);
            }, null, true);
    }
}
