/*
 * Debug actions wired to UI buttons: spawning items over the player, toggling shadows, calling
 * SubSTA, swapping or boosting the equipped weapon, killing all enemies, advancing m_passTime and
 * starting endings. Start gathers the canvas's buttons except the one named "Button_debug_on", and
 * two seconds later OnClick_showDebugBtn flips each gathered button's active state, which that
 * same toggle reverses. The weapon handlers first call RemoveWeapon on the player, then equip
 * through the item manager's EquipWeapon coroutine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugManager : MonoBehaviour
{
	/// <summary>
	/// Added to one potential entry per click by the three weapon boost handlers; static, so every
	/// instance shares it.
	/// </summary>
	static int debug_upScale = 50;

	[SerializeField]
	private Canvas m_debugCanvas;

	public Text m_playerState;
	public Text m_attackRate;
	public Text m_FPS;
	public Text m_enemyAI;
	private float debug_weaponSpeed = 1.0f;
	private float debug_weaponScale;

	private List<Button> m_buttons = new List<Button>();

	// Start is called before the first frame update
	void Start()
    {
		// Without includeInactive this returns only active buttons, including any on the canvas
		// object itself.
		Button[] _debugButtons = m_debugCanvas.GetComponentsInChildren<Button>();

		foreach (Button _btn in _debugButtons)
		{
			if (_btn.name == "Button_debug_on")
			{
				continue;
			}
			m_buttons.Add(_btn);
		}

		// Invoked by name as a string, so renaming OnClick_showDebugBtn would leave this call with
		// no method to run.
		Invoke("OnClick_showDebugBtn", 2.0f);
	}

    // Update is called once per frame
    void Update()
    {
        
    }

	public void OnClick_pop()
	{
		Vector3 _pos = GameCommonManager.GetInstance().GetPlayer().transform.position;
		// Every item in the loop below spawns at the same point, five units above the player.
		_pos += new Vector3(0.0f, 5.0f, 0.0f);

		// Three rounds of four calls place twelve items: three each of STONE, BLANCH, WARA and
		// HOME_MEATS.
		for(int _i = 0; _i < 3; ++_i)
		{
			GameCommonManager.GetInstance().m_ItemPopManager.PopObj(GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland(), Item.TYPE_ITEM.STONE, Item.TYPE_WEAPON.NONE,
					true, true, null, _pos, true, true
			);
			GameCommonManager.GetInstance().m_ItemPopManager.PopObj(GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland(), Item.TYPE_ITEM.BLANCH, Item.TYPE_WEAPON.NONE,
					true, true, null, _pos, true, true
			);
			GameCommonManager.GetInstance().m_ItemPopManager.PopObj(GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland(), Item.TYPE_ITEM.WARA, Item.TYPE_WEAPON.NONE,
					true, true, null, _pos, true, true
			);

			GameCommonManager.GetInstance().m_ItemPopManager.PopObj(GameCommonManager.GetInstance().m_islandManager.GetPlayerIsland(), Item.TYPE_ITEM.HOME_MEATS, Item.TYPE_WEAPON.NONE,
				true, true, null, _pos, true, true
			);
		}
	}


	public void OnClick_shadow()
	{

		// Only HardOnly switches to Disable; any other setting, such as Disable or All, becomes
		// HardOnly.
		if (QualitySettings.shadows == ShadowQuality.HardOnly)
		{
			QualitySettings.shadows = ShadowQuality.Disable;
		}
		else
		{
			QualitySettings.shadows = ShadowQuality.HardOnly;
		}
	}

	public void OnClick_damage()
	{
		GameCommonManager.GetInstance().GetPlayer().GetComponent<PlayerController>().SubSTA(-100.0f);
	}


	public void OnClick_weapon_sword()
	{
		GameCommonManager.GetInstance().GetPlayer().RemoveWeapon();
		Item _item = new Item();
		_item.Setup(Item.TYPE_ITEM.WEAPON, Item.TYPE_WEAPON.SWORD_HOLY_001);
		_item.m_holyResID = 123;
		// _item serves as a template: CreateHaveItem builds the item that is actually equipped
		// from its type, weapon type, holy resource ID and unique ID, and its potential text is
		// copied into m_potentialTextBySave before equipping.
		Item _prefItem = GameCommonManager.GetInstance().m_ItemPopManager.CreateHaveItem(_item.GetItemType(), _item.m_weaponType, null, _item.m_holyResID, _item.m_itemUniqID);
		_prefItem.m_potentialTextBySave = _prefItem.GetPotentialText();
		StartCoroutine(GameCommonManager.GetInstance().m_itemManager.EquipWeapon(_prefItem));
	}

	public void OnClick_weapon_spear()
	{
		GameCommonManager.GetInstance().GetPlayer().RemoveWeapon();
		Item _item = new Item();
		_item.Setup(Item.TYPE_ITEM.WEAPON, Item.TYPE_WEAPON.SPEAR_001);
		// Unlike the sword, the spear item is equipped straight from Setup without CreateHaveItem.
		StartCoroutine(GameCommonManager.GetInstance().m_itemManager.EquipWeapon(_item));
	}

	//武器のサイズ
	public void BigScaleWeapon()
	{
		Item _item = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
		GameCommonManager.GetInstance().GetPlayer().RemoveWeapon();
		// Changes the equipped item's own entry and re-equips that same object, so clicks
		// accumulate: two clicks add 100.
		_item.GetPotentialDic()["attackRange"] += debug_upScale;
		StartCoroutine(GameCommonManager.GetInstance().m_itemManager.EquipWeapon(_item));
	}
	//ノックバック
	public void NockBackUPWeapon()
	{
		Item _item = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
		GameCommonManager.GetInstance().GetPlayer().RemoveWeapon();
		_item.GetPotentialDic()["nockBack"] += debug_upScale;
		StartCoroutine(GameCommonManager.GetInstance().m_itemManager.EquipWeapon(_item));
	}
	//攻撃スピード向上
	public void SpeedUpAttackWeapon()
	{
		Item _item = GameCommonManager.GetInstance().m_itemManager.GetPlayerEquipItem();
		GameCommonManager.GetInstance().GetPlayer().RemoveWeapon();
		_item.GetPotentialDic()["attackSpeed"] += debug_upScale;
		StartCoroutine(GameCommonManager.GetInstance().m_itemManager.EquipWeapon(_item));
	}

	public void OnClick_enemyAllKill()
	{
		// A copy, as each death takes the enemy out of the list.
		foreach (EnemyAI enemy in GameCommonManager.GetInstance().m_enemyManager.GetEnemyList().ToArray())
		{
			enemy.m_myCharaBase.Die();
		}
	}

	public void OnClick_addAge()
	{
		// Each click adds 10 to m_passTime.
		GameCommonManager.GetInstance().m_passTime += 10;
	}

	public void OnClick_showDebugBtn()
	{
		foreach (Button _btn in m_buttons)
		{
			// Flips each button's own active flag, so two calls bring every button back to its
			// earlier state.
			_btn.gameObject.SetActive(!(_btn.gameObject.activeSelf));
		}
	}

	public void OnClick_ending1()
	{
		// Each of the three ending handlers starts a different ending pattern through
		// m_endingManager.
		GameCommonManager.GetInstance().m_endingManager.StartEnding(EndingFlgManager.ENDING_PATTERN.ISLAND_OUT);
	}
	public void OnClick_ending2()
	{
		GameCommonManager.GetInstance().m_endingManager.StartEnding(EndingFlgManager.ENDING_PATTERN.MONSTER);
	}
	public void OnClick_ending3()
	{
		GameCommonManager.GetInstance().m_endingManager.StartEnding(EndingFlgManager.ENDING_PATTERN.TRUE);
	}
}
