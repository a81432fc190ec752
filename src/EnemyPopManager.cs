/*
 * Spawns enemies onto islands and registers each with the shared enemy manager. PopEnemyByRand
 * rolls a type from weights picked by m_monster_field_level, may switch it to TREX, places the
 * prefab on the island, tags it with the island ID and can pause it. PopAllEnemyCol and PopEnemy
 * raise the island's m_nowEnemyNum before each call to it. PopEnemyByPos spawns a chosen type at
 * an exact point instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EnemyPopManager : MonoBehaviour
{
    private float m_timeCnt;
    private float TIME_ENEMY_POP = 1.0f;
    /// <summary>
    /// Grows on each PopEnemy call and is taken modulo the island count, which gives a round-robin
    /// island order.
    /// </summary>
    private int popIdx;

    public int m_monster_field_level { get; set; }

    public void StartPop()
    {

    }

    /// <summary>
    /// Coroutine that fills each ANIMAL_ISLAND other than IslandID_11 up to m_maxEnemyNum, one
    /// spawn per frame. It adds to m_nowEnemyNum without resetting it first.
    /// </summary>
    public IEnumerator PopAllEnemyCol(bool _isPause = false)
    {
        var islands = GameCommonManager.GetInstance().m_islandManager.m_createIslandList;
        foreach(var island in islands)
        {
            if(island.m_islandInfo.m_islandType != IslandInfo.IslandType.ANIMAL_ISLAND)
            {
                continue;
            }

            if (island.m_islandInfo.m_islandType == IslandInfo.IslandType.APPLE_LAND || island.m_islandInfo.m_islandType == IslandInfo.IslandType.MONSTER_HOUSE)
            {
                continue;
            }

            if(island.m_islandInfo.m_isLandID == (int)IslandManager.IslandID.IslandID_11)
            {
                continue;
            }

            int enemyNum = island.m_islandInfo.m_maxEnemyNum;
            for (int i = 0; i < enemyNum; i++)
            {
                island.m_islandInfo.m_nowEnemyNum++;
                PopEnemyByRand(island, _isPause);
                yield return null;
            }
        }
       
    }

    public void PopEnemyByRand(Island _island, bool _isPause = false, Vector3? _pos = null)
    {
        EnemyAI.TYPE_ENEMY type;
        List<int> probList;
        // Each row holds one weight per enemy type and sums to 100. The picked index is cast to
        // TYPE_ENEMY, so position i is enum value i. At level 0 only types 1 and 2 appear, at 20
        // and 80 in 100. Levels above 5 or below 0 use the level 5 row.
        switch (m_monster_field_level)
        {
            case 0:
                probList = new List<int> { 0, 20, 80, 0, 0, 0, 0, 0 };
                break;
            case 1:
                probList = new List<int> { 30, 20, 50, 0, 0, 0, 0, 0 };
                break;
            case 2:
                probList = new List<int> { 30, 10, 40, 20, 0, 0, 0, 0 };
                break;
            case 3:
                probList = new List<int> { 30, 10, 30, 20, 10, 0, 0, 0 };
                break;
            case 4:
                probList = new List<int> { 25, 10, 25, 20, 10, 10, 0, 0 };
                break;
            case 5:
                probList = new List<int> { 20, 10, 25, 15, 10, 10, 10, 0 };
                break;
            default:
                probList = new List<int> { 20, 10, 25, 15, 10, 10, 10, 0 };
                break;
        }

        int enemyType = GameUtility.GetProbIdx(probList);
        type = (EnemyAI.TYPE_ENEMY)enemyType;


        // Integer Random.Range(0,100) gives 0 to 99, so > 95 passes only for 96 to 99. That is a 4
        // in 100 chance of TREX once the true ending is reached or, in DAYS_LIMIT mode, from day 7
        // on.
        if(EndingFlgManager.m_endTrueEnding)
        {
            if(UnityEngine.Random.Range(0,100) > 95)
            {
                type = EnemyAI.TYPE_ENEMY.TREX;
            }
        }
        else
        {
            if (GameCommonManager.s_gameMode == GameCommonManager.GAME_MODE.DAYS_LIMIT)
            {
                if (7 <= GameCommonManager.GetInstance().m_passDay)
                {
                    if (UnityEngine.Random.Range(0,100) > 95)
                    {
                        type = EnemyAI.TYPE_ENEMY.TREX;
                    }
                }
            }
        }
        

        var enemyInfo = EnemyAI.ENEMY_STRINFO_DIC[type];
        string resPath = enemyInfo.resPath;

        Vector3 pos = _island.GetPosition();
        float size = _island.m_itemFallSize;
        Vector3 popPos = new Vector3();

        // Without _pos, x and z fall in a square of side m_itemFallSize centred on the island plus
        // the field offset, and y is fixed at 5. For example size 10, island x 3 and offset 0 give
        // an x between -2 and 8.
        if(!_pos.HasValue)
        {
            popPos.x = size;
            popPos.x = UnityEngine.Random.Range(-popPos.x * 0.5f, popPos.x * 0.5f);
            popPos.x += (GameCommonManager.GetInstance().m_fieldOffset.x + pos.x);
            popPos.z = size;
            popPos.z = UnityEngine.Random.Range(-popPos.z * 0.5f, popPos.z * 0.5f);
            popPos.z += (GameCommonManager.GetInstance().m_fieldOffset.z + pos.z);
            popPos.y = 5.0f;
        }
        else
        {
            popPos = _pos.Value;
        }


        GameObject resPre = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>(resPath);
        GameObject go = Instantiate(resPre, popPos, Quaternion.identity);
        go.GetComponent<CharaStatus>().IslandID = _island.m_islandInfo.m_isLandID;
        EnemyAI enemyAI = go.GetComponent<EnemyAI>();

        if (_isPause)
        {
            enemyAI.Pause();
        }

        GameCommonManager.GetInstance().m_enemyManager.AddEnemy(enemyAI);
    }

    void PopEnemy()
    {
        if (!GameCommonManager.GetInstance().m_resManager.IsResLoaded())
        {
            return;
        }

        var islandManager = GameCommonManager.GetInstance().m_islandManager;
        // popIdx advances even when the chosen island is full, so the next call tries the next
        // island.
        var island = islandManager.m_createIslandList[popIdx++ % islandManager.m_createIslandList.Count];

        if (island.m_islandInfo.GetMaxEnemyNumWithPaddDay() <= island.m_islandInfo.m_nowEnemyNum)
        {
            return;
        }
        island.m_islandInfo.m_nowEnemyNum++;
        PopEnemyByRand(island);
    }

    /// <summary>
    /// The object is created 100 units above _pos, moved to _pos at zero scale and tweened to the
    /// prefab's scale over 0.4 seconds. The island ID is looked up from the position, and no
    /// m_nowEnemyNum is changed.
    /// </summary>
    public GameObject PopEnemyByPos(EnemyAI.TYPE_ENEMY _enemyType, Vector3 _pos)
    {
        var enemyInfo = EnemyAI.ENEMY_STRINFO_DIC[_enemyType];
        string resPath = enemyInfo.resPath;

        GameObject resPre = GameCommonManager.GetInstance().m_resManager.GetResource<GameObject>(resPath);
        GameObject go = Instantiate(resPre, new Vector3(_pos.x, _pos.y + 100.0f, _pos.z), Quaternion.identity);
        go.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        go.transform.position = _pos;

        go.transform.DOScale(resPre.transform.localScale, 0.4f);

        go.GetComponent<CharaStatus>().IslandID = GameCommonManager.GetInstance().m_islandManager.SearchInIslandID(_pos);
        GameCommonManager.GetInstance().m_enemyManager.AddEnemy(go.GetComponent<EnemyAI>());
        return go;
    }
}
