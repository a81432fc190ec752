/*
 * Splits a dialogue string into pages and shows them one by one in a UI Text, typed out with
 * DOTween and advanced by key or mouse presses. StartTalk replaces tokens, cuts the text into
 * pages of up to m_lines lines of m_one_length characters, stores them in showStrs and starts the
 * coroutine, which shows them and then calls the callback.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class TextScript : MonoBehaviour
{
    /// <summary>
    /// Static presets; Start rewrites them from the selected language, for every instance alike.
    /// </summary>
    public static int NUM_LINES_ENDING = 4;
    public static int NUM_ONE_LENGTH_ENDING = 20;

    public static int NUM_LINES_DIARY = 6;
    public static int NUM_ONE_LENGTH_DIARY = 13;

    public static int NUM_LINES_DIARY_SCOREATTACK = 6;
    public static int NUM_ONE_LENGTH_DIARY_SCOREATTACK = 15;

    public GameObject textField;
    public onComplete callback;
    private Text showString; //現在表示している文字列
    private Coroutine m_coroutine;
    private string[] showStrs;
    /// <summary>
    /// Defaults until SetTextFieldSize is called, which must come before StartTalk to affect
    /// paging.
    /// </summary>
    private int m_lines = 4; //文字列の行数
    private int m_one_length = 20; //1行の長さ
    /// <summary>
    /// While set, the coroutine waits after the last page before calling the callback.
    /// </summary>
    public bool m_cannotEndFlg { get; set; } //強制的に終了できなくするフラグ

    public void SetTextFieldSize(int _line, int _length)
    {
        m_lines = _line;
        m_one_length = _length;

    }


    public delegate void onComplete();

    public Text GetTextField()
    {
        return textField.GetComponent<Text>();
    }


    // Use this for initialization
    private void Start()
    {

        if (LoadCSV.LOCALIZE_TYPE.JAPANESE == GameCommonManager.s_settedLang)
        {
            NUM_LINES_ENDING = 4;
            NUM_ONE_LENGTH_ENDING = 20;

            NUM_LINES_DIARY = 6;
            NUM_ONE_LENGTH_DIARY = 13;

            NUM_LINES_DIARY_SCOREATTACK = 6;
            NUM_ONE_LENGTH_DIARY_SCOREATTACK = 15;
        }
        else if (LoadCSV.LOCALIZE_TYPE.CHINESE == GameCommonManager.s_settedLang)
        {
            NUM_LINES_ENDING = 4;
            NUM_ONE_LENGTH_ENDING = 20;

            NUM_LINES_DIARY = 6;
            NUM_ONE_LENGTH_DIARY = 13;

            NUM_LINES_DIARY_SCOREATTACK = 6;
            NUM_ONE_LENGTH_DIARY_SCOREATTACK = 15;
        }
        else if (LoadCSV.LOCALIZE_TYPE.ENGLISH == GameCommonManager.s_settedLang)
        {
            NUM_LINES_ENDING = 4;
            NUM_ONE_LENGTH_ENDING = 20;

            NUM_LINES_DIARY = 6;
            NUM_ONE_LENGTH_DIARY = 13;

            NUM_LINES_DIARY_SCOREATTACK = 6;
            NUM_ONE_LENGTH_DIARY_SCOREATTACK = 15;
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// Stops any running talk and blanks the text so a new StartTalk replaces it; showString is
    /// null until the coroutine first runs.
    /// </summary>
    private void Init()
    {
        if (null != m_coroutine)
        {
            StopCoroutine(m_coroutine);
            m_coroutine = null;
        }

        if (null != showString)
        {
            showString.text = string.Empty;
        }
    }

    public void StartTalk(string _str, bool _isRetry = false)
    {
        Init();

        if (null == _str)
        {
            return;
        }

        if (!textField)
        {
            return;
        }

        // This exact marker string shows nothing, after Init has already cleared the field.
        if ("空白" == _str)
        {
            return;
        }

        _str = ReplaceFixStrings(_str);

        List<string> strList = new List<string>();
        // Both newline forms become # and <NX> becomes @, single characters for the paging below;
        // a literal # or @ in the text acts the same.
        string all = _str.Replace("\r\n", "#");
        all = all.Replace("\n", "#");
        all = all.Replace("<NX>", "@"); //改行しない

        //改行の入る処理
        int all_cnt = 0;
        int pos_pre = 0;
        while (all_cnt < all.Length)
        {
            // Each pass advances pos_pre by at most one line and the page ends at pos_pre: with
            // 20-character lines, abc#def ends line one at index 3 and line two at 6, the end,
            // giving one page.
            for (int i = 0; i < m_lines; ++i)
            {
                //1行の文字数をオーバーしていたら入れちゃう
                //ここが文字列を所定の長さにいれる処理。CSV設定文字数ごとに切り分けているゾ。
                int limitPos = pos_pre + m_one_length;

                {
                    // An @ within the current line's reach ends the page just after it, even with
                    // lines to spare.
                    int kaigyouStop_hitPos = all.IndexOf("@", pos_pre + 1);
                    if (kaigyouStop_hitPos != -1 && kaigyouStop_hitPos < limitPos)
                    {
                        // A marker at the very end has no newline after it, so the page ends on it.
                        pos_pre = Mathf.Min(kaigyouStop_hitPos + 1, all.Length - 1); //改行しない文字位置の次が改行位置
                        break;
                    }
                }



                int pos_hit = all.IndexOf("#", pos_pre + 1);
                //見つからなかった処理
                if (pos_hit == -1)
                {
                    pos_hit = all.Length - 1;
                }
                // An overlong line is cut at m_one_length characters; this only bounds the page,
                // no newline is inserted.
                pos_hit = limitPos < pos_hit ? limitPos : pos_hit;
                pos_pre = pos_hit;
            }

            // The page spans all_cnt to pos_pre inclusive; an @ with its following newline is
            // dropped, and other # marks become newlines.
            string one_str = all.Substring(all_cnt, pos_pre - all_cnt + 1);
            one_str = one_str.Replace("@" + "#", string.Empty);
            one_str = one_str.Replace("#", "\n");
            strList.Add(one_str);
            all_cnt = pos_pre + 1;
        }

        showStrs = strList.ToArray();
        m_coroutine = StartCoroutine("StartTalkColoutin", _isRetry);
    }
    private IEnumerator StartTalkColoutin(bool _isRetry)
    {
        showString = textField.GetComponent<Text>();

        int cnt = 0;
        foreach (string str in showStrs)
        {
            // With Time.timeScale at zero the page is shown whole, with no page sound and without
            // advancing cnt.
            if (0 < Time.timeScale)
            {
                bool comp = false;

                if (true == _isRetry)
                {
                    showString.DOKill();
                    showString.text = str;
                }
                else
                {
                    // Typing runs at 0.1 seconds per character, so a 30-character page takes 3
                    // seconds; retry mode shows it whole at once.
                    int numMoji = str.Length;
                    showString.text = string.Empty;

                    Debug.Log("show text " + cnt);

                    //外面に直でかくと動かない
                    showString.DOText(str, numMoji * 0.1f).OnComplete(() =>
                    {
                        comp = true;
                    });
                }

                Debug.Log("とマテル マウス1= " + Input.GetMouseButtonUp(0));
                // Touch is Input.anyKeyDown, so any key or mouse button advances; the next wait
                // holds until that press stops being reported.
                yield return new WaitUntil(() => Touch()); //タッチ

                yield return new WaitWhile(() => Touch()); //タッチ終了を検知


                //動画を見ているとき Touch（強制的に中身を表示する）しないようにするための処理
                {
                    Vector3 touchPos = Input.mousePosition;
                    // If the pointer is over a button after the press, the coroutine ends here: no
                    // later page is shown and the callback is not called.
                    if (GameUtility.IsUnderButton(touchPos))
                    {
                        yield break;
                    }
                }

                //動画広告を見るを押して一瞬で消える処理防止
                if (false == _isRetry)
                {
                    // A press during typing only completes the page; a second press moves on.
                    if (false == comp)
                    {
                        showString.DOKill();
                        showString.text = str;

                        Debug.Log("とマテル マウス2= " + Input.GetMouseButtonUp(0));
                        yield return new WaitUntil(() => Touch()); //もう一度タッチ

                        yield return new WaitWhile(() => Touch()); //タッチ終了を検知
                    }
                }

                // The page-turn sound plays for every page but the last.
                if (cnt < showStrs.Length - 1)
                {
                    //次へ進む音。ページめくり音
                    GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.PAGE, 1.0f, 0.8f);
                }
                ++cnt;

                Debug.Log("きたある");

                yield return null;
            }
            else
            {
                //停止中は全文をそのまま表示
                showString.DOKill();
                showString.text = str;

                yield return new WaitUntil(() => Touch()); //タッチ

                yield return new WaitWhile(() => Touch()); //タッチ終了を検知
            }
        }
        while (m_cannotEndFlg)
        {
            yield return null;
        }
        // callback must be set through SetCallBack before the last page passes.
        callback();
    }

    private bool Touch()
    {
        if (Input.anyKeyDown)
        {
            return true;
        }
        return false;
    }


    public void SetCallBack(onComplete _callback)
    {
        callback = _callback;
    }


    /// <summary>
    /// 置き換え処理
    /// </summary>
    /// <param name="_str"></param>
    /// <returns></returns>
    public string ReplaceFixStrings(string _str)
    {

        StringBuilder sb = new StringBuilder(_str);

        string swordHolyName = "ただの剣";
        // The token becomes a default name, or, when the equipped item is SWORD_HOLY_001, a fixed
        // prefix joined to its m_name.
        Item item = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
        if (false == object.ReferenceEquals(null, item))
        {
            if (Item.TYPE_WEAPON.SWORD_HOLY_001 == item.m_weaponType)
            {
                swordHolyName = "圣剑" + item.m_name;
            }
        }
        sb.Replace("【圣剑名】", swordHolyName);

        return sb.ToString();
    }
}
