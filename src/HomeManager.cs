/*
 * Models the home building the player walks into: entering pauses play and shows the home UI,
 * leaving plays an exit hop and resumes play, and a meat count is stored at home. OnTriggerEnter
 * starts EnterHouseCol, which sets m_isInHouse, moves the player to the house, shows the black
 * background, waits, pauses the game and shows the home buttons. ExitHome reverses those steps and
 * resumes play after a short tween. Init resets everything to the outside state and is run once
 * from Start. Meat changes go through IncHomeMeats/DecHomeMeats so that both on-screen counters
 * stay in step.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class HomeManager : MonoBehaviour
{
    [SerializeField] Text m_remainHomeMeatsText;

    /// <summary>
    /// Tutorial popup opened by EnterHouseCol, kept so that ExitHome can destroy it; null when none
    /// is open.
    /// </summary>
    GameObject m_helpObject;

    public bool m_isInHouse { get; private set; }

    /// <summary>
    /// Setting this directly does not refresh either text; use IncHomeMeats/DecHomeMeats, or call
    /// UpdateHomeMeatusNumText afterwards.
    /// </summary>
    public int m_remainHomeMeats { get; set; } = 0;

    public bool m_canSleep { get; set; } = false;

    // Use this for initialization
    void Start()
    {
        Init();
    }

    public void Init()
    {
        // Puts the manager in the outside state: zero meats in both texts, black background
        // closed, home buttons hidden, game resumed and map arrows shown.
        m_isInHouse = false;
        m_remainHomeMeats = 0;
        m_remainHomeMeatsText.text = "0";
        GameCommonManager.GetInstance().GetButtonManager().m_remainMeatsTextUnder.text = "0";

        GameUtility.CloseBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_1000, true);
        GameCommonManager.GetInstance().GetButtonManager().DeactiveHomeButtons();

        GameCommonManager.GetInstance().Resume();

        GameCommonManager.GetInstance().m_miniWorldMap.ActiveArrows();
    }

    // Update is called once per frame
    void Update()
    {
    }
    void OnTriggerEnter(Collider other)
    {
        // Entry needs all three checks to pass: the collider is the player, entry is not blocked
        // globally, and the game is not over.
        if (other.tag != TagNameManager.TAG.PLAYER)
        {
            return;
        }
        if (GameCommonManager.s_cannotEnterHouse)
        {
            return;
        }
        if (GameCommonManager.GetInstance().IsGameOver())
        {
            return;
        }

        StartCoroutine(EnterHouseCol());
    }

    public IEnumerator EnterHouseCol()
    {
        Debug.Log("家入った");
        // Set before the wait, so m_isInHouse is already true during the half-second transition.
        m_isInHouse = true;

        GameCommonManager.GetInstance().GetPlayer().transform.DOMove(transform.position, 0.2f);
        
        
        GameCommonManager.GetInstance().m_miniWorldMap.DeactiveArrows();
        GameUtility.DestroyAllPopup();
        GameUtility.ShowBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_1000, 0.0f);

        // The 0.5 s wait outlasts the 0.2 s move tween, so the player has reached the house
        // position before Pause runs.
        yield return new WaitForSeconds(0.5f);

        GameCommonManager.GetInstance().Pause();


        // The tutorial is offered only outside DAYS_LIMIT mode and halfway mode, and only when
        // FlgManager.InputFlg returns true for its prefab path. Both popup callbacks play the same
        // cancel sound.
        if (GameCommonManager.s_gameMode != GameCommonManager.GAME_MODE.DAYS_LIMIT &&
            !GameCommonManager.s_isHalfwayMode &&
            FlgManager.InputFlg("Prefab/UI/Tutorial_home"))
        {
            m_helpObject = GameUtility.ShowPopupByName("Prefab/UI/Tutorial_home",
            "hoge", null, () =>
            {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(
                   GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL,
                   1.0f, 0.5f);
            },
            () =>
            {
                GameCommonManager.GetInstance().m_audioManager.PlaySE(
                    GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_CANCEL,
                    1.0f, 0.5f);
            },
            new Vector3(0, 30.0f, 0), GameCommonManager.ID_BLOCK_BG.BLOCK_BG_FRONT_1000);
        }

        GameCommonManager.GetInstance().GetPlayer().GetComponent<PlayerController>().SetFollowUI();

        // In DAYS_LIMIT mode, once m_passDay has reached MAX_DAY_SCORE_ATTACK, only the exit
        // button is offered; otherwise the full set of home buttons is shown.
        if (GameCommonManager.s_gameMode == GameCommonManager.GAME_MODE.DAYS_LIMIT &&
            GameCommonManager.MAX_DAY_SCORE_ATTACK <= GameCommonManager.GetInstance().m_passDay)
        {
            GameCommonManager.GetInstance().GetButtonManager().ActiveHomeExitButtonOnly();
        }
        else
        {
            GameCommonManager.GetInstance().GetButtonManager().ActiveHomeButtons();
        }
    }

    public void ExitHome()
    {
        Debug.Log("家出た");

        GameUtility.CloseBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_1000, true);

        if (null != m_helpObject)
        {
            Destroy(m_helpObject);
            m_helpObject = null;
        }

        GameCommonManager.GetInstance().m_miniWorldMap.ActiveArrows();
        GameCommonManager.GetInstance().GetButtonManager().DeactiveHomeButtons();
        GameUtility.DestroyAllPopup();


        m_isInHouse = false;
        // Rotates the player to -180 on Y while moving 1.5 along local X over 0.2 s, then jumps,
        // waits 0.1 s and resumes. The game therefore resumes about 0.3 s after ExitHome is
        // called.
        Sequence seq = DOTween.Sequence();
        seq.Append(GameCommonManager.GetInstance().GetPlayer().transform.DOLocalRotate(new Vector3(0, -180.0f, 0f), 0.2f));
        seq.Join(GameCommonManager.GetInstance().GetPlayer().transform.DOLocalMoveX(1.5f, 0.2f).SetRelative());
        seq.AppendCallback(() => {
            GameCommonManager.GetInstance().GetPlayer().ResetJump();
            GameCommonManager.GetInstance().GetPlayer().LongJump();
        });
        seq.AppendInterval(0.1f);
        seq.AppendCallback(() => {
            GameCommonManager.GetInstance().Resume();
        });
    }

    /// <summary>
    /// 肉を追加
    /// </summary>
    /// <param name="_addNum"></param>
    public void IncHomeMeats(int _addNum)
    {
        m_remainHomeMeats += _addNum;
        UpdateHomeMeatusNumText();
    }
    /// <summary>
    /// 肉を使用
    /// </summary>
    /// <param name="_subNum"></param>
    public void DecHomeMeats(int _subNum)
    {
        // No lower bound is applied here, so the count can go negative: 3 meats and
        // DecHomeMeats(5) shows "-2".
        m_remainHomeMeats -= _subNum;
        UpdateHomeMeatusNumText();
    }
    public void UpdateHomeMeatusNumText()
    {
        m_remainHomeMeatsText.text = m_remainHomeMeats.ToString();
        GameCommonManager.GetInstance().GetButtonManager().m_remainMeatsTextUnder.text = m_remainHomeMeats.ToString();
    }
}
