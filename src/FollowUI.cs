/*
 * Keeps a UI element over a world-space target. UpdateLocal projects the target position plus an
 * offset to screen space, then scales it into the canvas's centred local coordinates, either
 * snapping there or easing toward it. Nothing moves unless a caller runs UpdateLocal, after
 * SetTarget and SetCanvas or serialized values have set things up.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowUI : MonoBehaviour
{
    [SerializeField]
    private GameObject m_target = null;
    [SerializeField]
    private RectTransform canvasRectTfm = null;

    public Text m_subRateText = null;

    public GameObject m_heartObj = null;

    RectTransform myRectTfm = null;

    [SerializeField]
    private Vector3 m_offset = Vector3.zero;
    private float m_rayRange = 100.0f;

    Vector3 setPos = Vector3.zero;

    // Use this for initialization
    void Start ()
    {
        myRectTfm = GetComponent<RectTransform>();
	}

    public void SetTarget( GameObject _obj )
    {
        m_target = _obj;
    }
    public void SetOffset( float _y )
    {
        m_offset = new Vector3(0.0f,_y,0.0f);
    }

    public void SetCanvas( Canvas _canvas )
    {
        canvasRectTfm = _canvas.GetComponent<RectTransform>();
    }

    public void SetDeactive()
    {
        // Parks the element far off-screen instead of deactivating it.
        transform.localPosition = new Vector3(3000.0f,3000.0f,0.0f);
    }

    public void UpdateLocal( bool _isSmooth )
    {
        if( null == m_target || null == myRectTfm)
        {
            return;
        }

        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, m_target.transform.position + m_offset);
         
        // Maps screen pixels around the centre to canvas units: on a 1920-wide screen with a
        // 1080-wide canvas, x = 1440 gives (1440 - 960) / 1920 * 1080 = 270.
        setPos.x = ((screenPos.x - (Screen.width / 2)) / Screen.width) * canvasRectTfm.sizeDelta.x;
        setPos.y = ((screenPos.y - (Screen.height / 2)) / Screen.height) * canvasRectTfm.sizeDelta.y;
         
        if ( _isSmooth)
        {
            // A factor of deltaTime * 8 covers about 13% of the remaining distance per frame at 60
            // fps.
            transform.localPosition = Vector3.Lerp(transform.localPosition, setPos,Time.deltaTime * 8.0f);
        }else
        {
            transform.localPosition = setPos;
        }
    }
}
