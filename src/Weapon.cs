/*
 * Controls a sword object's attack collider and trail, and also holds static lookup tables that
 * map an integer sword id to a color and a shape, and map each color to a display vector and a
 * texture path. On Awake the component finds the first Collider on itself or its children and
 * switches both the collider and the trail off. Callers then turn them on, either at once with
 * SetColliderActive or after a delay through a DOTween sequence with SetColliderActiveDelay, and
 * turn them off again with SetColliderDeactive. The static tables are shared by every instance and
 * are indexed by the COLOR enum's integer value, so their order must follow that enum.
 */
using UnityEngine;
using DG.Tweening;

//---------------------------------------------------
//剣ゲームオブジェクトにアタッチする
//-----------------	----------------------------------
public class Weapon : MonoBehaviour
{
    //色ごとの表示色
    public static Vector3[] COLOR_TEXT = new Vector3[]
    {
        new Vector3(0f,0f,0f), //NONE
        new Vector3(0.5f, 0.5f, 0.5f),     //BLACK
        new Vector3(0.0f, 0.13f, 1.0f),   //BLUE
        new Vector3(0.0f, 1f, 0.2f),     //GREEN
        new Vector3(0.0f, 1f, 1f),   //LIGHT_BLUE
        new Vector3(0.8f,0f, 0.8f),    //PURPLE
        new Vector3(1f, 0.2f, 0.0f),      //RED
        new Vector3(1f, 0.8f, 0.0f),  //YELLOW
    };

    /// <summary>
    /// One texture path per COLOR, indexed the same way as COLOR_TEXT, so (int)COLOR.RED, which is
    /// 6, selects the red ore path; the NONE slot holds no path, so callers must not load a texture
    /// for NONE.
    /// </summary>
    public static string[] COLOR_TEXTURE = new string[]
    {
        string.Empty,
        "Texture/ore/ore_black01",  //BLACK
		"Texture/ore/ore_blue01",   //BLUE
		"Texture/ore/ore_green01",  //GREEN
		"Texture/ore/ore_lightblue01",  //LIGHT_BLUE
		"Texture/ore/ore_purple01", //PURPLE
		"Texture/ore/ore_red01",    //RED
		"Texture/ore/ore_yellow01", //YELLOW
	};

	/// <summary>
	/// The integer values run from NONE = 0 to YELLOW = 7 and are used directly as indexes into
	/// COLOR_TEXT and COLOR_TEXTURE, so inserting or reordering members shifts every lookup in both
	/// arrays.
	/// </summary>
	public enum COLOR
	{
		/// <summary>
		/// Slot 0 means the sword has no color; both color arrays keep a placeholder entry here so
		/// that the indexes of the real colors start at 1.
		/// </summary>
		NONE,
		BLACK,
		BLUE,
		GREEN,
		LIGHTBLUE,
		PURPLE,
		RED,
		YELLOW,
		/// <summary>
		/// NUM equals 8, the number of real members, which matches the length of both color arrays
		/// and can serve as a loop bound or a range check.
		/// </summary>
		NUM
	}

	public enum FORM
	{
		/// <summary>
		/// Value 0 means the sword has no special shape; most entries in m_swordInfoDic use it.
		/// </summary>
		NONE,    
		TOGETOGE,   //トゲトゲ
        FUTAMATA,//二股
        BIG,     //でかい
		THIN,    //細い
		CURVE,   //曲がっている
		SHARP,   //先が尖っている
		/// <summary>
		/// In the table below, SPECIAL appears only for keys 216 to 222.
		/// </summary>
		SPECIAL  //特殊
	};

	/// <summary>
	/// A plain value type pairing one color with one form, so reading it from the dictionary
	/// returns a copy and editing that copy leaves the table unchanged.
	/// </summary>
	public struct SwordInfo
	{
		public Weapon.COLOR color;
		public Weapon.FORM form;

		/// <summary>
		/// Both fields are assigned here because a struct constructor must set every field before
		/// it returns.
		/// </summary>
		public SwordInfo( Weapon.COLOR _col, Weapon.FORM _form)
		{
			color = _col;
			form = _form;
		}
	};
	
	/// <summary>
	/// Maps each sword id to its color and form, with keys running without gaps from 0 to 222 (223
	/// entries); for example, key 56 gives BLACK with TOGETOGE. Because it is a SortedDictionary,
	/// enumeration yields entries in ascending id order. Reading a key outside this range through
	/// the indexer throws KeyNotFoundException, so callers with uncertain ids should use
	/// TryGetValue. The dictionary is static and mutable, so any change made at runtime is seen by
	/// every Weapon.
	/// </summary>
	public static System.Collections.Generic.SortedDictionary<int,SwordInfo> m_swordInfoDic = new System.Collections.Generic.SortedDictionary<int, SwordInfo>
	{
		{ 0,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 1,	new SwordInfo(COLOR.BLUE, FORM.BIG) },
		{ 2,	new SwordInfo(COLOR.GREEN, FORM.BIG) },
		{ 3,	new SwordInfo(COLOR.NONE, FORM.BIG) },
		{ 4,	new SwordInfo(COLOR.YELLOW, FORM.BIG) },
		{ 5,	new SwordInfo(COLOR.RED, FORM.BIG) },
		{ 6,	new SwordInfo(COLOR.LIGHTBLUE, FORM.NONE) },
		{ 7,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 8,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 9,	new SwordInfo(COLOR.RED, FORM.NONE) },
		{ 10,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 11,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 12,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 13,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 14,	new SwordInfo(COLOR.PURPLE, FORM.NONE) },
		{ 15,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 16,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 17,	new SwordInfo(COLOR.BLUE, FORM.NONE) },
		{ 18,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 19,	new SwordInfo(COLOR.RED, FORM.NONE) },
		{ 20,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 21,	new SwordInfo(COLOR.GREEN, FORM.SHARP) },
		{ 22,	new SwordInfo(COLOR.NONE, FORM.SHARP) },
		{ 23,	new SwordInfo(COLOR.RED, FORM.SHARP) },
		{ 24,	new SwordInfo(COLOR.LIGHTBLUE, FORM.SHARP) },
		{ 25,	new SwordInfo(COLOR.YELLOW, FORM.SHARP) },
		{ 26,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 27,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 28,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 29,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 30,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 31,	new SwordInfo(COLOR.BLUE, FORM.CURVE) },
		{ 32,	new SwordInfo(COLOR.YELLOW, FORM.CURVE) },
		{ 33,	new SwordInfo(COLOR.NONE, FORM.CURVE) },
		{ 34,	new SwordInfo(COLOR.NONE, FORM.CURVE) },
		{ 35,	new SwordInfo(COLOR.NONE, FORM.CURVE) },
		{ 36,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 37,	new SwordInfo(COLOR.LIGHTBLUE, FORM.NONE) },
		{ 38,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 39,	new SwordInfo(COLOR.LIGHTBLUE, FORM.NONE) },
		{ 40,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 41,	new SwordInfo(COLOR.LIGHTBLUE, FORM.NONE) },
		{ 42,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 43,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 44,	new SwordInfo(COLOR.RED, FORM.NONE) },
		{ 45,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 46,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 47,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 48,	new SwordInfo(COLOR.RED, FORM.NONE) },
		{ 49,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 50,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 51,	new SwordInfo(COLOR.BLUE, FORM.NONE) },
		{ 52,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 53,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 54,	new SwordInfo(COLOR.PURPLE, FORM.NONE) },
		{ 55,	new SwordInfo(COLOR.RED, FORM.NONE) },
		{ 56,	new SwordInfo(COLOR.BLACK, FORM.TOGETOGE) },
		{ 57,	new SwordInfo(COLOR.GREEN, FORM.TOGETOGE) },
		{ 58,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 59,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 60,	new SwordInfo(COLOR.YELLOW, FORM.TOGETOGE) },
		{ 61,	new SwordInfo(COLOR.BLUE, FORM.FUTAMATA) },
		{ 62,	new SwordInfo(COLOR.GREEN, FORM.FUTAMATA) },
		{ 63,	new SwordInfo(COLOR.NONE, FORM.FUTAMATA) },
		{ 64,	new SwordInfo(COLOR.NONE, FORM.FUTAMATA) },
		{ 65,	new SwordInfo(COLOR.YELLOW, FORM.FUTAMATA) },
		{ 66,	new SwordInfo(COLOR.GREEN, FORM.TOGETOGE) },
		{ 67,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 68,	new SwordInfo(COLOR.PURPLE, FORM.TOGETOGE) },
		{ 69,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 70,	new SwordInfo(COLOR.YELLOW, FORM.TOGETOGE) },
		{ 71,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 72,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 73,	new SwordInfo(COLOR.GREEN, FORM.TOGETOGE) },
		{ 74,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 75,	new SwordInfo(COLOR.RED, FORM.TOGETOGE) },
		{ 76,	new SwordInfo(COLOR.BLACK, FORM.TOGETOGE) },
		{ 77,	new SwordInfo(COLOR.LIGHTBLUE, FORM.TOGETOGE) },
		{ 78,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 79,	new SwordInfo(COLOR.RED, FORM.TOGETOGE) },
		{ 80,	new SwordInfo(COLOR.YELLOW, FORM.TOGETOGE) },
		{ 81,	new SwordInfo(COLOR.BLUE, FORM.TOGETOGE) },
		{ 82,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 83,	new SwordInfo(COLOR.GREEN, FORM.TOGETOGE) },
		{ 84,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 85,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 86,	new SwordInfo(COLOR.BLUE, FORM.TOGETOGE) },
		{ 87,	new SwordInfo(COLOR.GREEN, FORM.TOGETOGE) },
		{ 88,	new SwordInfo(COLOR.BLACK, FORM.TOGETOGE) },
		{ 89,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 90,	new SwordInfo(COLOR.YELLOW, FORM.TOGETOGE) },
		{ 91,	new SwordInfo(COLOR.LIGHTBLUE, FORM.TOGETOGE) },
		{ 92,	new SwordInfo(COLOR.GREEN, FORM.TOGETOGE) },
		{ 93,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 94,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 95,	new SwordInfo(COLOR.PURPLE, FORM.TOGETOGE) },
		{ 96,	new SwordInfo(COLOR.LIGHTBLUE, FORM.NONE) },
		{ 97,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 98,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 99,	new SwordInfo(COLOR.PURPLE, FORM.NONE) },
		{ 100,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 101,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 102,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 103,	new SwordInfo(COLOR.RED, FORM.NONE) },
		{ 104,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 105,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 106,	new SwordInfo(COLOR.LIGHTBLUE, FORM.NONE) },
		{ 107,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 108,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 109,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 110,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 111,	new SwordInfo(COLOR.BLUE, FORM.NONE) },
		{ 112,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 113,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 114,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 115,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 116,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 117,	new SwordInfo(COLOR.LIGHTBLUE, FORM.NONE) },
		{ 118,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 119,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 120,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 121,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 122,	new SwordInfo(COLOR.LIGHTBLUE, FORM.SHARP) },
		{ 123,	new SwordInfo(COLOR.GREEN, FORM.SHARP) },
		{ 124,	new SwordInfo(COLOR.NONE, FORM.SHARP) },
		{ 125,	new SwordInfo(COLOR.RED, FORM.SHARP) },
		{ 126,	new SwordInfo(COLOR.YELLOW, FORM.SHARP) },
		{ 127,	new SwordInfo(COLOR.BLUE, FORM.SHARP) },
		{ 128,	new SwordInfo(COLOR.GREEN, FORM.SHARP) },
		{ 129,	new SwordInfo(COLOR.NONE, FORM.SHARP) },
		{ 130,	new SwordInfo(COLOR.YELLOW, FORM.SHARP) },
		{ 131,	new SwordInfo(COLOR.NONE, FORM.SHARP) },
		{ 132,	new SwordInfo(COLOR.BLUE, FORM.NONE) },
		{ 133,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 134,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 135,	new SwordInfo(COLOR.RED, FORM.NONE) },
		{ 136,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 137,	new SwordInfo(COLOR.LIGHTBLUE, FORM.NONE) },
		{ 138,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 139,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 140,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 141,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 142,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 143,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 144,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 145,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 146,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 147,	new SwordInfo(COLOR.BLUE, FORM.TOGETOGE) },
		{ 148,	new SwordInfo(COLOR.YELLOW, FORM.TOGETOGE) },
		{ 149,	new SwordInfo(COLOR.GREEN, FORM.TOGETOGE) },
		{ 150,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 151,	new SwordInfo(COLOR.YELLOW, FORM.TOGETOGE) },
		{ 152,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 153,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 154,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 155,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 156,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 157,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 158,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 159,	new SwordInfo(COLOR.RED, FORM.NONE) },
		{ 160,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 161,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 162,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 163,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 164,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 165,	new SwordInfo(COLOR.PURPLE, FORM.NONE) },
		{ 166,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 167,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 168,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 169,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 170,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 171,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 172,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 173,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 174,	new SwordInfo(COLOR.BLACK, FORM.NONE) },
		{ 175,	new SwordInfo(COLOR.RED, FORM.NONE) },
		{ 176,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 177,	new SwordInfo(COLOR.NONE, FORM.FUTAMATA) },
		{ 178,	new SwordInfo(COLOR.GREEN, FORM.FUTAMATA) },
		{ 179,	new SwordInfo(COLOR.NONE, FORM.FUTAMATA) },
		{ 180,	new SwordInfo(COLOR.NONE, FORM.FUTAMATA) },
		{ 181,	new SwordInfo(COLOR.YELLOW, FORM.FUTAMATA) },
		{ 182,	new SwordInfo(COLOR.GREEN, FORM.TOGETOGE) },
		{ 183,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 184,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 185,	new SwordInfo(COLOR.RED, FORM.TOGETOGE) },
		{ 186,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 187,	new SwordInfo(COLOR.BLACK, FORM.TOGETOGE) },
		{ 188,	new SwordInfo(COLOR.BLUE, FORM.TOGETOGE) },
		{ 189,	new SwordInfo(COLOR.NONE, FORM.TOGETOGE) },
		{ 190,	new SwordInfo(COLOR.RED, FORM.TOGETOGE) },
		{ 191,	new SwordInfo(COLOR.YELLOW, FORM.TOGETOGE) },
		{ 192,	new SwordInfo(COLOR.BLUE, FORM.CURVE) },
		{ 193,	new SwordInfo(COLOR.GREEN, FORM.CURVE) },
		{ 194,	new SwordInfo(COLOR.NONE, FORM.CURVE) },
		{ 195,	new SwordInfo(COLOR.RED, FORM.CURVE) },
		{ 196,	new SwordInfo(COLOR.YELLOW, FORM.CURVE) },
		{ 197,	new SwordInfo(COLOR.LIGHTBLUE, FORM.NONE) },
		{ 198,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 199,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 200,	new SwordInfo(COLOR.RED, FORM.NONE) },
		{ 201,	new SwordInfo(COLOR.YELLOW, FORM.NONE) },
		{ 202,	new SwordInfo(COLOR.LIGHTBLUE, FORM.TOGETOGE) },
		{ 203,	new SwordInfo(COLOR.GREEN, FORM.TOGETOGE) },
		{ 204,	new SwordInfo(COLOR.BLACK, FORM.TOGETOGE) },
		{ 205,	new SwordInfo(COLOR.RED, FORM.TOGETOGE) },
		{ 206,	new SwordInfo(COLOR.YELLOW, FORM.TOGETOGE) },
		{ 207,	new SwordInfo(COLOR.BLUE, FORM.NONE) },
		{ 208,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 209,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 210,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 211,	new SwordInfo(COLOR.NONE, FORM.NONE) },
		{ 212,	new SwordInfo(COLOR.BLUE, FORM.NONE) },
		{ 213,	new SwordInfo(COLOR.GREEN, FORM.NONE) },
		{ 214,	new SwordInfo(COLOR.BLACK, FORM.NONE) },
		{ 215,	new SwordInfo(COLOR.RED, FORM.NONE) },
		{ 216,	new SwordInfo(COLOR.NONE, FORM.SPECIAL) },
		{ 217,	new SwordInfo(COLOR.NONE, FORM.SPECIAL) },
		{ 218,	new SwordInfo(COLOR.NONE, FORM.SPECIAL) },
		{ 219,	new SwordInfo(COLOR.NONE, FORM.SPECIAL) },
		{ 220,	new SwordInfo(COLOR.NONE, FORM.SPECIAL) },
		{ 221,	new SwordInfo(COLOR.NONE, FORM.SPECIAL) },
		{ 222,	new SwordInfo(COLOR.RED, FORM.SPECIAL) }
	};


    /// <summary>
    /// Filled by InitColider with the first Collider that GetComponentInChildren finds on this
    /// object or its children; it stays null if none exists, which is why every method checks it
    /// before use.
    /// </summary>
    private Collider m_weaponCollider;//剣コリジョン
	/// <summary>
	/// Switched on and off together with the collider. It is tested with Unity's implicit bool
	/// conversion, so a missing or destroyed object is simply skipped.
	/// </summary>
	public GameObject m_trailObj;

	/// <summary>
	/// Each call to SetColliderActiveDelay replaces this reference with a new sequence; a sequence
	/// stored earlier is not stopped, so its callback still runs when its own delay ends.
	/// </summary>
	public Sequence m_weaponSequence { get; set; }
	public GameObject parent { get; set; }

	//-------------------.
    //攻撃コリジョンを切る
    //-------------------
    public void SetColliderDeactive()
    {
		// The null check lets this method run safely on a weapon that has no collider, as
		// InitColider does right after a failed search.
		if (null != m_weaponCollider)
		{
			m_weaponCollider.enabled = false;
		}
		// The trail is hidden even when no collider was found, so the two steps are independent of
		// each other.
		if (m_trailObj)
		{
			m_trailObj.SetActive(false);
		}
	}

	//-------------------
	//初期化
	//-------------------
	void Awake()
	{
        // Running this in Awake means the collider is already disabled before any other script's
        // Start, so a sword never begins in the attacking state.
        InitColider();
	}

    //-------------------.
    //コライダー初期化
    //-------------------.
    public void InitColider()
    {
        // GetComponentInChildren searches this object first and then its children, so a collider
        // on the root object takes priority over one on a child.
        m_weaponCollider = GetComponentInChildren<Collider>();
        if (null == m_weaponCollider)
        {
            // The weapon still works without a collider; only the collider steps are skipped, and
            // the trail is still toggled.
            Debug.Log("コライダーが付いていない武器のAwakeが呼ばれた");
        }
        // Ending the setup in the off state means a repeated call to this public method also
        // resets an attack that is currently active.
        SetColliderDeactive();
    }


	//-------------------
	//自動更新
	//更新はしていないが初期化の為に必須
	//-------------------
	
	void Update()
    {
        
    }

	//-------------------
	//指定時間後攻撃コリジョンを表示する
	//-------------------
	public void SetColliderActiveDelay(float _time)
	{
		// The new sequence holds a single callback, and SetDelay applies to the whole sequence
		// because AppendCallback returns the sequence itself. With DOTween's default autoplay, a
		// call with _time = 0.3 enables the collider about 0.3 seconds later.
		m_weaponSequence = DOTween.Sequence();
		// The callback runs later, when the delay ends, so it reads m_weaponCollider at that
		// moment rather than when the sequence is built.
		m_weaponSequence.AppendCallback(() =>
		   {
			   // This only logs; the collider is still set to true below, so calling the method
			   // twice simply leaves it enabled.
			   if( null != m_weaponCollider && m_weaponCollider.enabled == true )
			   {
				   Debug.LogWarning("trueの攻撃コリジョンを再度trueにしようとした");
			   }
			   // Unlike the check above, this null check guards the assignment itself, so a weapon
			   // without a collider still gets its trail and log.
			   if( null != m_weaponCollider ) m_weaponCollider.enabled = true;
			   // Logs the object's name so that each activation can be traced to a specific weapon
			   // instance.
			   Debug.Log("攻撃コリジョンOn " + this.name);
			   if (m_trailObj)
			   {
				   // The trail appears at the same moment as the collider, which keeps the visual
				   // in step with the active hit window.
				   m_trailObj.SetActive(true);
			   }
		   }).SetDelay(_time);
	}

	//-------------------
	//攻撃コリジョンを表示する
	//-------------------
	public void SetColliderActive()
    {
		// This is the same logic as the delayed callback, run immediately with no sequence, so it
		// does not touch m_weaponSequence and does not cancel a delayed activation that is already
		// pending.
		if (null != m_weaponCollider && m_weaponCollider.enabled == true)
		{
			Debug.LogWarning("trueの攻撃コリジョンを再度trueにしようとした");
		}
		// The collider is enabled even when it was already on, so after the warning the end state
		// matches a normal single call.
		if (null != m_weaponCollider) m_weaponCollider.enabled = true;
		Debug.Log("攻撃コリジョンOn " + this.name);
		if (m_trailObj)
		{
			// The trail is shown whether or not a collider exists, mirroring SetColliderDeactive,
			// which hides it under the same condition.
			m_trailObj.SetActive(true);
		}
	}
}
