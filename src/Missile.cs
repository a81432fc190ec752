/*
 * Holds a public damage value for an object and has no behaviour of its own.
 */
using UnityEngine;

public class Missile : MonoBehaviour {
	public int m_damage;
}
