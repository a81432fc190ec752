// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, event data and EventTrigger.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    // Base of the UI components, like Unity's.
    public abstract class UIBehaviour : MonoBehaviour
    {
        // True when the component is enabled and its object active in the hierarchy.
        public bool IsActive()
        {
            return this != null && isActiveAndEnabled;
        }
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        // Screen position of the pointer, in pixels.
        public Vector2 position { get; set; }

        public PointerEventData(Vector2 position) { this.position = position; }
    }

    public enum EventTriggerType
    {
        PointerDown = 2,
        PointerUp = 3,
        Drag = 5,
    }

    // Calls the entries registered for an event type. The host raises events with HostRaise,
    // standing in for the event system.
    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get { return m_Delegates ??= new List<Entry>(); }
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            var list = triggers;
            for (int i = 0, imax = list.Count; i < imax && i < list.Count; ++i)
            {
                var entry = list[i];
                if (entry != null && entry.eventID == id && entry.callback != null)
                    entry.callback.Invoke(eventData);
            }
        }

        // Host API: raise an event on this trigger as the event system would. Does nothing (and
        // returns false) when the component is disabled or its object inactive, as in Unity.
        public bool HostRaise(EventTriggerType type, PointerEventData data)
        {
            if (this == null || !isActiveAndEnabled) return false;
            Execute(type, data);
            return true;
        }
    }
}
