/*
 * Holds the plain data for one island: id, model type, level and experience, enemy and item
 * limits, master name and id, the held holy sword, and the last update time. The data can be
 * copied through a constructor. The sword's total score decays by one point per whole day elapsed
 * since m_updateTime, never dropping below 0. AddExp advances the island level from accumulated
 * experience.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class IslandInfo
{
    public int m_isLandID;

    //  0 動物
    //  1 アイテム
    //  2 モンハウ
    //  3 りんご
    //  4 ホーム
    public int m_modelType;

    //  島の経験値
    int m_exp;

    public bool m_isDoneSpecial;

    public enum IslandType
    {
        ANIMAL_ISLAND = 0,
        ITEM_IDLAND ,
        MONSTER_HOUSE,
        APPLE_LAND  ,

        HOME        ,
        NONE        ,
    }

    /// <summary>
    /// Copies every field and property of _src. m_holySword is assigned as the same reference.
    /// </summary>
    public IslandInfo(IslandInfo _src)
    {
        m_isLandID = _src.m_isLandID;
        m_modelType = _src.m_modelType;
        m_level = _src.m_level;
        m_exp = _src.m_exp;
        m_maxEnemyNum = _src.m_maxEnemyNum;
        m_nowEnemyNum = _src.m_nowEnemyNum;
        m_islandMasterName = _src.m_islandMasterName;
        m_islandMasterObjID = _src.m_islandMasterObjID;
        m_holySword = _src.m_holySword;
        m_updateTime = _src.m_updateTime;
        m_islandType = _src.m_islandType;
        m_itemMaxNum = _src.m_itemMaxNum;
        m_isDoneSpecial = _src.m_isDoneSpecial;
    }

    /// <summary>
    /// Defaults are five max enemies and a placeholder master name. m_updateTime starts null, so
    /// GetPassDays returns 0 until a time is set.
    /// </summary>
    public IslandInfo()
    {
        m_maxEnemyNum = 5;
        m_islandMasterName = "名無し";
    }
    //  島のレベル
    public int m_level
    {
        get; set;
    }

    //  過去の日数に合わせたレベルを返します
    /*デイズリミットで使用する*/
    public int GetIslandLevelWithPaddDay()  {
        return m_level;
    }

    //エネミー最大数
    public int m_maxEnemyNum
    {
        get;set;
    }

    //過去の日数に合わせた、最大エネミー数を返します
    /*デイズリミットで使用する*/
    public int GetMaxEnemyNumWithPaddDay()
    {
        return m_maxEnemyNum;
    }

    //余裕のあるエネミー数
    public int m_nowEnemyNum
    {
        get;set;
    }

    //島の支配者
    public string m_islandMasterName
    {
        get;set;
    }

    //島の支配者のオブジェクトID Enum.ToStringで取り出せるIDにしておきましょう
    public string m_islandMasterObjID
    {
        get; set;
    } 

    //聖剣刺す岩
    public Item m_holySword
    {
        get;
        set;
    }

    //前回の更新日時
    public string m_updateTime
    {
        get;set;
    }

    //島の状態
    public IslandType m_islandType
    {
        get;set;
    }

    //アイテム出現最大数
    public int m_itemMaxNum
    {
        get; set;
    }
    

    /// <summary>
    /// 聖剣のトータルスコアを渡し日数でマイナスしていきます
    /// </summary>
    public int GetTotalScoreWithPassDays() {
        // Subtracts elapsed days from the sword's total score and clamps the result at 0. For
        // example, score 10 after 3 days gives 7, and after 12 days gives 0.
        int value = m_holySword.GetTotalScore() - GetPassDays();
        if (value < 0) value = 0;
        return value;
    }


    /// <summary>
    /// 前回の更新からもらう日数
    /// </summary>
    public int GetPassDays()
    {
        // Null or empty gives 0 days. Any other text goes to DateTime.Parse, which throws
        // FormatException if it cannot be parsed.
        if ("" == m_updateTime || null == m_updateTime)
        {
            return 0;
        }
        DateTime now = System.DateTime.Now;
        DateTime update = System.DateTime.Parse(m_updateTime);
        TimeSpan pastTime = now - update;
        // TimeSpan.Days counts whole days only, truncated, so 1 day 23 hours gives 1.
        return pastTime.Days;
    }

    public int AddExp(int _addPoint)
    {
        m_exp += _addPoint;
        // The threshold grows by 40 per level. At level 2 it is 180, so 150 exp plus 50 gives
        // level 3 with 20 left. At most one level is gained per call, and any surplus stays in
        // m_exp.
        int endVal = 40 * m_level + 100;
        if (endVal <= m_exp)
        {
            m_level++;
            m_exp -= endVal;
        }
        return m_level;
    }
}
