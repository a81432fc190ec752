/*
 * Passes each collider that stays inside this trigger to GameCommonManager.AlphaObject.
 */
using UnityEngine;

public class CanvasCollisionAlpha : MonoBehaviour
{

	void Start ()
	{
	
	}
	

	void Update ()
	{
	
	}

    void OnTriggerStay(Collider other)
    {
        GameCommonManager.GetInstance().AlphaObject(other.gameObject);
    }
}
