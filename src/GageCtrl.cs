using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 横ゲージ（体力・スタミナ・疲労・敵HP）
/// The rate runs from 0 to 1 and is shown as the fill of m_gageImage.
/// </summary>
public class GageCtrl : MonoBehaviour
{
	private const float TIME_RED_FLASH = 0.3f;

	[SerializeField]
	private Image m_gageImage = null;			//中身
	[SerializeField]
	private Image m_redImage = null;			//赤点滅用

	private float m_rate = 1f;
	private Tween m_redFlashTween;

	void Awake()
	{
		m_gageImage.fillAmount = m_rate;
		// A gauge still inactive may have been told to blink already.
		if (null == m_redFlashTween)
		{
			m_redImage.gameObject.SetActive(false);
		}
	}

	public float GetGageRate()
	{
		return m_rate;
	}

	public void SetGageRate(float _rate)
	{
		m_rate = Mathf.Clamp01(_rate);
		m_gageImage.fillAmount = m_rate;
	}

	/// <summary>
	/// Returns the rate after the addition, clamped to 0..1.
	/// </summary>
	public float AddGageRate(float _addRate)
	{
		SetGageRate(m_rate + _addRate);
		return m_rate;
	}

	/// <summary>
	/// Blinks the red image until StopRedImageFlash. Calling it while blinking changes nothing.
	/// </summary>
	public void FlashRedImage()
	{
		if (null != m_redFlashTween)
		{
			return;
		}

		Color col = m_redImage.color;
		m_redImage.color = new Color(col.r, col.g, col.b, 0f);
		m_redImage.gameObject.SetActive(true);
		Sequence seq = DOTween.Sequence();
		seq.Append(DOTween.ToAlpha(() => m_redImage.color, color => m_redImage.color = color, 1f, TIME_RED_FLASH));
		seq.Append(DOTween.ToAlpha(() => m_redImage.color, color => m_redImage.color = color, 0f, TIME_RED_FLASH));
		seq.SetLoops(-1);
		m_redFlashTween = seq;
	}

	public void StopRedImageFlash()
	{
		if (null != m_redFlashTween)
		{
			m_redFlashTween.Kill();
			m_redFlashTween = null;
		}
		m_redImage.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		if (null != m_redFlashTween)
		{
			m_redFlashTween.Kill();
			m_redFlashTween = null;
		}
	}
}
