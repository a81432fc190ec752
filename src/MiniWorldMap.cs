using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画面の小さい世界地図
/// m_islandCells holds one cell per island ID of the 5x5 grid (index = ID). The four arrows show
/// what lies next to the player's island, in the directions the warp pads use
/// (WarpSystem.IsConnectIsland).
/// </summary>
public class MiniWorldMap : MonoBehaviour
{
	public const int NUM_ISLAND_LINE = 5;

	[SerializeField]
	private List<IslandUIInfo> m_islandCells = new List<IslandUIInfo>();	//島のマス（島ID順）
	[SerializeField]
	private IslandArrowUI m_arrowUp;		//ID-5
	[SerializeField]
	private IslandArrowUI m_arrowLeft;		//ID-1
	[SerializeField]
	private IslandArrowUI m_arrowRight;		//ID+1
	[SerializeField]
	private IslandArrowUI m_arrowDown;		//ID+5

	private bool m_isActiveArrows = true;
	private int m_arrowIslandID = -1;

	/// <summary>
	/// Shows the islands that exist now and marks the one at _islandID as where the player is.
	/// </summary>
	public void UpdateIslandInfoSymple(int _islandID)
	{
		for (int i = 0; i < m_islandCells.Count; i++)
		{
			IslandUIInfo cell = m_islandCells[i];
			Island island = GetActiveIsland(i);
			cell.gameObject.SetActive(null != island);
			if (null == island)
			{
				continue;
			}

			cell.SetIslandTex(GetTextureID(island.m_islandInfo));
			cell.m_youMark.SetActive(i == _islandID);
		}
	}

	/// <summary>
	/// Points the arrows at the neighbours of _islandID; an arrow without an island there is
	/// hidden.
	/// </summary>
	public void UpdateIslandArrowIcon(int _islandID)
	{
		m_arrowIslandID = _islandID;

		// Rows run toward -Z (down the screen) and columns toward +X, as IslandManager.CreateIsland
		// places them. Left and right stay in the row, as in WarpSystem.IsConnectIsland.
		UpdateArrow(m_arrowUp, _islandID - NUM_ISLAND_LINE);
		UpdateArrow(m_arrowDown, _islandID + NUM_ISLAND_LINE);
		UpdateArrow(m_arrowLeft, _islandID % NUM_ISLAND_LINE == 0 ? -1 : _islandID - 1);
		UpdateArrow(m_arrowRight, (_islandID + 1) % NUM_ISLAND_LINE == 0 ? -1 : _islandID + 1);
	}

	public void ActiveArrows()
	{
		m_isActiveArrows = true;
		UpdateIslandArrowIcon(m_arrowIslandID);
	}

	public void DeactiveArrows()
	{
		m_isActiveArrows = false;
		UpdateIslandArrowIcon(m_arrowIslandID);
	}

	private void UpdateArrow(IslandArrowUI _arrow, int _nextIslandID)
	{
		Island island = (0 <= m_arrowIslandID) ? GetActiveIsland(_nextIslandID) : null;
		_arrow.gameObject.SetActive(m_isActiveArrows && null != island);
		if (null == island)
		{
			return;
		}

		IslandInfo.IslandType type = island.m_islandInfo.m_islandType;
		_arrow.m_itemIcon.SetActive(IslandInfo.IslandType.ITEM_IDLAND == type || IslandInfo.IslandType.APPLE_LAND == type);
		_arrow.m_monsterIcon.SetActive(IslandInfo.IslandType.ANIMAL_ISLAND == type || IslandInfo.IslandType.MONSTER_HOUSE == type);
		_arrow.m_homeIcon.SetActive(IslandInfo.IslandType.HOME == type);
		_arrow.m_text.text = GameCommonManager.GetInstance().m_islandManager.CreatePosWord(_nextIslandID);
	}

	/// <summary>
	/// Islands hidden rather than destroyed (home during the boss fight) count as absent, and so
	/// do ids off the grid (no island has them).
	/// </summary>
	private Island GetActiveIsland(int _islandID)
	{
		Island island = GameCommonManager.GetInstance().m_islandManager.GetIsland(_islandID);
		if (null == island || !island.gameObject.activeSelf)
		{
			return null;
		}
		return island;
	}

	private static IslandUIInfo.ISLAND_TEXTURE_ID GetTextureID(IslandInfo _info)
	{
		if (IslandInfo.IslandType.HOME == _info.m_islandType || _info.m_modelType < 0)
		{
			return IslandUIInfo.ISLAND_TEXTURE_ID.ISLAND_HOME;
		}
		return (IslandUIInfo.ISLAND_TEXTURE_ID)_info.m_modelType;
	}
}
