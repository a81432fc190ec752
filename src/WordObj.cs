using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// ワード作成画面の単語1つ
/// While loose, its text breathes (m_sequence); WordCreateLayer pauses that and lights the red
/// image while the word sits in a slot.
/// </summary>
public class WordObj : MonoBehaviour
{
	[SerializeField]
	public Text m_wordText;
	[SerializeField]
	public EventTrigger m_eventTrigger;
	[SerializeField]
	public GameObject m_redImage;		//スロットにはまっている印

	public Sequence m_sequence { get; private set; }

	void Awake()
	{
		m_redImage.SetActive(false);

		// The text child breathes rather than the root, so the layer can move and scale the root
		// freely.
		Vector3 defaultScale = m_wordText.transform.localScale;
		float time = Random.Range(0.8f, 1.2f);
		m_sequence = DOTween.Sequence();
		m_sequence.Append(m_wordText.transform.DOScale(defaultScale * 1.08f, time).SetEase(Ease.Linear));
		m_sequence.Append(m_wordText.transform.DOScale(defaultScale, time).SetEase(Ease.Linear));
		m_sequence.SetLoops(-1);
	}

	void OnDestroy()
	{
		if (null != m_sequence)
		{
			m_sequence.Kill();
		}
	}
}
