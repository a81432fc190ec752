/*
 * Lets the player edit a saved user name with the touch-screen keyboard. Init loads the name from
 * SaveLoad, and OnClick_editName clears the label and opens a keyboard limited to 11 characters.
 * While the keyboard is visible, Update copies the typed text into the label, the save data and
 * Network.s_userName on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputName : MonoBehaviour {
    
    public Text m_name = null;
    public GameObject m_editNameButton = null;
    TouchScreenKeyboard m_keyboard = null;
    bool m_openKeyBord = false;

    // Use this for initialization
    void Awake () {
    }

    public void Init()
    {
        m_name.text = SaveLoad.Load<string>(SaveLoad.SAVE_KEY.USER_NAME);
    }
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
        if (false== m_openKeyBord || null == m_keyboard)
        {
            return;
        }

        // Done, or closed by cancel or lost focus.
        if (m_keyboard.status != TouchScreenKeyboard.Status.Visible)
        {
            // If the keyboard closes with empty text, a name of "生存者" plus a random number from 0
            // to 1999999999 is saved instead; non-empty text was already saved while typing.
            if( string.Empty == m_keyboard.text)
            {
                m_name.text = "生存者" + UnityEngine.Random.Range(0, 2000000000);
                SaveLoad.Save<string>(SaveLoad.SAVE_KEY.USER_NAME, m_name.text);
                Network.s_userName = m_name.text;
            }
            m_openKeyBord = false;
            return;
        }
        else
        {
            if (m_keyboard != null)
            {
                m_name.text = m_keyboard.text;
                SaveLoad.Save<string>(SaveLoad.SAVE_KEY.USER_NAME,m_name.text);
                Network.s_userName = m_name.text;
            }
        }
    }

    public void OnClick_editName()
    {
        m_openKeyBord = true;
        m_name.text = string.Empty;
        m_keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
        m_keyboard.characterLimit = 11;
    }
}
