using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 日付めくり
/// Rolls the day number like a counter: the old number goes up and out while the new one comes
/// up from below into its place.
/// </summary>
public class TextRoll : MonoBehaviour
{
	[SerializeField]
	private Text m_nowText;				//今の数字
	[SerializeField]
	private Text m_nextText;			//下から入ってくる数字
	[SerializeField]
	private float m_rollHeight = 60f;	//1コマの高さ

	private Vector3 m_basePos;
	private bool m_isSetBasePos = false;
	private Sequence m_sequence;

	public void Init()
	{
		if (null != m_sequence)
		{
			m_sequence.Kill();
			m_sequence = null;
		}

		if (!m_isSetBasePos)
		{
			m_basePos = m_nowText.transform.localPosition;
			m_isSetBasePos = true;
		}

		m_nowText.transform.localPosition = m_basePos;
		m_nowText.text = string.Empty;
		m_nextText.transform.localPosition = m_basePos - new Vector3(0f, m_rollHeight, 0f);
		m_nextText.text = string.Empty;
	}

	/// <summary>
	/// Rolls from the day before _day to _day over _time seconds.
	/// </summary>
	public void StartRoll(float _time, int _day)
	{
		Init();

		m_nowText.text = (_day - 1).ToString();
		m_nextText.text = _day.ToString();

		m_sequence = DOTween.Sequence();
		m_sequence.Append(m_nowText.transform.DOLocalMoveY(m_basePos.y + m_rollHeight, _time).SetEase(Ease.OutBack));
		m_sequence.Join(m_nextText.transform.DOLocalMoveY(m_basePos.y, _time).SetEase(Ease.OutBack));
		m_sequence.AppendCallback(() =>
		{
			// The new number takes the place of the old one, ready for the next roll.
			m_nowText.text = _day.ToString();
			m_nowText.transform.localPosition = m_basePos;
			m_nextText.text = string.Empty;
			m_nextText.transform.localPosition = m_basePos - new Vector3(0f, m_rollHeight, 0f);
			m_sequence = null;
		});
	}
}
