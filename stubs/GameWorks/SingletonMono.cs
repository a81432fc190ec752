// Stand-in for com.norriria.gameworks' SingletonMono<T>: Instance is the live component of type T, found in the scene or created on first use.
using UnityEngine;

namespace com.norriria.gameworks
{
    public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null, so a rebuilt scene gets the new one.
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<T>();
                    if (s_instance == null)
                    {
                        s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return s_instance;
            }
        }
    }
}
