/*
 * Loads one CSV table from Resources into static fields and returns cells by column name and data
 * row; LoadCSV must run before GetData.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class FileLoadManager : MonoBehaviour
{
    public static Dictionary<string, int> s_columnDic;
    public static string[,] s_table_data;

    /// <summary>
    /// Row 0 is the first line after the header. An unknown column is logged and gives an empty
    /// string.
    /// </summary>
    public static string GetData(string _columnName, int _idx)
    {
        if(!s_columnDic.ContainsKey(_columnName))
        {
            Debug.Log("カラム:" + _columnName + "はみつかりませんでした");
            return string.Empty;
        }

        int idx = s_columnDic[_columnName];

        return s_table_data[idx, _idx];
    }

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public static void LoadCSV()
    {
        TextAsset csv = Resources.Load("Table/test_table") as TextAsset;
        if (!csv)
        {
            return;
        }

        StringReader reader = new StringReader(csv.ToString());
        string str = reader.ReadToEnd();

        reader.Close();

        // For example a,b then 1,2 with a closing line break becomes a,b#1,2#. That splits into
        // the header and two data rows, the last one empty, so cell [0,1] is the empty string and
        // [1,1] stays null.
        str = str.Replace("\"", string.Empty);
        str = str.Replace("\r\n", "\n");
        str = str.Replace("\n", "#");
        str = str.Replace(",#", "#");
        var strList = str.Split('#');
        var column = strList[0].Split(',');
        s_columnDic = new Dictionary<string, int>();
        int columnIdx = 0;
        foreach (var columnStr in column)
        {
            // A repeated header name makes Add throw.
            s_columnDic.Add(columnStr, columnIdx++);
        }

        s_table_data = new string[column.Length, strList.Length-1];
        for (int strIdx = 1; strIdx < strList.Length; strIdx++)
        {
            var dataStrList = strList[strIdx].Split(',');
            for (int i = 0; i < dataStrList.Length; i++)
            {
                s_table_data[i, strIdx - 1] = dataStrList[i];
            }
        }

        Debug.Log(s_table_data);
    }
}
