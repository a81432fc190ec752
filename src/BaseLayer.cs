using UnityEngine;

public class BaseLayer : MonoBehaviour {
    public enum STATE_LAYER{
        NONE = 0,
        CANCEL,
		SHOW,
        DONE,
        START
	}
    public STATE_LAYER m_state {get; set;}

    // Use this for initialization
    void Start () {
        // Every layer begins at NONE, overwriting any state set before Start.
        m_state = STATE_LAYER.NONE;
    }

    // Update is called once per frame
    void Update () {

	}
}
