/*
 * Adds long-press detection to its GameObject. Awake attaches an EventTrigger with pointer-down
 * and pointer-up entries, and Update adds up the held time while the pointer is down. Once that
 * time exceeds the threshold set by SetLongTapEvent, the callback fires once and the state resets,
 * so a new press is needed to fire it again.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CustomButtonEx : MonoBehaviour
{
    bool m_isDown = false;
    float m_downTime = 0.0f;
    float TIME_SET_LONG_TAP = 1.0f;
    UnityAction m_callBackAction = null;

    private void Awake()
    {
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();

        // ボタン押し.
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((data) => { OnButtonDown(); });
        trigger.triggers.Add(entry);

        // ボタン離し.
        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry2.eventID = EventTriggerType.PointerUp;
        entry2.callback.AddListener((data) => { OnButtonUp(); });
        trigger.triggers.Add(entry2);
    }

    // 指定時間ボタン押下イベント.
    public void SetLongTapEvent(UnityAction _event,float _tapTime = 1.0f)
    {
        m_callBackAction = _event;
        TIME_SET_LONG_TAP = _tapTime;
    }

    // ボタン押し.
    private void OnButtonDown()
    {
        Debug.Log("button down");
        m_isDown = true;
    }

    // ボタン離し.
    private void OnButtonUp()
    {
        Debug.Log("button up");
        m_isDown = false;
        // Releasing early discards the accumulated time, so short presses never add up.
        m_downTime = 0.0f;
    }
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		if( false == m_isDown )
        {
            return;
        }

        m_downTime += Time.deltaTime;

        // The check is strictly greater: with the default 1.0 s, the callback fires on the first
        // frame past 1.0 s. SetLongTapEvent must have been called first, or there is no callback
        // to invoke.
        if ( TIME_SET_LONG_TAP < m_downTime )
        {
            m_callBackAction();
            m_isDown = false;
            m_downTime = 0.0f;
        }
    }
}
