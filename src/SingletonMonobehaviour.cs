/*
 * Finds the scene's T on first access and initializes it once. Awake is sealed and logs an error
 * for any extra instance without removing it.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviourWithInit
	where T : MonoBehaviourWithInit
{
	//インスタンス
	private static T _instance;

	//単一アクセサ
	public static T Instance
	{
	    get
	    {
	        if (_instance == null)
	        {
	            _instance = (T)FindObjectOfType(typeof(T));
	            if(_instance == null)
	            {
	                Debug.LogError(typeof(T) + " is nothing");
	            } else {
	                _instance.InitIfNeeded();
	            }
	        }
	        return _instance;
	    }
	}

	protected sealed override void Awake () {
		// Reading Instance here may run the scene search and InitIfNeeded if no instance is cached
		// yet.
		if(this == Instance){
			return;
		}
		Debug.LogError(typeof(T) + " is duplicated");
		return;
	}
}
