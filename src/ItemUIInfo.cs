/*
 * Holds the UI references for one item card or popup and handles editing the item's name with the
 * on-screen keyboard. OnClick_editName opens the keyboard, and Update then copies the typed text
 * into m_itemNameText every frame until the status is Done. At Done, an empty entry is replaced by
 * a random name. The remaining methods toggle the mark arrays, shrink and destroy the card, or
 * hand the card to the word-create layer.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/*
** アイテムのUI情報
*/
public class ItemUIInfo : MonoBehaviour
{
    // アイテム名
    public Text m_itemNameText;
    // アイテムレベル
    public Text m_lvText;
    // アイテム能力
    public Text m_potentialText;
    // アイテムの数値
    public Text m_potentialTextValue;

    // アイテム画像
    public Image m_image;

    // ボタン配列
    public Button[] m_buttons;
    
    // アイテムパーティクル
    public GameObject m_particle;

    // 聖剣度マーク
    public GameObject[] m_holyRateMark;
    // 錆度マーク
    public GameObject[] m_rustRateMark;

    public GameObject m_holyTitleMark;
    public GameObject m_rustTitleMark;

    // ボタン類============================================
    public GameObject m_editNameButton;
    public GameObject m_setNameRandomButton;
    // ボタン類============================================

    public GameObject m_selectMark1;
    public GameObject m_selectMark2;

    public GameObject m_equipMark;
    public GameObject m_selectedMark;

    // 名前未設定の時に表示するもの
    public GameObject m_questionMark;

    // 表示する鍛錬用語
    public Text m_colorRaiseText;

    // NEW!!
    public GameObject m_newMark;

    // 作成者の名前プレート
    public GameObject m_creatorNamePlate;
    // 作成者の名前
    public Text m_creatorNameText;

    // 聖剣部分のスコア
    public Text m_weaponTotalScore;

    // レアマーク
    public GameObject m_rareMark;

    // カラーゲージ
    public ColorMarkInfo m_colorMarkInfo;

    // 武器ランクUpの割合値を表示するためのもの
    public GameObject m_oreScoreUpRateTextList;

    // 可変オブジェクト
    public GameObject[] m_objects;

    /*
    ** Awake
    */
    private void Awake()
    {
        // The particle object is optional, and when it is set it starts hidden.
        if(m_particle)
        {
            m_particle.SetActive(false);
        }
    }

    /*
    ** Start
    */
    private void Start()
    {

    }

    /*
    ** Update
    */
    private void Update()
    {
        // キーボードが表示中(入力中)
        if (m_openKeyBord == false || m_keyboard == null)
        {
            // Nothing runs unless OnClick_editName has opened a keyboard.
            return;
        }

        // 入力完了の場合
        if (m_keyboard.status == TouchScreenKeyboard.Status.Done)
        {
            // 名前が空の時
            if (string.Empty == m_keyboard.text)
            {
                //乱数で名前つける
                m_itemNameText.text = GameUtility.GetRandomName();
            }
            // At Done, a non-empty entry is not copied again here, so the name keeps the text
            // copied in earlier frames.
            m_openKeyBord = false;
            return;
        }
        else
        {
            if (m_keyboard != null)
            {
                // Any status other than Done, including a cancelled keyboard, keeps copying the
                // text into the name.
                m_itemNameText.text = m_keyboard.text;
            }
        }
    }

    /*
    ** 聖剣度マーク表示
    */
    public void ActiveHolyRateMark(int _idx)
    {
        // An index outside the array is ignored and changes no marks; otherwise exactly one mark
        // is shown. Example: with 5 marks, index 2 shows only mark 2.
        if (_idx < 0 || m_holyRateMark.Length <= _idx)
        {
            return;
        }

        for (int ii = 0; ii < m_holyRateMark.Length; ii++)
        {
            m_holyRateMark[ii].SetActive(false);
        }

        m_holyRateMark[_idx].SetActive(true);
    }
    /*
    ** 錆マーク全表示(表示させる系の数値が大きい場合に使われる)
    */
    public void ActiveAllRustRateMark(int _allNum)
    {
        // _allNum is a count starting at index 0, so it may be the array length at most; larger
        // counts are logged and ignored, and marks already shown are not hidden.
        if (m_rustRateMark.Length < _allNum)
        {
            Debug.LogError("マーク用idxオーバー");
            return;
        }

        // Example: _allNum 3 shows marks 0 to 2, and 0 shows none.
        for (int ii = 0; ii < _allNum; ii++)
        {
            m_rustRateMark[ii].SetActive(true);
        }
    }

    /*
    * 名前編集ボタン
    */
    public void OnClick_editName()
    {
        // 入力できるキーボードが開く
        m_openKeyBord = true;
        m_keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
        // Limits the typed name to 11 characters.
        m_keyboard.characterLimit = 11;
    }

    /*
     * 壊すボタン
     */
    public void OnClick_destroy()
    {
        // Shrinks to zero over 0.2 s, then destroys the object after a matching 0.2 s wait so the
        // shrink can finish.
        var sequence = DG.Tweening.DOTween.Sequence();

        sequence.AppendCallback(() => {
            transform.DOScale(Vector3.zero, 0.2f);
            });
        sequence.AppendInterval(0.2f);
        sequence.AppendCallback(() => {
            Destroy(gameObject);
        });
    }
   
    /// <summary>
    /// Plays the OK sound, opens the word-create layer for the given info, then shrinks
    /// m_objects[0] over 0.2 s and hides it. m_objects needs at least one element.
    /// </summary>
    public void OpenWordCreateLayer(ItemUIInfo _itemUIInfo) {
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1.0f, 0.5f);
        GameCommonManager.GetInstance().m_wordCreateLayer.OpenCreateWordLayer(_itemUIInfo);
            DG.Tweening.Sequence sequence = DG.Tweening.DOTween.Sequence();
            sequence.AppendCallback(() => {
                if (null != m_objects[0])
                {
                    m_objects[0].transform.DOScale(Vector3.zero, 0.2f);
                }
            });
            sequence.AppendInterval(0.2f);
            sequence.AppendCallback(() => {
                if (null != m_objects[0])
                {
                    m_objects[0].gameObject.SetActive(false);
                }
            });
    }

    // 名前 ランダム設定 ボタン
    public void OnClick_changeName()
    {
        m_itemNameText.text = GameUtility.GetRandomName();
    }


    /// <summary>
    /// Set by OnClick_editName and read by Update; m_openKeyBord goes back to false only when the
    /// keyboard reports Done.
    /// </summary>
    private TouchScreenKeyboard m_keyboard;
    private bool m_openKeyBord;
}
