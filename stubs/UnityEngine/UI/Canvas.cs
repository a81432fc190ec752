// Stand-in for Unity's Canvas, CanvasGroup and TextAnchor (namespace UnityEngine).
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperCenter = 1,
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] private Camera m_Camera;

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }
    }

    // Holds its alpha, which the host's screen reads to leave faded-out objects unseen.
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value; }
        }
    }
}
