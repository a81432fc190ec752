/*
 * Preloads a fixed list of prefabs and textures from Resources when the component starts. Each
 * asset is cached under its path in one of two dictionaries and handed back by path. Start
 * launches one LoadAsync coroutine per asset. Each coroutine raises a shared counter while its
 * request is pending, so IsResLoaded turns true once every started load has finished. Callers
 * should wait for IsResLoaded before calling GetResource, because a path that is not cached logs a
 * warning and returns null. Load is a blocking alternative that fills the same dictionaries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager : MonoBehaviour
{
	/// <summary>
	/// Counts the LoadAsync coroutines still waiting on a request.
	/// </summary>
	private int m_loadingNum = 0;
	/// <summary>
	/// Both caches are keyed by the exact path string given to LoadAsync or Load. A path can be
	/// stored only once, because Dictionary.Add throws on a duplicate key.
	/// </summary>
	private Dictionary<string, GameObject> m_objResources = new Dictionary<string, GameObject>();
	private Dictionary<string, Texture2D> m_texResources = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Also returns true before Start has run, since the counter starts at zero. StartCoroutine
	/// runs each LoadAsync up to its first yield, so by the time Start returns the counter already
	/// includes every request.
	/// </summary>
	public bool IsResLoaded()
	{
		return 0 == m_loadingNum;
	}

	// Use this for initialization
	void Start () {
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/ItemNode_new"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/ItemNode_weapon"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/ItemNode_none_sword"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/ItemNodeCanvas"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/ItemNodeCanvasFood"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/meat001"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/kunseiniku"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/apple001"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/buki_yari"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/branch"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/stone_block"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/stone"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/wara"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/wood"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/sword_001"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/fire_place"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/Pitfalls"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/mushroom_comeon"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/mushroom_red"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/mushroom_yellow"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/Jewel001"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/ore/ore_yellow01"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/ore/ore_lightblue01"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/ore/ore_purple01"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/ore/ore_red01"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/ore/ore_black01"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/ore/ore_blue01"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/ore/ore_green01"));
		
		// i runs from 1 to GameCommonManager.NUM_HOLY_SWORD inclusive. The path, including its
		// space before the suffix from GameUtility.CreateNumStr, must match the string callers
		// later pass to GetResource.
		for(int i = 1; i <= GameCommonManager.NUM_HOLY_SWORD; i++)
		{
			string filePath = "Texture/sword/Series000/Sword_016 " + GameUtility.CreateNumStr(i, 1, -1);

			StartCoroutine(LoadAsync<Texture2D>(filePath));
		}

		StartCoroutine(LoadAsync<Texture2D>("Texture/ending/ending00"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/ending/ending01"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/ending/ending02"));


		StartCoroutine(LoadAsync<GameObject>("Prefab/Food/Apple"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Food/Meat_001"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Food/Home_meat"));
		StartCoroutine(LoadAsync<Texture2D>("Texture/item_bg"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/GeneralPopup"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/GeneralPopup_oneBtn"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/GeneralPopup_noBtn"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/GeneralPopup_noBtn_Red"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/GeneralPopup_noBtn_big"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/Popup_mergeInfo"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Enemy/Wolf"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Enemy/Bear"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Enemy/Bear2"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Enemy/Cow"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Enemy/Elephant"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Enemy/Rabbit"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Enemy/Seagul"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Enemy/Crocodile"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Enemy/T-Rex"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/FreeAnimal/Cat"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/FreeAnimal/Cat_orange"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/FreeAnimal/Cat_black2"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/FreeAnimal/Cat_brown"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/FreeAnimal/Cat_white"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/FreeAnimal/Cat_buchi"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/Stone_001"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Island/Branch_001"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/BigWood"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/StoneBlock"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/Wara"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/Mushroom_red"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/Mushroom_yellow"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/Jewel001"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/ore/ore_yellow01"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/ore/ore_lightblue01"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/ore/ore_purple01"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/ore/ore_red01"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/ore/ore_black01"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/ore/ore_blue01"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/CraftMaterial/ore/ore_green01"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/OtherItem/FirePlace"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/OtherItem/Mushroom_comeon"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/OtherItem/Pitfalls"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/OtherItem/Pitfalls_broken"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/TextMeshPro"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/CircleGageObj"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/ItemInfo_complete"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/RankingNode"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/WordObj"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/IslandOne"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/EnemyGage_HP"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/OreImage"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/Tutorial_item"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/Tutorial_item_1"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/Tutorial_home"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/Tutorial_firePlace"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/Tutorial_HP"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/Tutorial_go_home"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/Tutorial_meat"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/UI/icon_gem"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Island/SwordStone"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Island/IslandNew004_s"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Island/IslandNew006_s"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Island/IslandNew002_s"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Island/IslandNew005_s"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Island/IslandNew001_home"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Weapon/Spear"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Weapon/Sword_base"));
		StartCoroutine(LoadAsync<GameObject>("Prefab/Weapon/ColiderCube"));

		// Uses the same suffix as the texture loop, under the prefab folder, so each sword number
		// has one texture key and one prefab key.
		for(int i = 1; i <= GameCommonManager.NUM_HOLY_SWORD; i++)
		{
			string filePath = "Prefab/Weapon/Series000/Sword_016 " + GameUtility.CreateNumStr(i, 1, -1);
			StartCoroutine(LoadAsync<GameObject>(filePath));
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Chooses a cache by comparing T with GameObject or Texture2D at run time. The cast goes
	/// through object because C# cannot convert a concrete type directly to an open T. For any
	/// other T the result is null, and for a value type T unboxing that null throws.
	/// </summary>
	public T GetResource<T>(string _filePath)
	{
		if(typeof(GameObject) == typeof(T))
		{
			return (T)((object)GetObjResource(_filePath));
		}
		else if(typeof(Texture2D) == typeof(T))
		{
			return (T)((object)GetTexResource(_filePath));
		}
		return (T)((object)null);
	}

	/// <summary>
	/// Warns both when the path was never cached and when it was cached with a null asset.
	/// LoadAsync stores request.asset as it is, which is null when nothing loadable exists at the
	/// path.
	/// </summary>
	private GameObject GetObjResource(string _filePath)
	{
		GameObject rtnObj = null;
		bool isLoaded = m_objResources.TryGetValue(_filePath, out rtnObj);
		if(false == isLoaded || null == rtnObj)
		{
			Debug.LogWarning("リソースロードされてないリソースを呼び出しました " + _filePath);
		}
		return rtnObj;
	}

	private Texture2D GetTexResource(string _filePath)
	{
		Texture2D rtnObj = null;
		// On a miss, TryGetValue leaves rtnObj null, so the single null test below covers both a
		// missing key and a stored null.
		m_texResources.TryGetValue(_filePath, out rtnObj);
		if(null == rtnObj)
		{
			Debug.LogWarning("リソースロードされてないリソースを呼び出しました " + _filePath);
		}
		return rtnObj;
	}

	/// <summary>
	/// For an unsupported T, the coroutine ends before touching the counter, so it never holds
	/// IsResLoaded at false.
	/// </summary>
	public IEnumerator LoadAsync<T>(string _filePath)
	{
		ResourceRequest request;
		if(typeof(GameObject) == typeof(T))
		{
			request = Resources.LoadAsync<GameObject>(_filePath);
		}
		else if(typeof(Texture2D) == typeof(T))
		{
			request = Resources.LoadAsync<Texture2D>(_filePath);
		}
		else
		{
			yield break;
		}
		
		m_loadingNum++;
		// Polls the request once per frame until Unity reports it finished.
		while(request.isDone == false)
		{
			yield return null;
		}
		// The decrement comes before the cache insert. If Add below throws on a duplicate path,
		// the counter is still balanced and IsResLoaded can still become true.
		m_loadingNum--;
		
		if(typeof(GameObject) == typeof(T))
		{
			// Add throws ArgumentException if this path is already cached, for example by an
			// earlier Load of the same path. The exception ends only this coroutine.
			m_objResources.Add(_filePath, (GameObject)request.asset);
		}
		else if(typeof(Texture2D) == typeof(T))
		{
			m_texResources.Add(_filePath, (Texture2D)request.asset);
		}
	}
	
	/// <summary>
	/// Loads on the calling frame and does not touch m_loadingNum. It follows the same
	/// duplicate-key rule as LoadAsync. The as cast caches null when the asset at the path is of
	/// another type, and GetResource later reports that null with a warning. Any T other than the
	/// two handled types does nothing.
	/// </summary>
	public void Load<T>(string _filePath)
	{
		if(typeof(GameObject) == typeof(T))
		{
			m_objResources.Add(_filePath, Resources.Load(_filePath) as GameObject);
		}
		else if(typeof(Texture2D) == typeof(T))
		{
			m_texResources.Add(_filePath, Resources.Load(_filePath) as Texture2D);
		}
	}
}
