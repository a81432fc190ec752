/*
 * Tracks open pits, each with the enemies caught in it, and resolves the pit closest to the
 * player. AddFallInfo registers a pit. CreateMeats finds the nearest pit via SearchNearPitfalls,
 * hits each enemy in it for 999 damage, then drops the entry and destroys the pit object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PitfallsManager : MonoBehaviour
{
    //穴の落とし穴
    public static float DIR_PIT_FALL_BUTTON = 5.0f;

    public class PitFallInfo
    {
        public GameObject hollObj;
        public List<EnemyAI> inHollEnemiesList = new List<EnemyAI>();

        public PitFallInfo(
            GameObject _hollInfo,
            List<EnemyAI> _enemies)
        {
            hollObj = _hollInfo;
            // The caller's list is stored by reference, replacing the default empty list.
            inHollEnemiesList = _enemies;
        }
    }
    private List<PitFallInfo> m_pitFallInfoList = new List<PitFallInfo>();

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void AddFallInfo(
        GameObject _obj,
        List<EnemyAI> _enemies)
    {
        m_pitFallInfoList.Add(new PitFallInfo(_obj, _enemies));
    }

    /// <summary>
    /// プレイヤーに一番近い落とし穴を取得する
    /// </summary>
    public PitFallInfo SearchNearPitfalls(out float _mostNearDir)
    {
        //距離が一番近いものを探索する
        _mostNearDir = float.MaxValue;
        // Distances are compared squared, and _mostNearDir receives that squared value. With no
        // pits it stays float.MaxValue and the result is null; on a tie the earlier pit wins.
        float dir = float.MaxValue;
        PitFallInfo ret = null;
        foreach (var pitfallInfo in m_pitFallInfoList)
        {
            var dirVec = GameCommonManager.GetInstance().GetPlayer().transform.position - pitfallInfo.hollObj.transform.position;
            var sqrMag = dirVec.sqrMagnitude;

            if (sqrMag >= dir)
            {
                continue;
            }

            dir = sqrMag;
            ret = pitfallInfo;
        }

        _mostNearDir = dir;
        return ret;
    }

    //肉ドロップ処理 敵の死亡処理に入る前に呼び出す必要があります
    public void CreateMeats()
    {
        CharaBase player = GameCommonManager.GetInstance().GetPlayer();
        float dirFromPlayer = 0.0f;
        var pitInfo = SearchNearPitfalls(out dirFromPlayer);

        //一番近い落とし穴が見つからなかったら
        if (null == pitInfo)
        {
            return;
        }

        foreach (var enemyAI in pitInfo.inHollEnemiesList)
        {
            enemyAI.m_myCharaBase.Damaged(player.gameObject, 999, null, false);
        }


        //処理し終えたら削除
        m_pitFallInfoList.Remove(pitInfo);

        // The entry is removed before the object is destroyed, so later searches no longer find
        // this pit.
        Destroy(pitInfo.hollObj);
    }
}
