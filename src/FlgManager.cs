/*
 * Records one-shot flags by name in a static dictionary: InputFlg returns true the first time a
 * name is seen and false on every later call.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlgManager : MonoBehaviour
{
    static Dictionary<string, bool> s_commonFlg = new Dictionary<string, bool>();

    public static bool InputFlg(string _flgName)
    {
        if(s_commonFlg.ContainsKey(_flgName))
        {
            return false;
        }

        s_commonFlg.Add(_flgName, true);
        return true;
    }
}
