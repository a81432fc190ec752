using System.Collections.Generic;
using UnityEngine;

public class DontShowList : MonoBehaviour
{
	/// <summary>
	/// Holds the objects; this class does nothing with them itself.
	/// </summary>
	public List<GameObject> m_dontShowList;
	
	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
