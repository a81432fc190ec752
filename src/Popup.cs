using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

/// <summary>
/// 汎用ポップアップ
/// Used by the popup prefabs and by the popups placed in the scene. A scene popup is only hidden
/// when it closes, so it can be shown again with SetActive(true) and keeps its actions.
/// </summary>
public class Popup : MonoBehaviour
{
	private const float TIME_POP = 0.15f;

	[SerializeField]
	public Text m_titleText;
	[SerializeField]
	public Text m_messageText;
	[SerializeField]
	public Button m_buttonA;			//OK・はい
	[SerializeField]
	public Button m_buttonB;			//キャンセル・いいえ

	/// <summary> ConstPosManagerの地点id（-1なら使っていない） </summary>
	// Close leaves the slot alone: ConstPosManager frees it when the popup's time is up.
	public int m_posID = -1;

	private UnityAction m_eventA;
	private UnityAction m_eventB;
	private bool m_isOneBtn;
	private bool m_isDestroy;
	private GameCommonManager.ID_BLOCK_BG m_bgID = GameCommonManager.ID_BLOCK_BG.NONE;
	private Vector3 m_defaultScale = Vector3.one;
	private Sequence m_lifeSequence;

	/// <summary>
	/// _offset delays the appearance and _time (when above 0) closes the popup that many seconds
	/// after it appeared. A popup that closes by itself is always destroyed; otherwise _isDestroy
	/// chooses between destroying and hiding.
	/// </summary>
	public void ShowPopup(string _str, string _title, UnityAction _eventA, UnityAction _eventB = null, bool _isOneBtn = false,
		float _time = 0f, float _offset = 0f, int _posID = -1, Vector3? _position = null, bool _isDestroy = false)
	{
		m_eventA = _eventA;
		m_eventB = _eventB;
		m_isOneBtn = _isOneBtn;
		m_isDestroy = _isDestroy || 0f < _time;
		m_posID = _posID;

		if (null != m_messageText)
		{
			m_messageText.text = null == _str ? string.Empty : _str;
		}
		if (null != m_titleText)
		{
			m_titleText.text = null == _title ? string.Empty : _title;
		}

		if (null != m_buttonA)
		{
			m_buttonA.onClick.RemoveListener(OnClick_A);
			m_buttonA.onClick.AddListener(OnClick_A);
			m_buttonA.gameObject.SetActive(true);
		}
		if (null != m_buttonB)
		{
			m_buttonB.onClick.RemoveListener(OnClick_B);
			m_buttonB.onClick.AddListener(OnClick_B);
			m_buttonB.gameObject.SetActive(!_isOneBtn);
		}

		if (_position.HasValue)
		{
			transform.localPosition = _position.Value;
		}

		if (null != m_lifeSequence)
		{
			m_lifeSequence.Kill();
		}
		else
		{
			m_defaultScale = transform.localScale;
		}

		gameObject.SetActive(true);

		//ぽよんと出して、時間指定があれば閉じる
		transform.localScale = Vector3.zero;
		m_lifeSequence = DOTween.Sequence();
		m_lifeSequence.AppendInterval(_offset);
		m_lifeSequence.Append(transform.DOScale(m_defaultScale, TIME_POP).SetEase(Ease.OutBack));
		if (0f < _time)
		{
			m_lifeSequence.AppendInterval(Mathf.Max(0f, _time - TIME_POP));
			m_lifeSequence.AppendCallback(Close);
		}
	}

	/// <summary>
	/// Shows the given block BG behind the popup until it closes. NONE shows nothing.
	/// </summary>
	public void SetBG(GameCommonManager.ID_BLOCK_BG _id)
	{
		CloseBG();
		m_bgID = _id;
		if (GameCommonManager.ID_BLOCK_BG.NONE != _id)
		{
			GameUtility.ShowBlackBG(_id);
		}
	}

	/// <summary>
	/// With one button, it stands for both answers, so both actions run.
	/// </summary>
	public void OnClick_A()
	{
		UnityAction eventA = m_eventA;
		UnityAction eventB = m_isOneBtn ? m_eventB : null;
		Close();
		if (null != eventA)
		{
			eventA.Invoke();
		}
		if (null != eventB)
		{
			eventB.Invoke();
		}
	}

	public void OnClick_B()
	{
		UnityAction eventB = m_eventB;
		Close();
		if (null != eventB)
		{
			eventB.Invoke();
		}
	}

	public void Close()
	{
		if (null != m_lifeSequence)
		{
			m_lifeSequence.Kill();
			m_lifeSequence = null;
		}
		transform.localScale = m_defaultScale;

		CloseBG();

		if (m_isDestroy)
		{
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	private void CloseBG()
	{
		if (GameCommonManager.ID_BLOCK_BG.NONE == m_bgID)
		{
			return;
		}
		GameUtility.CloseBlackBG(m_bgID);
		m_bgID = GameCommonManager.ID_BLOCK_BG.NONE;
	}

	void OnDestroy()
	{
		if (null != m_lifeSequence)
		{
			m_lifeSequence.Kill();
			m_lifeSequence = null;
		}

		// Destroyed from outside (DestroyAllPopup, HomeManager.ExitHome): the BG goes with it.
		if (GameCommonManager.ID_BLOCK_BG.NONE != m_bgID && null != GameCommonManager.GetInstance())
		{
			CloseBG();
		}
	}
}
