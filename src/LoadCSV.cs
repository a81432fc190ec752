/*
 * Parses a Resources text asset of comma-separated rows into ColumnInfo entries, each with a
 * level, a pattern and one text per language, and then answers lookups on them. Load fills
 * m_columnInfoList and afterwards m_textNum. SearchText, GetTextNum and GetSubIDTextList only read
 * those two, so they give empty results until Load has read an asset. Each Load call adds its rows
 * to the list.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class LoadCSV
{
    /// <summary>
    /// NUM is not a language: it is the count of the languages before it, and it sizes the
    /// per-language arrays.
    /// </summary>
    public enum LOCALIZE_TYPE
    {
        JAPANESE = 0,
        ENGLISH = 1,
        CHINESE = 2,
        //
        NUM = 3,
    }

    readonly int NUM_MEMBER = 5;

    public TextAsset m_csvFile; // CSVファイル

    // テキストメンバー
    public class ColumnInfo
    {
        public int level;
        public int pattern;
        public string[] text = new string[(int)LOCALIZE_TYPE.NUM];
    }
    public int[] m_textNum = new int[(int)LOCALIZE_TYPE.NUM];
    public List<ColumnInfo> m_columnInfoList = new List<ColumnInfo>();

    // 初期化
    void Start()
    {
    }

    public LoadCSV()
    {

    }
    public LoadCSV(string _path)
    {
        Load(_path);
    }
    public void Load(string _path)
    {
        //==============================================
        // 参照するCSVを読み込み
        //==============================================
        m_csvFile = Resources.Load(_path) as TextAsset;
        // A missing path or an asset that is not text gives null here, and Load returns with
        // nothing added.
        if (!m_csvFile)
        {
            return;
        }

        //==============================================
        // CSVファイル内のテキストを、textstring　にコピー
        //==============================================
        StringReader reader = new StringReader(m_csvFile.text);
        string textstring = reader.ReadToEnd();
        reader.Close();

        //==============================================
        // CSVテキストをカンマで分ける
        //==============================================
        string[] fields = textstring.Split(',');
        //==============================================
        // 全ての行でループ
        //==============================================
        try
        {
            // Splitting on commas alone leaves each row's line break inside a field, so every row
            // must end with a comma. The break then lands at the front of the next group's level
            // field, where Replace removes it. Trace: "a,b,c,d,e,\n1,2,x,y,z," gives a..e, "\n1",
            // 2, x, y, z, "". Group 0 is the header and is skipped, group 5 parses level 1, and
            // the empty field at 10 ends the loop.
            for (int i = 0; i < fields.Length; i += NUM_MEMBER) //NUM_MEMBER個読み取っていく
            {
                 //==============================================
                 // ０行目はID名なので飛ばす
                 //==============================================
                { 
                    if (i == 0) continue;
                 }

                  //==============================================
                 // 情報
                 //==============================================

                ColumnInfo columnInfo = new ColumnInfo();

                string levelStr = fields[i].Replace("\n", string.Empty);
                // The empty field after the final comma ends parsing here.
                if (string.IsNullOrEmpty(levelStr)) break;
                // A non-numeric value throws, and so does a last group shorter than five fields.
                // The catch logs the error, keeps the rows added so far, and Debug.Break pauses
                // play in the editor.
                columnInfo.level = int.Parse(levelStr);

                string patternStr = fields[i + 1].Replace("\n", string.Empty);
                if (string.IsNullOrEmpty(patternStr)) break;
                columnInfo.pattern = int.Parse(patternStr);
                columnInfo.text[(int)LOCALIZE_TYPE.JAPANESE] = fields[i + 2];
                columnInfo.text[(int)LOCALIZE_TYPE.ENGLISH] = fields[i + 3];
                columnInfo.text[(int)LOCALIZE_TYPE.CHINESE] = fields[i + 4];
               
                // Each tag becomes that many line breaks. Replacing <BR> first leaves <BR2> to
                // <BR5> intact, since in those the R is not followed by >.
                for (int l = 0; l < columnInfo.text.Length; ++l)
                {
                    columnInfo.text[l] = columnInfo.text[l].Replace("<BR>", "\n");
                    columnInfo.text[l] = columnInfo.text[l].Replace("<BR2>", "\n\n");
                    columnInfo.text[l] = columnInfo.text[l].Replace("<BR3>", "\n\n\n");
                    columnInfo.text[l] = columnInfo.text[l].Replace("<BR4>", "\n\n\n\n");
                    columnInfo.text[l] = columnInfo.text[l].Replace("<BR5>", "\n\n\n\n\n");
                }

                m_columnInfoList.Add(columnInfo);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
            Debug.Break();
        }

        // パラメータの数をストア
        for (int l = 0; l < (int)LOCALIZE_TYPE.NUM; ++l)
        {
            // Counts the leading rows that have text in this language. Example: in rows 0 to 3, if
            // row 2 lacks Chinese, m_textNum[CHINESE] = 2, even if row 3 has Chinese text.
            m_textNum[l] = m_columnInfoList.Count;
            for (int i = 0; i < m_columnInfoList.Count; ++i)
            {
                if (string.IsNullOrEmpty(m_columnInfoList[i].text[l]))
                {
                    // ここからNullが続く
                    m_textNum[l] = i;
                    break;
                }
            }
        }
    }

    // テキスト検索
    public string SearchText(int _level, int _pattern, LOCALIZE_TYPE _lang = LOCALIZE_TYPE.JAPANESE)
    {
        ColumnInfo columnInfo = m_columnInfoList.Find(a => a.level == _level && a.pattern == _pattern);
        string text = columnInfo != null ? columnInfo.text[(int)_lang] : string.Empty;
        // The fallback order is the requested language, then English, then Japanese. A Japanese
        // request with empty Japanese returns the English text even if that is empty too, and no
        // matching row gives an empty string.
        if (string.IsNullOrEmpty(text) && _lang != LOCALIZE_TYPE.ENGLISH)
        {
            text = columnInfo != null ? columnInfo.text[(int)LOCALIZE_TYPE.ENGLISH] : string.Empty;
        }
        if (string.IsNullOrEmpty(text) && _lang != LOCALIZE_TYPE.JAPANESE)
        {
            text = columnInfo != null ? columnInfo.text[(int)LOCALIZE_TYPE.JAPANESE] : string.Empty;
        }
        return text;
    }

    public int GetTextNum(LOCALIZE_TYPE _lang)
    {
        return m_textNum[(int)_lang];
    }

    // サブIDから同じ仲間達を見つけてくる
    public List<string> GetSubIDTextList(LOCALIZE_TYPE _lang, int _subID)
    {
        int idx = (int)_lang;

        List<ColumnInfo> columnInfoList = m_columnInfoList.FindAll(a => a.pattern == _subID);
        // Rows keep file order, and empty texts come back as they are, with none of SearchText's
        // fallback.
        return columnInfoList.ConvertAll<string>(a => a.text[idx]);
    }
}
