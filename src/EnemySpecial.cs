/*
 * Holds one enemy's attack presentation, set per prefab: the attack sound, an optional particle
 * with position and rotation offsets, and how hard the camera shakes.
 */
using UnityEngine;

/// <summary>
/// 敵ごとの攻撃演出の設定（プレハブで指定）
/// </summary>
public class EnemySpecial : MonoBehaviour
{
	[SerializeField]
	public AudioManager.ID_SE m_atkSE = AudioManager.ID_SE.ATK_SHORT;				//攻撃音
	[SerializeField]
	public EffectManager.PARTICLE m_attackParticleID = EffectManager.PARTICLE.NUM;	//攻撃エフェクト（NUMなら出さない）
	[SerializeField]
	public Vector3 m_posOffset;			//エフェクトの位置オフセット
	[SerializeField]
	public Vector3 m_rotateOffset;		//エフェクトの回転オフセット
	[SerializeField]
	public float m_shakeLevel;			//カメラの揺れの強さ
}
