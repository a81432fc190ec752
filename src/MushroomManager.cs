/*
 * Drives up to three mushroom-eating buttons that group the held items of type m_itemType by
 * potential. UpdateMushroomInfo rebuilds everything: it resets the UI, collects matching items
 * from the item manager's held list, sorts them by ascending potential, groups equal potentials
 * into containers and writes counts and potentials to the buttons. UseMushroom consumes one item
 * for a button through GameUtility.SetItem and only decrements that button's count, so
 * UpdateMushroomInfo has to run again for a fresh layout. Start caches each button's CanvasGroup
 * before ResetUI uses them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MushroomManager : MonoBehaviour
{
    /// <summary>
    /// One button's data: how many held items it stands for and the potential shown on it.
    /// </summary>
    class MushroomInfo
    {
        public int num;
        public int potential;
    }

    [SerializeField]
    private GameObject[] m_buttonObjs = null; //ボタンのオブジェクトを登録 インデックス0がもっともレアリティが低い
    [SerializeField]
    private Text[] m_potentialTexts = null;

    [SerializeField]
    private Text[] m_numTexts = null;
    [SerializeField]
    private bool m_showCircleGage = false;

    private CanvasGroup[] m_buttonCanvasGroups = null;
    public Item.TYPE_ITEM m_itemType { get; set; }

    /// <summary>
    /// Starts as three nulls; UpdateMushroomInfo creates an entry only for each group it forms.
    /// </summary>
    private MushroomInfo[] m_mushroomUIInfos = new MushroomInfo[3];
    /// <summary>
    /// Held items of m_itemType, sorted by ascending potential after UpdateMushroomInfo.
    /// </summary>
    private List<Item> m_haveMushroomInfoList = new List<Item>();


    // Start is called before the first frame update
    void Start()
    {
        // Each button object must carry a CanvasGroup, since SetActive and SetDeActive write its
        // alpha.
        m_buttonCanvasGroups = new CanvasGroup[m_buttonObjs.Length];
        for (int i = 0; i < m_buttonCanvasGroups.Length; i++)
        {
            m_buttonCanvasGroups[i] = m_buttonObjs[i].GetComponent<CanvasGroup>();
        }

        ResetUI();
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void ResetUI()
    {
        for (int i = 0; i < m_buttonObjs.Length; i++)
        {
            UpdateNumText(i, 0);
            UpdatePotentialText(i, 0);
            SetDeActive(i);
        }
    }

    private void SetActive(int _idx)
    {
        if (m_buttonCanvasGroups.Length <= _idx)
        {
            return;
        }

        m_buttonCanvasGroups[_idx].alpha = 1.0f;
    }

    private void SetDeActive(int _idx)
    {
        // The potential text is zeroed even when the index has no canvas group.
        UpdatePotentialText(_idx, 0);

        if (m_buttonCanvasGroups.Length <= _idx)
        {
            return;
        }

        // When empty, the lowest-rarity button stays faintly visible at alpha 0.3, while the
        // others vanish at 0.
        if (0 == _idx)
        {
            m_buttonCanvasGroups[_idx].alpha = 0.3f;
        }
        else
        {
            m_buttonCanvasGroups[_idx].alpha = 0.0f;
        }
    }

    private void UpdatePotentialText(int _idx, int _num)
    {
        if (m_potentialTexts.Length <= _idx)
        {
            return;
        }

        m_potentialTexts[_idx].text = _num.ToString();
    }

    private void UpdateNumText(int _idx, int _num)
    {
        if (m_numTexts.Length <= _idx)
        {
            return;
        }

        m_numTexts[_idx].text = _num.ToString();
    }

    private void DecNum(int _idx)
    {
        if (m_mushroomUIInfos.Length <= _idx)
        {
            return;
        }

        m_mushroomUIInfos[_idx].num--;
        UpdateNumText(_idx, m_mushroomUIInfos[_idx].num);

        //ボタン減算したら無くなって表示なくす
        if (m_mushroomUIInfos[_idx].num <= 0)
        {
            SetDeActive(_idx);
        }
    }

    private void SetMushroomUIInfo(int _idx, int _num, int _potential)
    {
        m_mushroomUIInfos[_idx].num = _num;
        m_mushroomUIInfos[_idx].potential = _potential;

        UpdateNumText(_idx, _num);
        UpdatePotentialText(_idx, _potential);

        if (_num <= 0)
        {
            SetDeActive(_idx);
        }
        else
        {
            SetActive(_idx);
        }
    }

    public void UseMushroom(int _idx) //ボタンで食べる
    {
        //ボタンに紐づく実数が0ならなにもしない
        if (null == m_mushroomUIInfos[_idx] ||
            m_mushroomUIInfos[_idx].num <= 0)
        {
            return;
        }

        //リストからボタンにひもづく実を持っている　もしくはもっともレアリティが低いものを取得
        int buttonPotential = m_mushroomUIInfos[_idx].potential;
        Item targetMushroom = null;
        // No break, so the last match in the sorted list wins. If nothing matches (the last
        // button also counts higher potentials), its lowest remaining item is used.
        foreach (Item mushroomInfo in m_haveMushroomInfoList)
        {
            if (buttonPotential == GetPotential(mushroomInfo))
            {
                targetMushroom = mushroomInfo;
            }
        }

        if (null == targetMushroom)
        {
            targetMushroom = m_haveMushroomInfoList.Find(m => buttonPotential <= GetPotential(m));
        }

        //キノコセット
        if (!GameUtility.SetItem(targetMushroom, m_showCircleGage))
        {
            // If SetItem reports failure, the item stays in the list and the count is unchanged.
            return;
        }

        //メモリ上のリストから削除、アイテムリストから削除
        m_haveMushroomInfoList.Remove(targetMushroom);

        // Only the count drops; the button keeps its potential and the items are not regrouped.
        DecNum(_idx);

    }

    //このあと取得するキノコ情報に更新
    public void UpdateMushroomInfo() //持っている食べ物の詳細情報を更新する
    {
        ResetUI();
        //メモリ上のすべての実を取得
        m_haveMushroomInfoList.Clear();
        // A fresh array of nulls, so containers from the previous layout never leak into the new
        // grouping.
        m_mushroomUIInfos = new MushroomInfo[3];//初期化
        var havceItemList = GameCommonManager.GetInstance().m_itemManager.GetHaveItemList();
        foreach (var item_info in havceItemList)
        {
            if (item_info.GetItemType() != m_itemType)
            {
                continue;
            }

            m_haveMushroomInfoList.Add(item_info);
        }

        //実を集約して並び順を決める
        m_haveMushroomInfoList.Sort((a, b) => GetPotential(a) - GetPotential(b));

        //ミニマム以外だったらカウントアップして表示情報を集約する
        int preMushroomPotential = int.MaxValue;
        // gridIdx is the current container, -1 before the first; preMushroomPotential starts at
        // int.MaxValue so the first item always opens a container.
        int gridIdx = -1;
        for (int i = 0; i < m_haveMushroomInfoList.Count; i++)
        {
            Item mushroomInfo = m_haveMushroomInfoList[i];
            int potentialPoint = GetPotential(mushroomInfo);

            // Once the last text slot is in use, every further item joins that container whatever
            // its potential. With three texts and potentials 1,1,2,3,5, the containers become
            // potential 1 with count 2, potential 2 with count 1 and potential 3 with count 2, the
            // 5 being counted under 3.
            if (0 <= gridIdx && m_potentialTexts.Length <= gridIdx + 1)
            {
                //配列の数お超えたらこれ以上コンテナを増やさない　最後のコンテナに加算
                m_mushroomUIInfos[gridIdx].num += 1;
            }
            else if (preMushroomPotential != potentialPoint)
            {
                //もしレアリティが前持ってたレアリティと違うならコンテナ作る
                gridIdx++;
                m_mushroomUIInfos[gridIdx] = new MushroomInfo();
                m_mushroomUIInfos[gridIdx].potential = potentialPoint;
                m_mushroomUIInfos[gridIdx].num++;
                preMushroomPotential = potentialPoint;

                if (m_mushroomUIInfos.Length <= gridIdx)
                {
                    break;
                }
            }
            else
            {
                m_mushroomUIInfos[gridIdx].num += 1;
            }
        }

        //情報をUIにセットする
        int setUIIdx = 0;
        // Non-empty containers are written to buttons in order, packed from index 0.
        foreach (MushroomInfo mushroomInfo in m_mushroomUIInfos)
        {
            if (null == mushroomInfo)
            {
                continue;
            }
            if (mushroomInfo.num <= 0)
            {
                continue;
            }

            SetMushroomUIInfo(setUIIdx++, mushroomInfo.num, mushroomInfo.potential);
        }
    }

    /// <summary>
    /// Gives the potential used for sorting and display. Pitfalls give total score × 1.5, truncated
    /// (25 → 37). Every other type gives score / 10 with a floor of 1 (47 → 4, 7 → 1); only this
    /// second branch enforces that minimum.
    /// </summary>
    public static int GetPotential(Item _item)
    {
        int potentialPoint = 0;

        switch (_item.GetItemType())
        {
            case Item.TYPE_ITEM.PITFALLS:
            {
                potentialPoint = (int)(_item.GetTotalScore() * 1.5f);
                break;
            }
            case Item.TYPE_ITEM.MUSHROOM_COMEON:
            default:
            {
                //データベースにつけたスコアを10で割った値を実の得点にしていく
                potentialPoint = _item.GetTotalScore() / 10;

                //端数切り捨てて値が0になっちゃったらTOPの実全部の得点1にする
                potentialPoint = 0 < potentialPoint ? potentialPoint : 1;
                break;
            }
        }

        return potentialPoint;
    }
}
