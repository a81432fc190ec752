/*
 * Fills one island's info panel. Setup writes the enemy level and count, weapon name and owner
 * name into texts, sets the "you" marker and picks the island picture through SetIslandTex. It
 * hides the weapon row and weapon image when either name is empty. Setup reads m_weaponInfo, so
 * that must be assigned before Setup is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class IslandUIInfo : MonoBehaviour
{
    public enum ISLAND_TEXTURE_ID
    {
        ISLAND_0,
        ISLAND_1,
        ISLAND_2,
        ISLAND_3,
        ISLAND_HOME,
        NONE,
        NUM,
    }

    [SerializeField]
    public Text m_enemyLevelText;

    [SerializeField]
    public Text m_enemyNumText;

    [SerializeField]
    public Text m_weaponName;
    
    [SerializeField]
    public Text m_islandMasterName;

    public Button m_button;

    [SerializeField]
    public GameObject m_youMark;
    [SerializeField]
    private GameObject[] m_islandTexArr;

    [SerializeField]
    public GameObject m_selectedMark;

    [SerializeField]
    private Image m_weaponImage;

    [SerializeField]
    public Text m_totalScoreText;

    public ISLAND_TEXTURE_ID m_islandTexID
    {
        get; private set;
    }

    public Item m_weaponInfo
    {
        get; set;
    }

    void Awake()
    {
        // NUM matches no picture, so the first SetIslandTex call with a real ID is not skipped by
        // its early return.
        m_islandTexID = ISLAND_TEXTURE_ID.NUM;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Setup(int _enemyLevel, int _enemyNum, string _weaponName, string _masterName, bool _isYou, ISLAND_TEXTURE_ID _islandTexID)
    {
        SetIslandTex(_islandTexID);
        m_enemyLevelText.text = _enemyLevel.ToString();
        m_enemyNumText.text = _enemyNum.ToString();
        m_weaponName.text = _weaponName;
        m_islandMasterName.text = _masterName + "の島";
        
        m_youMark.SetActive(_isYou);


        bool isNoOwner = string.IsNullOrEmpty(_weaponName) || string.IsNullOrEmpty(_masterName);
        // Toggles the text's parent so the whole weapon row hides, not just its text.
        m_weaponName.transform.parent.gameObject.SetActive(!isNoOwner);
        m_enemyLevelText.transform.parent.gameObject.SetActive(true);
        // A resource ID of zero or below leaves the current weapon image unchanged.
        if(0 < m_weaponInfo.m_holyResID)
        {
            GameUtility.UpdateHolyWeaponImage(m_weaponInfo.m_holyResID, m_weaponImage);
        }
        m_weaponImage.gameObject.SetActive(!isNoOwner);
        
    }

    public void SetIslandTex(ISLAND_TEXTURE_ID _id)
    {
        
        if(_id == m_islandTexID)
        {
            return;
        }
        
        m_islandTexID = _id;

        // Hides every picture first, so only the one matching the enum value's index stays
        // visible.
        foreach(var texture_obj in m_islandTexArr)
        {
            texture_obj.SetActive(false);        
        }

        m_islandTexArr[(int)_id].SetActive(true);
    }
}
