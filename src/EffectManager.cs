/*
 * Spawns particle prefabs as visual effects and schedules their removal. A static per-type count
 * of live instances lets callers ask for at most one effect of a kind. Every static method reads
 * the prefabs from the particles array of the EffectManager held by GameCommonManager, not from
 * this component. Timed effects use a DOTween Sequence that waits, may shrink the object, then
 * destroys it and lowers the count; untimed ones lower the count from a coroutine once the object
 * is gone. A child material can also be blinked by a coroutine that a shared static flag stops.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class EffectManager : MonoBehaviour {
	/// <summary>
	/// Each value indexes both particles and m_refCnt. NUM is not an effect but the size of
	/// m_refCnt, so a new effect goes before it and needs a prefab at the same index.
	/// </summary>
	public enum PARTICLE{
		LEFT_SLASH,
		CLAW_ATTACK,
		BLUE_GURUGURU,
		GREEN_GROW,
		ORANGE_HIT,
		ENEMY_DEATH,
		MUSHROOM_MISC,
		HOLY_LIGHT,
		FIRE_WAVE,
		FIRE_ROTATE,
		KAN_HIT,
		HOLY_LIGHT_SIMPLE,
		LEFT_BLUE_SLASH,
		WHITE_HIT,
		HOLY_LIGHT_UPDOWN,
		HOLY_LIGHT_UPDOWN_GREEN_FAST,//キラキラ早い弱
		TORNADO,
		FIRE_BIRD,
		STAMP_EFFECT,
		ITEM_EFFECT_NORMAL,
		ITEM_EFFECT_RARE,
		NUM
	}

	/// <summary>
	/// Prefabs in PARTICLE order; playing an effect whose index is past the end of this array
	/// throws.
	/// </summary>
	public GameObject[] particles;

	/// <summary>
	/// Static, so the count is shared by all callers. It rises when an effect spawns and falls in
	/// the cleanup callback or coroutine, and a nonzero count is what blocks a unique request.
	/// </summary>
	private static int[] m_refCnt = new int[(int)PARTICLE.NUM];

	void Start () {
	
	}

	// エフェクト再生
	//dirVecは回転させたいベクトル
	//scaleVecはスケール
	//margineは誤差
	//_isSetChildはターゲットの子にするかどうか
	public static Sequence PlayEffectNew(GameObject _target, PARTICLE _effectType, Vector3? _margine = null, Vector3? _dirVec = null,bool _isSetChild = false,Vector3? _scaleVec = null,float _destroyTime = 0f,bool _isSmallEnd = false,bool _realTimeSmall = false,bool _isUniq = false){
		// With _isUniq, a request made while one of the type is still counted returns null and
		// spawns nothing, so callers must handle a null Sequence.
		if(_isUniq && 0 < m_refCnt[(int)_effectType]){
			return null;
		}
		m_refCnt[(int)_effectType]++;

		Vector3 margine = Vector3.zero;
		if(_margine != null){
			margine = (Vector3)_margine;
		}

		GameObject explObj = null;

		float destroyTime = 1.0f;
		// A zero or negative _destroyTime falls back to one second.
		destroyTime = (0f < _destroyTime) ? _destroyTime : destroyTime;
		explObj = Instantiate(GameCommonManager.GetInstance().m_effectManager.particles[(int)_effectType],_target.transform.position + margine,_target.transform.rotation);
		// Without _dirVec the prefab's own Euler angles replace the target rotation passed to
		// Instantiate, so the target's facing never carries over.
		if(_dirVec == null){
			explObj.transform.eulerAngles = GameCommonManager.GetInstance().m_effectManager.particles[(int)_effectType].transform.eulerAngles;
		}else{
			explObj.transform.eulerAngles = (Vector3)_dirVec;
		}
		if (null == _scaleVec) {
			_scaleVec = new Vector3(1f, 1f, 1f);
		}
		// Multiplies the prefab scale per axis: a prefab at (2,2,2) with _scaleVec (1.5,1,1) ends
		// at (3,2,2).
		explObj.transform.localScale = new Vector3 (explObj.transform.localScale.x * _scaleVec.Value.x, explObj.transform.localScale.y * _scaleVec.Value.y, explObj.transform.localScale.z * _scaleVec.Value.z);
		if(_isSetChild){
			explObj.transform.parent = _target.transform;
		}

		Sequence seq = DOTween.Sequence ();
		// There are three endings: wait then destroy; shrink over the whole lifetime; or hold
		// until 0.2 s before the end and shrink for the last 0.2 s. For example, destroyTime 3
		// waits 2.8 s and then shrinks for 0.2 s.
		if (!_isSmallEnd) {
			seq.AppendInterval(destroyTime);
			seq.AppendCallback(() =>
				{
					Destroy(explObj);
					m_refCnt[(int)_effectType]--;
				});
		} else {
			if (_realTimeSmall) {
				seq.Append(explObj.transform.DOScale(0f, destroyTime));
				seq.AppendCallback(() =>
				{
					Destroy(explObj);
					m_refCnt[(int)_effectType]--;
				});
			} else {
				seq.AppendInterval(destroyTime - 0.2f);
				seq.Append(explObj.transform.DOScale(0f, 0.2f));
				seq.AppendCallback(() =>
				{
					Destroy(explObj,destroyTime);
					m_refCnt[(int)_effectType]--;
				});
			}
		}

		// The Sequence plays on its own. Killing it before the final callback leaves both the
		// object and its count in place.
		return seq;
	}

	/// <summary>
	/// Uses the same placement, rotation and scale rules as PlayEffectNew, but always parents the
	/// effect to _parent. Returns the ParticleSystem on the spawned root, or null if the root has
	/// none.
	/// </summary>
	public static ParticleSystem PlayEffectNoneTime(GameObject _parent, PARTICLE _effectType, Vector3? _margine = null, Vector3? _dirVec = null, Vector3? _scaleVec = null,bool _isUniq = false){
		if(_isUniq && 0 < m_refCnt[(int)_effectType]){
			return null;
		}
		// The returned object has no timed cleanup; the count drops when it is destroyed.
		m_refCnt[(int)_effectType]++;

		Vector3 margine = Vector3.zero;
		if(_margine != null){
			margine = (Vector3)_margine;
		}

		GameObject explObj = null;
		explObj = Instantiate(GameCommonManager.GetInstance().m_effectManager.particles[(int)_effectType],_parent.transform.position + margine,_parent.transform.rotation);
		if(_dirVec == null){
			explObj.transform.eulerAngles = GameCommonManager.GetInstance().m_effectManager.particles[(int)_effectType].transform.eulerAngles;
		}else{
			explObj.transform.eulerAngles = (Vector3)_dirVec;
		}
		if (null == _scaleVec) {
			_scaleVec = new Vector3(1f, 1f, 1f);
		}
		explObj.transform.localScale = new Vector3 (explObj.transform.localScale.x * _scaleVec.Value.x, explObj.transform.localScale.y * _scaleVec.Value.y, explObj.transform.localScale.z * _scaleVec.Value.z);
		explObj.transform.parent = _parent.transform;
		// The watcher runs on GameCommonManager, so it does not stop with the effect. Destroying
		// _parent also destroys this child and ends the wait.
		GameCommonManager.GetInstance().StartCoroutine(ReleaseOnDestroy(explObj, _effectType));

		return explObj.GetComponent<ParticleSystem> ();
	}

	static IEnumerator ReleaseOnDestroy(GameObject _obj, PARTICLE _effectType)
	{
		// Unity's overloaded null check becomes true once the object is destroyed; the condition
		// is checked once per frame.
		yield return new WaitUntil(() => _obj == null);
		m_refCnt[(int)_effectType]--;
	}

	// エフェクト再生
	//startPosは始点
	//scaleはスケール
	//scaleTimeは拡大時間
	//_destroyTime削除までの時間（初拡大時間も足される）
	public static void PlayEffectNewScale(Vector3 _startPos, PARTICLE _effectType,Vector3 _startScale,Vector3 _endScale,float _scaleTime,float _destroyTime = 0f){
		// Unlike the other methods this one is always unique: while any instance of the type is
		// counted, the call does nothing.
		if(0 < m_refCnt[(int)_effectType]){
			return;
		}
		m_refCnt[(int)_effectType]++;

		GameObject explObj = null;

		float destroyTime = 1f;
		destroyTime = (0f < _destroyTime) ? _destroyTime : destroyTime;
		// Spawned with the prefab rotation, then moved to _startPos and set to _startScale, which
		// replaces the prefab's own scale.
		explObj = Instantiate(GameCommonManager.GetInstance().m_effectManager.particles[(int)_effectType]);
		explObj.transform.eulerAngles = GameCommonManager.GetInstance().m_effectManager.particles[(int)_effectType].transform.eulerAngles;
		explObj.transform.localScale = _startScale;
		explObj.transform.position = _startPos;

		Sequence seq = DOTween.Sequence ();
		seq.Append (explObj.transform.DOScale (_endScale, _scaleTime));
		// The lifetime counts from spawn. destroyTime 2 with _scaleTime 0.5 grows for 0.5 s and
		// waits 1.5 s; a _scaleTime of 3 leaves no wait, so the object lives 3 s.
		float waitTime = ((0f < destroyTime -_scaleTime) ? destroyTime -_scaleTime : 0f);
		seq.AppendInterval(waitTime);
		seq.AppendCallback(() =>
		{
			Destroy(explObj);
			m_refCnt[(int)_effectType]--;
		});
	}

	/// <summary>
	/// Not counted in m_refCnt and never destroyed here, so unique requests do not see it and the
	/// caller must destroy the returned object. _scale multiplies the prefab scale evenly on all
	/// axes.
	/// </summary>
	public static GameObject PlayEffectNew_loop(GameObject _target, PARTICLE _effectType, Vector3? _margine = null, bool _isSetChild = false,float _scale = 1.0f){
		Vector3 margine = Vector3.zero;
		if(_margine != null){
			margine = (Vector3)_margine;
		}

		GameObject explObj = null;
		explObj = Instantiate(GameCommonManager.GetInstance().m_effectManager.particles[(int)_effectType],_target.transform.position + margine,_target.transform.rotation);
		explObj.transform.eulerAngles = GameCommonManager.GetInstance().m_effectManager.particles[(int)_effectType].transform.eulerAngles;
		explObj.transform.localScale *= _scale;
		if(_isSetChild){
			explObj.transform.parent = _target.transform;
		}
		return explObj;
	}

	//移動する系のエフェクト
	public static void PlayEffectMove(Vector3 _fromPos,Vector3 _toPos,GameObject _target, PARTICLE _effectType, float _time, float _destroyTime = 0f,float _scale = 1f, Vector3? _margine = null,bool _isSetChild = false){
		// Spawns at _fromPos plus the offset with the target's rotation and moves linearly to
		// _toPos plus the same offset over _time. Not counted in m_refCnt.
		Vector3 margine = Vector3.zero;
		if(_margine != null){
			margine = (Vector3)_margine;
		}

		GameObject explObj = null;

		float destroyTime = 1.0f;
		destroyTime = (0f < _destroyTime) ? _destroyTime : destroyTime;
		explObj = Instantiate(GameCommonManager.GetInstance().m_effectManager.particles[(int)_effectType],_fromPos + margine,_target.transform.rotation);
		explObj.transform.localScale *= _scale;
		explObj.transform.DOMove (_toPos + margine,_time).SetEase(Ease.Linear);
		if (_isSetChild) {
			Sequence seq = DOTween.Sequence ();
			seq.AppendInterval (_time);
			seq.AppendCallback (() => {
				// Parents to the target only after the move ends, then zeroes the local rotation;
				// an effect destroyed before then is left alone.
				if (!explObj) return;
				explObj.transform.parent = _target.transform;
				explObj.transform.localEulerAngles = Vector3.zero;
			});
		}

		// Destruction is timed from spawn and does not depend on the move: with _time 2 and the
		// default one second, the effect is gone before it arrives.
		Destroy(explObj,destroyTime);
	}

	/// <summary>
	/// s_stopCol is one flag for all blinks. Starting a blink clears it, and stopFlashObject sets
	/// it, which ends every running blink at its next cycle.
	/// </summary>
	public static void flashObjct(MonoBehaviour i_behaviour,GameObject _obj,int _num = 3,float _margine = 0.1f,Color? _col = null){
		s_stopCol = false;
		i_behaviour.StartCoroutine(BlinkerCoroutine(_obj,_num,_margine,_col));
	}
	public static void stopFlashObject(MonoBehaviour i_behaviour){
		s_stopCol = true;
	}

	static IEnumerator BlinkerCoroutine(GameObject _obj,int _num = 3,float _margine=0.1f,Color? _col = null)
	{
		Material mat = null;
		// Only direct children are searched, and the last one that has a renderer, a material and
		// a main texture wins. The object's own renderer is not used, and if no child qualifies
		// nothing blinks.
		foreach(Transform t in _obj.transform){
			Renderer rend = t.GetComponent<Renderer> ();

			if(!rend){
				continue;
			}
			if(!rend.material){
				continue;
			}
			// A child whose material has no main texture is skipped.
			if(!rend.material.mainTexture){
				continue;
			}

			mat = rend.material;

		}

		if (mat) {
			for (int i = 0; i < _num; ++i) {
				if(s_stopCol){
					yield break;
				}

				// The default tint is a pinkish red at 0.7 alpha. Each cycle lasts twice _margine,
				// so the defaults blink 3 times over 0.6 s.
				Color col = (!_col.HasValue)?new Color(0.8f, 0.5f, 0.5f,0.7f):_col.Value;
				mat.SetColor("_Color",col);
				yield return new WaitForSeconds (_margine);
				// Always restores pure white through _Color rather than the colour the material
				// had before.
				mat.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
				yield return new WaitForSeconds (_margine);
			}
		}
	}

	//回復エフェクト
	public static void PlayCureEffect(GameObject _target, PARTICLE _particleType){
		// Cure preset: 2 units below the target, rotated 270 degrees on X, scaled 1.5x, made a
		// child of the target, lasting three seconds and shrinking over the last 0.2 s.
		PlayEffectNew (_target, _particleType,new Vector3(0f, -2f, 0f),new Vector3(270f, 0f,0f),true,new Vector3(1.5f,1.5f,1.5f),3f,true);

		GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().GetMainCamera().transform.position,AudioManager.ID_SE.CURE,1.0f,0.5f);
	}

	private static bool s_stopCol = true;
}
