/*
 * Shows one colour mark image with a count, tinting the count text in that colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorMarkInfo : MonoBehaviour
{
    [SerializeField]
    private Text m_colorText = null;
    [SerializeField]
    private GameObject[] m_colorMarkImg = new GameObject[(int)Weapon.COLOR.NUM];

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void ShowColorMark(Weapon.COLOR _color, int _num)
    {
        foreach (GameObject go  in m_colorMarkImg)
        {
            if(null == go)
            {
                continue;
            }
            go.SetActive(false);
        }

        // A colour without an image also hides the count text, leaving every mark hidden.
        if (null == m_colorMarkImg[(int)_color])
        {
            m_colorText.gameObject.SetActive(false);
            return;
        }
        m_colorMarkImg[(int)_color].SetActive(true);
        m_colorText.gameObject.SetActive(true);

        m_colorText.text = _num.ToString();
        // COLOR_TEXT holds each colour as an RGB vector; the three-argument Color constructor
        // leaves alpha at 1.
        Vector3 col = Weapon.COLOR_TEXT[(int)_color];
        m_colorText.color = new Color(col.x, col.y, col.z);
    }
}
