/*
 * Holds inspector references for a world map screen: a grid of island entries, a log text, and
 * text and image fields for the selected island's enemy level, enemy count, weapon and master
 * name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapLayer : MonoBehaviour
{
	[SerializeField]
	GridLayoutGroup m_islandInfoGridParent;
	[SerializeField]
	Text m_selectedEnemyLevelText;
	[SerializeField]
	Text m_selectedEnemyNumText;
	[SerializeField]
	Text m_selectedWeaponName;
	[SerializeField]
	Text m_selectedIslandMasterName;
	[SerializeField]
	Image m_selectedWeaponImage;
	[SerializeField]
	Image m_selectedWeaponImage_s;
	
	[SerializeField]
	GameObject m_selectedWeaponBG;

	[SerializeField]
	Text m_logText;
	
	IslandUIInfo m_selectedIslandUI;
	List<IslandUIInfo> m_islandMapInfoArr = new List<IslandUIInfo>();
}
