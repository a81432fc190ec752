/*
 * Shows a set of enemy cards. Clicking a card enlarges it and turns its Enemy child to face
 * forward; clicking it again, or clicking another card, shrinks it back. Awake pauses each card's
 * Enemy so its animation stays frozen. Only one card is enlarged at a time: m_biggingID tracks it,
 * and the saved position, scale and Enemy pose fields hold that single card's originals. SmallCard
 * must therefore run on the old card before BigCard overwrites them.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class OpeningEnemyList : MonoBehaviour
{

    [SerializeField]
    public  List<GameObject> m_enemyDoneList;
    private Vector3 m_defaultPosition;
    private Vector3 m_defaultScale;
    private Vector3 m_enemyRot;
    private Transform m_targetEnemy;
    private Vector3 m_enemyLocalPos;

    private int m_biggingID = -1; //ビックカード状態のカードID(UI ID)


    void Awake()
    {
        foreach (GameObject cardItem in m_enemyDoneList)
        {
            Transform targetEnemy = cardItem.transform.Find("Enemy");
            // Cards without an Enemy child or without an ObjectBase on it are left unpaused.
            if (null == targetEnemy)
            {
                continue;
            }

            ObjectBase pauseObj = targetEnemy.GetComponent<ObjectBase>();
            if (null == pauseObj)
            {
                continue;
            }

            pauseObj.Pause();
        }
    }

    // Use this for initialization
    void Start()
    {
            
    }

    // Update is called once per frame
    void Update()
    {

    }

    void BigCard(int _id)
    {
        GameObject big = m_enemyDoneList[_id];

        // These originals are what SmallCard restores, which is why OnClick_card shrinks the
        // previous card before enlarging a new one.
        m_defaultPosition = big.transform.localPosition;
        m_defaultScale = big.transform.localScale;
        m_targetEnemy = big.transform.Find("Enemy");

        if (m_targetEnemy)
        {
            // Enemyの座標(子)を保存
            m_enemyRot = m_targetEnemy.localEulerAngles;
            m_enemyLocalPos = m_targetEnemy.localPosition;

            // Enemyを正面に持ってくる
            m_targetEnemy.localEulerAngles = new Vector3(0, -145, 0);
            m_targetEnemy.localPosition = new Vector3(4, -25, -40);
        }


        //カード拡大
        big.transform.DOScale(3, 0.2f);
        Canvas mainCanvas = GameCommonManager.GetInstance().m_mainCanvas;

        //カードをちょっとずらす
        big.transform.DOLocalMove(new Vector3(0,0,0),0.2f);
    }

    void SmallCard(int _id)
    {
        // Restores from the fields saved by the last BigCard, whichever card _id names.
        GameObject small = m_enemyDoneList[_id];


        //カードを戻す
        small.transform.DOLocalMove(m_defaultPosition, 0.2f);
        //カード縮小
        small.transform.DOScale(m_defaultScale,0.2f);

        //Enemyを戻す
        if (m_targetEnemy)
        {
            m_targetEnemy.localEulerAngles = m_enemyRot;
            m_targetEnemy.localPosition = m_enemyLocalPos;
        }
    }

    public void OnClick_card(int _idx)
    {
        GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK);


        //もし既にBig状態のカードだったら
        if (m_biggingID == _idx)
        {
            // A second click on the enlarged card shrinks it and leaves no card enlarged.
            SmallCard(_idx);
            m_biggingID = -1;
        }
        else
        {
//Bigカードが選ばれていたら
            if(m_biggingID != -1)
            {
                //今までBigだったCardを通常サイズへ戻す
                SmallCard(m_biggingID);
            }

            //BigCardを大きくする
            BigCard(_idx);
            m_biggingID = _idx;
        }
    }

    /// <summary>
    /// Shrinks the enlarged card if there is one; does nothing when m_biggingID is -1.
    /// </summary>
    public void ResetCard()
    {
        if (m_biggingID != -1)
        {
            SmallCard(m_biggingID);
            m_biggingID = -1;
        }

    }
}
