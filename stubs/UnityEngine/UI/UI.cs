// Stand-in for Unity's UnityEngine.UI: the graphics, controls and layout components that the game uses.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private TextAnchor m_Alignment;

        // The shown string; null is stored as "", like Unity.
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1.0f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        // Kept within 0..1, like Unity.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        // What a tap on screen needs to reach this control: it is active, enabled and interactable.
        internal bool CanBeTapped()
        {
            // Only the control's own flag is checked here; Unity also blocks interaction when a
            // parent CanvasGroup has interactable set to false.
            return IsActive() && m_Interactable;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick ??= new ButtonClickedEvent(); }
        }

        // Host API: a tap on the button. Invokes onClick when the button is active, enabled and
        // interactable; returns whether it did.
        public bool HostClick()
        {
            if (!CanBeTapped()) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        // Setting a new value invokes onValueChanged; inside a group, turning on turns the others off.
        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set { SetToggleGroup(value, true); }
        }

        private void OnEnable()
        {
            SetToggleGroup(m_Group, false);
        }

        private void OnDisable()
        {
            SetToggleGroup(null, false);
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive())
            {
                // There is no allowSwitchOff in this stub, so a group acts like a Unity group with
                // allowSwitchOff false: the last toggle turned off goes back on.
                if (m_IsOn || !m_Group.AnyTogglesOn())
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) (onValueChanged ??= new ToggleEvent()).Invoke(m_IsOn);
        }

        // Host API: a tap on the toggle. Flips isOn when the toggle is active, enabled and
        // interactable; returns whether it did.
        public bool HostClick()
        {
            if (!CanBeTapped()) return false;
            isOn = !isOn;
            return true;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        private void OnEnable()
        {
            EnsureValidState();
        }

        private void Start()
        {
            EnsureValidState();
        }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var other in m_Toggles.ToArray())
            {
                if (other == toggle) continue;
                other.Set(false, sendCallback);
            }
        }

        internal bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t != null && t.isOn);
        }

        // One toggle must be on; with several on, only the first stays on.
        private void EnsureValidState()
        {
            var toggles = m_Toggles;
            if (!AnyTogglesOn() && toggles.Count != 0)
            {
                toggles[0].isOn = true;
                NotifyToggleOn(toggles[0]);
            }
            var on = toggles.FindAll(t => t != null && t.isOn);
            for (int i = 1; i < on.Count; i++) on[i].isOn = false;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        // Kept within 0..1; a change invokes onValueChanged.
        public float value
        {
            get { return m_Value; }
            set
            {
                // The range here is fixed at 0..1, whereas Unity clamps to minValue..maxValue and
                // rounds when wholeNumbers is set.
                float num = Mathf.Clamp01(value);
                if (m_Value == num) return;
                m_Value = num;
                onValueChanged.Invoke(num);
            }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged ??= new SliderEvent(); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }
    }

    /// <summary>
    /// This stub arranges nothing, unlike Unity's, which lays out its children in a grid of cells.
    /// </summary>
    public class GridLayoutGroup : UIBehaviour
    {
    }

    /// <summary>
    /// This stub only stores matchWidthOrHeight and scales nothing, unlike Unity's, which scales
    /// the canvas to the screen.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private float m_MatchWidthOrHeight = 0f;

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = value; }
        }
    }
}
