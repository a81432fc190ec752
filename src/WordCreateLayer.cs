/*
 * Runs a word-building board: about twenty words float on the canvas, and the player drags them
 * into eight slots. When the layer closes, the slot contents are joined into a sentence. Floating
 * words live in m_wordObjList, and PositionMoveAll keeps them apart and inside bounds every frame;
 * placed words sit in m_wordObjList_under at the index of their slot in m_setPos. Each word's
 * pointer events go to OnClick_WordObj, OnDrag_WordObj and OnRelease_WordObj. These share the held
 * word, its origin slot m_selectObjID and m_hyoiPosID, the slot whose occupant was pushed aside.
 * OpenCreateWordLayer shows a confirm popup, and CloseCreateWordLayer animates the words away and
 * passes the sentence to the craft manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Linq;
using System;

public class WordCreateLayer : BaseLayer
{
    /// <summary>
    /// Compared against a squared distance, so a word snaps to a slot only within 100 canvas units.
    /// </summary>
    readonly float DIR_SET_POSITION = 10000f;
    [SerializeField]
    float DIR_NEAR_POSITION = 10000f;

    /// <summary>
    /// The word under the pointer between press and release; null when nothing is held.
    /// </summary>
    WordObj m_selectedWordObj;
    EventTrigger m_eventTrigger;
    RectTransform m_canvasRect;
    Vector2 m_canvasSize;

    /// <summary>
    /// Sentence built from the slots on close, with a space standing for each empty slot.
    /// </summary>
    public System.Text.StringBuilder compTextSb { get; set; }

    // スロットの位置
    [SerializeField]
    List<GameObject> m_setPos;
    [SerializeField]
    GameObject m_whiteFlashObj;
    [SerializeField]
    GameObject stoneBoardPos;

    // 次スロットの位置
    int m_hyoiPosID = -1;
    // クリックしたワードオブジェのID（-1ならどこからも引っ張ってない、連れてきたやつ）
    int m_selectObjID = -1;

    // 並んでいるワードオブジェリスト
    WordObj[] m_wordObjList_under;
    // 並んでいないワードオブジェリスト
    List<WordObj> m_wordObjList = new List<WordObj>();

    // Start is called before the first frame update
    void Start()
    {
        m_eventTrigger = GetComponent<EventTrigger>();
    }

    // Update is called once per frame
    void Update()
    {
        PositionMoveAll();
    }

    /// <summary>
    /// Destroys every floating and placed word and starts a fresh set of empty slots. The old slot
    /// array is null before the first call, and an empty slot holds null.
    /// </summary>
    public void Init()
	{
        foreach (var obj in m_wordObjList)
        {
            Destroy(obj.gameObject);
        }
        m_wordObjList.Clear();
        if (m_wordObjList_under != null)
        {
            foreach (var obj in m_wordObjList_under)
            {
                if (null == obj) { continue; }
                Destroy(obj.gameObject);
            }
        }
        // Eight slots, indexed the same as m_setPos.
        m_wordObjList_under = new WordObj[8];
        m_hyoiPosID = -1;
        m_selectObjID = -1;
        m_selectedWordObj = null;
    }


    public void ShowWordObj()
	{
        m_state = STATE_LAYER.SHOW;

        Init();
        // Twenty is the target count; the must-include words are counted within this total.
        CreateWordObj(20);
    }
	void CreateWordObj(int _num)
    {
        // キャンバスのサイズを取得
        m_canvasRect = GameCommonManager.GetInstance().m_mainCanvas.GetComponent<RectTransform>();
        // Inset by 100 so words spawn away from the canvas edge. This size drives both spawning
        // and the bounds in PositionMoveAll.
        m_canvasSize = new Vector2(m_canvasRect.sizeDelta.x - 100, m_canvasRect.sizeDelta.y - 100);


        GameObject wordPrefab = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/UI/WordObj");
        if (null == wordPrefab) { Debug.Log("ワードオブジェのリソース読み込めてなかった"); return; }
        //ワードリストを取得
        var mustWordList = GameCommonManager.GetInstance().m_textLoader_explainWord.GetSubIDTextList(GameCommonManager.s_settedLang, 9);

        // Sub ID 9 holds words that are always included. CreateRandomWordList appends them after
        // the random ones, so the returned list already contains them.
        var wordList = CreateRandomWordList(_num - mustWordList.Count);
        for (int i = 0;i < wordList.Count;i++)
        {
            var wordObj = Instantiate(wordPrefab, new Vector3(0,0,0), Quaternion.identity);
            wordObj.transform.SetParent(this.transform);
            wordObj.transform.localRotation = Quaternion.identity;
            wordObj.transform.localScale = wordPrefab.transform.localScale;
            // Spawn height is uneven: from 40% of the half-height below center to 30% above it.
            wordObj.transform.localPosition = new Vector3(UnityEngine.Random.Range(-m_canvasSize.x / 2, m_canvasSize.x / 2), UnityEngine.Random.Range(-m_canvasSize.y / 2 * 0.4f, m_canvasSize.y / 2 * 0.3f), 0);

            WordObj wordObjScript = wordObj.GetComponent<WordObj>();
            wordObjScript.m_wordText.text = wordList[i];

            // Press selects, drag moves and release places; these three handlers are the whole
            // input path for a word.
            EventTrigger.Entry entrySelect = new EventTrigger.Entry();
            entrySelect.eventID = EventTriggerType.PointerDown;
            entrySelect.callback.AddListener((data) => { OnClick_WordObj(wordObjScript); });
            wordObjScript.m_eventTrigger.triggers.Add(entrySelect);

            EventTrigger.Entry entryDrag = new EventTrigger.Entry();
            entryDrag.eventID = EventTriggerType.Drag;
            entryDrag.callback.AddListener((data) => { OnDrag_WordObj((PointerEventData)data); });
            wordObjScript.m_eventTrigger.triggers.Add(entryDrag);

            EventTrigger.Entry entryRelease = new EventTrigger.Entry();
            entryRelease.eventID = EventTriggerType.PointerUp;
            entryRelease.callback.AddListener((data) => { OnRelease_WordObj(); });
            wordObjScript.m_eventTrigger.triggers.Add(entryRelease);
            
            m_wordObjList.Add(wordObjScript);
        }
    }

    /// <summary>
    /// Remembers which slot the word came from, or -1 if it was floating. The drag uses this to
    /// ignore that slot, and the release uses it to vacate it.
    /// </summary>
    public void OnClick_WordObj(WordObj _obj)
    {
        m_selectedWordObj = _obj;
        m_selectObjID = -1;
        for(int i = 0; i < m_wordObjList_under.Length;i++)
        {
            var obj = m_wordObjList_under[i];
            if (null == obj) { continue; }
            if (obj == _obj) { m_selectObjID = i; break; }
        }
        Debug.Log("セレクト" + m_selectObjID);
    }

    public void OnRelease_WordObj()
    {
        if (null == m_selectedWordObj) { return; }
        Debug.Log("リリース");

        // The occupant that OnDrag pushed aside, if any. It is read now because its slot may be
        // overwritten below.
        WordObj hyoiObj = null;
        if (m_hyoiPosID != -1)
        {
            hyoiObj = m_wordObjList_under[m_hyoiPosID];
        }


        // Passing -1 lets the word's own slot count, so dropping a word back where it came from
        // keeps it there.
        int nextPosID = GetMostNearSetPosID(
            m_selectedWordObj.transform.localPosition,
            DIR_SET_POSITION,
            -1
            );


        if (nextPosID != -1)
        {
            var nextPosObj = m_setPos[nextPosID];

            

            // Evicts a slot occupant that was not pushed aside during the drag: it returns to y 0,
            // rejoins the floating words and resumes blinking. The origin slot and the
            // pushed-aside slot are excluded because later steps handle them.
            if (m_selectObjID != nextPosID && null != m_wordObjList_under[nextPosID] && m_hyoiPosID != nextPosID)
            {
                m_wordObjList_under[nextPosID].transform.DOLocalMoveY(0, 0.2f);
                m_wordObjList.Add(m_wordObjList_under[nextPosID]);

                m_wordObjList_under[nextPosID].m_redImage.SetActive(false);
                m_wordObjList_under[nextPosID].m_sequence.Play();
            }

            m_selectedWordObj.transform.DOLocalMove(nextPosObj.transform.localPosition, 0.1f);
            m_wordObjList.Remove(m_selectedWordObj);
            // The dragged word now owns the slot, with its red marker on and its blinking paused.
            m_wordObjList_under[nextPosID] = m_selectedWordObj;



            m_selectedWordObj.m_redImage.SetActive(true);
            ///点灯停止
            m_selectedWordObj.m_sequence.Pause();

            // 効果音
            GameCommonManager.GetInstance().m_audioManager.PlaySE(
                GameCommonManager.GetInstance().m_mainCanvas.transform.position,
                AudioManager.ID_SE.DON);
        }
        // Dropped away from every slot: a word that came from a slot goes back to floating, and
        // its origin slot is emptied. A word that was already floating is left as it is.
        if (nextPosID == -1 && null != m_selectedWordObj && m_wordObjList.Contains(m_selectedWordObj) == false)
        {
            //前いたとこと違う
            m_wordObjList.Add(m_selectedWordObj);

            m_selectedWordObj.m_redImage.SetActive(false);
            //点灯再生
            m_selectedWordObj.m_sequence.Play();

            if (m_selectObjID != -1)
            {
                m_wordObjList_under[m_selectObjID] = null;
                m_selectObjID = -1;
            }
        }

        

        
        // If the drop landed elsewhere, the pushed-aside occupant slides back into its slot. If
        // the drop landed on that same slot, the occupant was just replaced, so it is released to
        // float.
        if(m_hyoiPosID != -1)
        {
            if (nextPosID != m_hyoiPosID)
            {
                hyoiObj.transform.DOLocalMove(m_setPos[m_hyoiPosID].transform.localPosition, 0.2f);
                m_hyoiPosID = -1;
            }
            else
			{
                m_wordObjList.Add(hyoiObj);
                m_hyoiPosID = -1;

                hyoiObj.m_redImage.SetActive(false);
                //点灯再生
                hyoiObj.m_sequence.Play();
            }
        }

        // Moving from one slot to another leaves the origin empty; e.g. dragging from slot 2 to
        // slot 5 clears slot 2.
        if (m_selectObjID != -1 && m_selectObjID != m_hyoiPosID && nextPosID != m_selectObjID)
        {
            m_wordObjList_under[m_selectObjID] = null;
        }
        
        // Clears all drag state so the next press starts fresh.
        m_selectedWordObj = null;
        m_selectObjID = -1;
        m_hyoiPosID = -1;

    }

    public void OnDrag_WordObj(PointerEventData _data)
    {
        if (null == m_selectedWordObj) { return; }

        Vector3 pos = Vector3.zero;

        // Maps screen pixels to canvas local units with the origin at the center. E.g. on a
        // 1920-wide screen with a 1600-wide canvas, x 1440 gives (1440-960)/1920*1600 = 400.
        pos.x = (_data.position.x - Screen.width / 2) / Screen.width * m_canvasRect.sizeDelta.x;
        pos.y = (_data.position.y - Screen.height / 2) / Screen.height * m_canvasRect.sizeDelta.y;
        
        m_selectedWordObj.transform.localPosition = pos;

        //次のポジションに値する場所を応答
        int nextPosID = GetMostNearSetPosID(
            m_selectedWordObj.transform.localPosition,
            DIR_SET_POSITION, m_selectObjID);

        //値する場所がない
        if (nextPosID == -1)
        {
            // No slot is near, so any occupant pushed aside earlier returns to its slot.
            if(m_hyoiPosID != -1)
            {
                m_wordObjList_under[m_hyoiPosID].transform.DOLocalMove(m_setPos[m_hyoiPosID].transform.localPosition, 0.2f);
                m_hyoiPosID = -1;
            }
        }
        //値する場所がある
        else
        {
            var nextPosObj = m_setPos[nextPosID];
            if (null == nextPosObj) { return; }

            //元々ある場所
            if (m_selectObjID == nextPosID) { return; }

            // Already previewing this slot; nothing changes until the pointer reaches a different
            // one.
            if (m_hyoiPosID == nextPosID) { return; }

            // Moving toward a new slot first restores the previously pushed occupant, so at most
            // one word is displaced at a time.
            if (m_hyoiPosID != -1 && nextPosID != m_selectObjID)
            {
                m_wordObjList_under[m_hyoiPosID].transform.DOLocalMove(m_setPos[m_hyoiPosID].transform.localPosition, 0.2f);
                m_hyoiPosID = -1;
            }

            //次のポジションの配置物をチェック
            if (null != m_wordObjList_under[nextPosID])
            {
                // Previews the drop by sliding the current occupant down to y -300. OnRelease
                // later either restores it or sets it floating.
                m_hyoiPosID = nextPosID;
                m_wordObjList_under[m_hyoiPosID].transform.DOLocalMoveY(- 300, 0.2f);
            }

            return;
        }
        
    }

    /// <summary>
    /// Finds the non-null slot, other than _myID, with the smallest squared distance from the held
    /// word. It returns that slot only if the distance is below _dir, and -1 otherwise. It reads
    /// m_selectedWordObj, so it must run only while a word is held.
    /// </summary>
    int GetMostNearSetPosID(Vector3 _pos, float _dir, int _myID)
    {
        int posID = -1;
        float len = float.MaxValue;
        for(int i = 0;i < m_setPos.Count;i++)
        {
            var setPos = m_setPos[i];
            if (null == setPos) { continue; }

            //自分自身
            if (_myID == i) { continue; }
            var cLen = Vector3.SqrMagnitude(setPos.transform.localPosition - m_selectedWordObj.transform.localPosition);
            if(cLen < len)
            {
                posID = i;
                len = cLen;
            }
        }

        if(len < _dir)
        {
            return posID;
        }

        return -1;
    }
    /// <summary>
    /// For each ordered pair of floating words, the first is pushed 2 units away from the second
    /// when they are too close. It is then nudged 2 units back toward the play area if it has
    /// drifted out. The held word is never moved here, although other words still move away from
    /// it.
    /// </summary>
    void PositionMoveAll()
    {
        for (int i = 0; i < m_wordObjList.Count; i++)
        {
            for (int j = 0; j < m_wordObjList.Count; j++)
            {
                var obj1 = m_wordObjList[i];

                var obj2 = m_wordObjList[j];

                //移動中のオブジェは離す
                if (m_selectedWordObj == obj1) { continue; }

                if (obj1 == obj2) { continue; }


                Vector3 offset = obj1.transform.localPosition - obj2.transform.localPosition;
                float x = obj1.transform.localPosition.x - obj2.transform.localPosition.x;
                float y = obj1.transform.localPosition.y - obj2.transform.localPosition.y;

                // The vertical gap counts double; e.g. x 0 and y 40 gives 6400, which is under the
                // default 10000, so the words separate.
                float len = x * x + y * 2 * (y * 2);
                // Coincident words get an upward direction, so normalizing never yields a zero
                // vector.
                if (Vector3.zero == offset) { offset = Vector3.up; }
                if (len < DIR_NEAR_POSITION)
                {
                    Vector3 move = obj1.transform.localPosition + offset.normalized * 2;

                    obj1.transform.localPosition = new Vector3(move.x, move.y, 0);
                }

                //エリア外に移動した場合、エリア内に移動する
                Vector3 areaMoveV;
                areaMoveV = new Vector3();
                // Because this code sits inside the inner loop, an out-of-bounds word is nudged
                // once per other floating word each frame.
                int power = 2;
                if (obj1.transform.localPosition.x < -(m_canvasSize.x / 2))
                {
                    areaMoveV.x += power;
                }
                if ((m_canvasSize.x / 2) < obj1.transform.localPosition.x)
                {
                    areaMoveV.x -= power;
                }
                // The lower bound matches the spawn range at 40% of the half-height, while the
                // upper bound is the full half-height.
                if (obj1.transform.localPosition.y < -(m_canvasSize.y / 2) * 0.4f)
                {
                    areaMoveV.y += power;
                }
                if ((m_canvasSize.y / 2) < obj1.transform.localPosition.y)
                {
                    areaMoveV.y -= power;
                }

                obj1.transform.localPosition += areaMoveV;
            }
        }

    }

    /// <summary>
    /// Draws words from categories 0 to 8 in the given shares of _allNum, rounding each share
    /// separately, then appends all of category 9. The shares sum to 1, but rounding can shift the
    /// total: with _allNum 16 the counts are 3, 4, 2, 2, 1, 2, 1, 1, 1, which makes 17.
    /// </summary>
    List<string> CreateRandomWordList(int _allNum)
    {
        //listの大元
        List<string> baseList = new List<string>();
        // 種類ごとの割合
        float[] ratioList = { 0.2f, 0.25f, 0.1f, 0.1f, 0.07f, 0.1f, 0.05f, 0.08f, 0.05f };
        var textLoader = GameCommonManager.GetInstance().m_textLoader_explainWord;
        for (int id = 0; id < ratioList.Length; id++)
        {
            var wordList = textLoader.GetSubIDTextList(GameCommonManager.s_settedLang, id).ToArray();
            CreateRandomList(ref baseList, wordList, Mathf.RoundToInt(_allNum * ratioList[id]));
        }

        //必ず入れる用のリストをbaselistに追加
        baseList.AddRange(textLoader.GetSubIDTextList(GameCommonManager.s_settedLang, 9).ToArray());

        return baseList;
    }
    /// <summary>
    /// Adds _num random words, allowing repeats, and retries up to ten times to skip empty entries
    /// and "-". If all ten tries fail, the last pick is added anyway.
    /// </summary>
    void CreateRandomList(ref List<string> _list , string[]  _stringList, int _num)
    {
        for (int i = 0; i < _num; i++)
        {
            string word = string.Empty;
            for (int j = 0; j < 10; j++)
            {
                word = _stringList[UnityEngine.Random.Range(0, _stringList.Length)];
                if (string.IsNullOrEmpty(word) || "-" == word) {

                    continue;
                }
                break;
            }
            _list.Add(word);
        }
    }

    public void CloseCreateWordLayer()
    {
        StartCoroutine(CloseLayerCol());
    }

    /// <summary>
    /// The order matters here: the sentence is read from the slots before Init destroys them. It is
    /// passed to the craft manager only after the fly-away animation.
    /// </summary>
    IEnumerator CloseLayerCol()
    {
        // SE
        GameCommonManager.GetInstance().m_audioManager.PlaySE(
           GameCommonManager.GetInstance().m_mainCanvas.transform.position,
           AudioManager.ID_SE.START_OK);

        GameUtility.CloseBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000, true);
        compTextSb = new System.Text.StringBuilder();
        if (m_wordObjList_under != null)
        {
            for (int i = 0; i < m_wordObjList_under.Length; i++)
            {
                var obj = m_wordObjList_under[i];
                if (null == obj) {
                    // Each empty slot adds one space, and each filled slot adds its word plus a
                    // space unless it is the last slot; e.g. "A", empty, "B" begins "A  B ".
                    compTextSb.Append(" "); 
                    continue; 
                }
                compTextSb.Append(obj.m_wordText.text);
                if (!string.IsNullOrEmpty(obj.m_wordText.text) && i < m_wordObjList_under.Length - 1) { compTextSb.Append(" "); }
            }
        }

        // 石碑にくっつける
        m_whiteFlashObj.transform.SetAsLastSibling();
        GameUtility.ShowCanvasObjAndFadeOut(m_whiteFlashObj, 0.4f, "WhiteFlash");

        // ワードオブジェを縮める
        if(m_wordObjList != null)
        {
            foreach(var wordObj in m_wordObjList)
            {
                // Floating words stop blinking and shrink to nothing; Init destroys them later.
                wordObj.m_sequence.Kill();
                wordObj.transform.DOScale(0.0f,0.2f);
            }
        }

        // 石碑位置の四角を呼吸させる
        GameUtility.FadeOutInImage(stoneBoardPos, 0.2f, true, 0, 1f);

        yield return new WaitForSeconds(1.0f);

        // SE
        GameCommonManager.GetInstance().m_audioManager.PlaySE(
           GameCommonManager.GetInstance().m_mainCanvas.transform.position,
           AudioManager.ID_SE.HYUHYUHYUN);

        // 約成語を石碑の四角に飛ばして消す
        if (m_wordObjList_under != null)
        {
            foreach (var obj in m_wordObjList_under)
            {
                if (null == obj) { continue; }
                // Placed words leave one at a time, 0.1 seconds apart. Each flies to the stone
                // board box while shrinking to 0.4, then hides once its 0.4-second move ends.
                yield return new WaitForSeconds(0.1f);
                Sequence sequence = DOTween.Sequence()
                .AppendCallback(
                    () => {

                        obj.transform.DOLocalMove(stoneBoardPos.transform.localPosition, 0.4f);
                        obj.transform.DOScale(0.4f, 0.4f);

                    }
                )
                .AppendInterval(0.4f)
                .AppendCallback(
                    () => {

                        obj.gameObject.SetActive(false);
                    }
                );
            }
        }
        yield return new WaitForSeconds(0.4f);
        // Destroys all words and empties the slots; compTextSb is already built, so the sentence
        // is kept.
        Init();
        Sequence seq = DOTween.Sequence()
        .AppendCallback(
            () => {

                // The layer shrinks over 0.2 seconds and is deactivated when that interval ends.
                this.transform.DOScale(Vector3.zero, 0.2f);

            }
        )
        .AppendInterval(0.2f)
        .AppendCallback(
            () => {

                this.gameObject.SetActive(false);
            }
        );


        GameCommonManager.GetInstance().m_craftManager.ShowExplainStoneBord(compTextSb.ToString());

        // SE
        GameCommonManager.GetInstance().m_audioManager.PlaySE(
           GameCommonManager.GetInstance().m_mainCanvas.transform.position,
           AudioManager.ID_SE.MENU_CANCEL);

        // Marks completion; the cancel path of OpenCreateWordLayer sets CANCEL instead.
        m_state = STATE_LAYER.DONE;
    }

    /// <summary>
    /// The state becomes SHOW at once, before the player answers the popup. Confirming builds the
    /// board, and cancelling sets CANCEL and restores the explain button.
    /// </summary>
    public void OpenCreateWordLayer(ItemUIInfo _itemUIInfo)
    {
        m_state = STATE_LAYER.SHOW;
        GameUtility.ShowPopup(GameUtility.SearchNormalText(106), string.Empty
        , () => { 

            // SE
            GameCommonManager.GetInstance().m_audioManager.PlaySE(
                    GameCommonManager.GetInstance().m_mainCanvas.transform.position,
                    AudioManager.ID_SE.MENU_OK);

            GameUtility.ShowBlackBG(GameCommonManager.ID_BLOCK_BG.BLOCK_BG_2000, 0, false);

            this.transform.SetAsLastSibling();
            GameUtility.Boyon(
                this.gameObject, 0.2f,
                1.2f, 1f
                , 0f, 1.0f);

            ShowWordObj();
            //ここで取り出すと作るまでに消えてしまう可能性があるので、入れとく
            GameCommonManager.GetInstance().m_craftManager.m_nowPopupItemUIInfo = _itemUIInfo;
        
        
        }
        ,()=> {
            m_state = STATE_LAYER.CANCEL;
            // SE
            GameCommonManager.GetInstance().m_audioManager.PlaySE(
                   GameCommonManager.GetInstance().m_mainCanvas.transform.position,
                   AudioManager.ID_SE.MENU_CANCEL);

            GameCommonManager.GetInstance().m_craftManager.ShowExplainButton();
        
        
        }, false);
	}
}
