using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Arrow widget holding Inspector-assigned references to its item, monster and home icons and its
/// text label.
/// </summary>
public class IslandArrowUI : MonoBehaviour
{
    [SerializeField]
    public GameObject m_itemIcon;

    [SerializeField]
    public GameObject m_monsterIcon;

    [SerializeField]
    public Text m_text;

    [SerializeField]
    public GameObject m_homeIcon;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

}
