/*
 * Represents one island in the scene, with a center mark where a sword-stone prefab is placed. The
 * sword stone is built by a coroutine that first waits for the resource manager to finish loading.
 * m_islandInfo must be assigned before that coroutine runs. The island also answers distance
 * queries: whether a point lies on it, and how close the player is to the stone or to the center
 * mark. The distance checks compare squared distances against fixed thresholds.
 */
using UnityEngine;
using System.Collections;

public class Island : MonoBehaviour
{
    //聖剣を置く部分
    [SerializeField] GameObject m_centerMarkObj;

    //島決定におけるプレイヤーの領域判定。
    //3Dだと±判定が取れづらいのでX座標とZ座標の2Dで実装
    [SerializeField] public float m_innterDistance;

    /*XZの位置と大きさは聖剣ステータスとリンクしていないのでオフセットで調整する方針に
     * 聖剣ステータスの中に調整値を入れるのもありかもしれない*/
    [SerializeField] public Vector2 m_posOffset;
    [SerializeField] public Vector2 m_sizeOffset;

    [SerializeField] public float m_itemFallSize;

    /*シンボルID*/
    public ID_TEXTURE m_texId;
    public enum ID_TEXTURE
    {
        ID_TEXTURE_NORMAL = 0,  //標準
        ID_TEXTURE_YELLOW,      //黄色
        ID_TEXTURE_DARK,        //暗い
        ID_TEXTURE_DEEP_GREEN,  //深い緑色
        ID_TEXTURE_NONE,
    }
    
    public SwordStone m_swordStone { get; private set; }

    //島情報
    public IslandInfo m_islandInfo { get; set; }

    // Use this for initialization
    void Awake()
    {
        
    }
    private void Start()
    {
        
    }

    /// <summary>
    /// 聖剣刺す岩を作成する
    /// </summary>
    public void CreateSwordStone()
    {
        StartCoroutine(CreateSwordStoneCol());
    }
    /// <summary>
    /// Polls IsResLoaded once per frame until resources are ready. It stops with a log message if
    /// the prefab is missing, so m_swordStone stays null in that case.
    /// </summary>
    public IEnumerator CreateSwordStoneCol()
    {
        while (!GameCommonManager.GetInstance().m_resManager.IsResLoaded())
        {
            yield return null;
        }

        GameObject resObj = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>("Prefab/Island/SwordStone");
        if (null == resObj)
        {
            Debug.Log("聖剣刺す岩のリソース読めなかった");
            yield break;
        }

        // Y is taken from GameUtility.GetUptoDownPos at the center mark plus 1.0; X and Z come
        // from the mark itself.
        float posY = GameUtility.GetUptoDownPos(m_centerMarkObj.transform.position) + 1.0f;
        Vector3 pos = new Vector3(m_centerMarkObj.transform.position.x, posY, m_centerMarkObj.transform.position.z);


        GameObject swordStone = Instantiate(resObj);
        swordStone.GetComponent<SwordStone>().m_island = this;
        m_swordStone = swordStone.GetComponent<SwordStone>();
        swordStone.transform.parent = transform;
        swordStone.transform.position = pos;
        // After this one-frame yield, the new SwordStone's Start has run before SetSword. A sword
        // is loaded only when m_islandInfo.m_holySword has a positive m_holyResID, so m_islandInfo
        // and its m_holySword must be non-null here.
        yield return null;
        //剣情報があれば読み込む
        if (0 < m_islandInfo.m_holySword.m_holyResID)
        {
            m_swordStone.SetSword(m_islandInfo.m_holySword);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public Vector3 GetPosition()
    {
        return m_centerMarkObj.transform.position;
    }

    public GameObject GetCenterObj()
    {
        return m_centerMarkObj;
    }

    /// <summary>
    /// 該当位置が、この島に存在するかどうか
    /// </summary>
    /// <param name="_pos"></param>
    /// <returns></returns>
    public bool IsInLand(Vector3 _pos)
    {
        // 内径距離 > (自分の島の位置とターゲットポイントの距離) を満たしているかどうか
        float distance = (m_centerMarkObj.transform.position - _pos).sqrMagnitude;
        // Compares the squared distance from the center mark to _pos directly with
        // m_innterDistance, which is not squared.
        if (distance < m_innterDistance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 聖剣刺す岩が近くにあるかどうか
    /// </summary>
    /// <returns></returns>
    public int IsNearSwordStone()
    {
        //剣取ってたり、ちかくに剣がなかったら何もしない
        if (null == m_swordStone)
        {
            return (int)SwordStone.NEAR_SWORD_STATE.NONE;
        }
        // Measures from the stone's m_defaultSwordPos, not from its current transform, and returns
        // the state cast to int.
        float distance = (m_swordStone.m_defaultSwordPos -
            GameCommonManager.GetInstance().GetPlayer().transform.position).sqrMagnitude;

        // Squared thresholds 20 and 100 are distances of about 4.47 and 10 units. A player 3 units
        // away gives 9, which is IN; 8 units gives 64, which is NEAR.
        if (distance < 20.0f)
        {
            return (int)SwordStone.NEAR_SWORD_STATE.IN;
        }
        else if (distance < 100.0f)
        {
            return (int)SwordStone.NEAR_SWORD_STATE.NEAR;
        }

        return (int)SwordStone.NEAR_SWORD_STATE.FAR;
    }

    /// <summary>
    /// 島の中心が近くにあるかどうか
    /// </summary>
    /// <returns></returns>
    public int IsNearCenterObject()
    {
        // Returns 3 without a center mark; otherwise it returns 2, 1 or 0 as the squared distance
        // passes 50 and 150. For example, a squared distance of 100 gives 1.
        if (null == m_centerMarkObj)
        {
            return 3;
        }
        float distance = (m_centerMarkObj.transform.position -
            GameCommonManager.GetInstance().GetPlayer().transform.position).sqrMagnitude;

        if (distance < 50.0f)
        {
            return 2;
        }
        else if (distance < 150.0f)
        {
            return 1;
        }

        return 0;
    }
}
