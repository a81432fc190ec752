/*
 * Turns a Button click into a short-lived pressed flag: each click sets it, and IsPressDown
 * reports true until Invoke clears it about 0.1 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomButton : MonoBehaviour
{
    Button m_thisButton = null;
    bool m_is_btn_down = false;

	// Use this for initialization
	void Start ()
    {
        m_thisButton = this.GetComponent<Button>();
        m_thisButton.onClick.AddListener(() => {

            m_is_btn_down = true;
            Invoke("ResetButtonState", 0.1f);
        });
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public bool IsPressDown()
    {
        return m_is_btn_down;
    }

    void ResetButtonState()
    {
        m_is_btn_down = false;
    }
}
