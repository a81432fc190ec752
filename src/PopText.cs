using UnityEngine;
using DG.Tweening;
using TMPro;

/// <summary>
/// 3D空間にぽんっと出て消える文字（ダメージ値・掛け声）
/// </summary>
public class PopText : MonoBehaviour
{
	public enum POPTEXT_TYPE
	{
		NORMAL,		//その場でぽんっ
		UP,			//上に昇りながら消える
	}

	private const float TIME_POP = 0.1f;
	private const float TIME_HIDE = 0.15f;
	private const float HEIGHT_UP = 2f;
	private const float RANGE_RAND = 0.8f;

	private TextMeshPro m_textMesh;
	private Sequence m_sequence;

	/// <summary>
	/// Pops the text in at _pos, keeps it _time seconds while its alpha goes to _endAlpha (rising
	/// for UP), then shrinks it away and destroys it. _rand scatters the position a little so
	/// texts on the same spot don't cover each other.
	/// </summary>
	public void Show(Vector3 _pos, float _time, POPTEXT_TYPE _type, bool _rand = true, Color? _color = null, float _endAlpha = 1f)
	{
		m_textMesh = GetComponent<TextMeshPro>();

		if (_rand)
		{
			_pos += new Vector3(Random.Range(-RANGE_RAND, RANGE_RAND), Random.Range(-RANGE_RAND, RANGE_RAND) * 0.5f, Random.Range(-RANGE_RAND, RANGE_RAND));
		}
		transform.position = _pos;

		//カメラの方を向ける
		Camera camera = Camera.main;
		if (null != camera)
		{
			transform.rotation = camera.transform.rotation;
		}

		if (_color.HasValue)
		{
			m_textMesh.color = _color.Value;
		}

		Vector3 defaultScale = transform.localScale;
		transform.localScale = Vector3.zero;

		m_sequence = DOTween.Sequence();
		m_sequence.Append(transform.DOScale(defaultScale, TIME_POP).SetEase(Ease.OutBack));
		if (POPTEXT_TYPE.UP == _type)
		{
			m_sequence.Append(transform.DOMoveY(_pos.y + HEIGHT_UP, _time).SetEase(Ease.OutQuad));
			m_sequence.Join(FadeTween(_endAlpha, _time));
		}
		else
		{
			m_sequence.Append(FadeTween(_endAlpha, _time));
		}
		m_sequence.Append(transform.DOScale(0f, TIME_HIDE));
		m_sequence.AppendCallback(() =>
		{
			m_sequence = null;
			Destroy(gameObject);
		});
	}

	private Tween FadeTween(float _endAlpha, float _time)
	{
		return DOTween.ToAlpha(
			() => m_textMesh.color,
			color => m_textMesh.color = color,
			_endAlpha,
			_time
		).SetEase(Ease.Linear);
	}

	void OnDestroy()
	{
		if (null != m_sequence)
		{
			m_sequence.Kill();
			m_sequence = null;
		}
	}
}
