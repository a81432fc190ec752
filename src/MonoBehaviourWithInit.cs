/*
 * Gives subclasses an Init hook that InitIfNeeded runs at most once per instance.
 */
using UnityEngine;

public class MonoBehaviourWithInit : MonoBehaviour
{
	private bool _isInitialized;
	public void InitIfNeeded () {
		if (_isInitialized) return;
		Init();
		_isInitialized = true;
	}
	protected virtual void Init () {}
	protected virtual void Awake()
	{
	}
}
