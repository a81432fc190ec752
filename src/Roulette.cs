using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 合成時のボーナスルーレット
/// Each cell is one potential of the given dictionary. The decided potential gets the level as a
/// bonus on top of its value. StartRouletteRand and GetAddDic touch no UI, so they also work on
/// an instance made with new.
/// </summary>
public class Roulette : MonoBehaviour
{
	[SerializeField]
	private Text[] m_cellTexts;				//ルーレットのマス
	[SerializeField]
	private Button m_stopButton;			//ストップボタン
	[SerializeField]
	private Color m_lightColor = new Color(1f, 0.9f, 0.2f, 1f);	//今いるマスの色

	/// <summary> 決定したマス（-1なら未決定） </summary>
	public int m_decideIdx = -1;

	private List<string> m_keys = new List<string>();
	private List<int> m_values = new List<int>();
	private int m_level;

	private Action m_onDecide;
	private float m_stepTime;
	private int m_repeat;
	private bool m_isRunning = false;
	private bool m_isStopping = false;
	private int m_nowIdx;
	private int m_stopIdx;
	private int m_stopStepNum;
	private int m_remainStep;
	private float m_stepTimer;
	private Color[] m_normalColors;

	public void Init()
	{
		m_isRunning = false;
		m_isStopping = false;
		m_decideIdx = -1;
		m_onDecide = null;
		m_keys.Clear();
		m_values.Clear();

		foreach (Text cell in m_cellTexts)
		{
			cell.text = string.Empty;
			cell.gameObject.SetActive(false);
		}
		HideButtons();
	}

	/// <summary>
	/// ボタンなしで即決定
	/// </summary>
	public void StartRouletteRand(int _num, Dictionary<string, int> _dic, int _level)
	{
		SetEntries(_num, _dic, _level);
		m_isRunning = false;
		m_decideIdx = UnityEngine.Random.Range(0, m_keys.Count);
	}

	/// <summary>
	/// The light steps one cell every _time seconds until the stop button is pressed. The cell lit
	/// at that moment is the result: the light then slows down over _repeat more laps, lands on it
	/// and _onDecide runs.
	/// </summary>
	public void StartRoulette(Action _onDecide, int _num, float _time, int _repeat, Dictionary<string, int> _dic, int _level)
	{
		SetEntries(_num, _dic, _level);
		m_onDecide = _onDecide;
		m_stepTime = _time;
		m_repeat = _repeat;
		m_decideIdx = -1;
		m_nowIdx = 0;
		m_stepTimer = 0f;
		m_isStopping = false;

		ShowCells();
		LightCell(m_nowIdx);
		m_isRunning = true;
	}

	public void ShowButtons()
	{
		m_stopButton.onClick.RemoveListener(OnClick_stop);
		m_stopButton.onClick.AddListener(OnClick_stop);
		GameUtility.Boyon(m_stopButton.gameObject, 0.2f, 1.2f, 1.0f, 0.0f, 1.0f);
	}

	public void HideButtons()
	{
		m_stopButton.gameObject.SetActive(false);
	}

	public void OnClick_stop()
	{
		if (!m_isRunning || m_isStopping)
		{
			return;
		}

		GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.MENU_OK, 1);
		m_isStopping = true;
		m_stopIdx = m_nowIdx;
		m_stopStepNum = m_repeat * m_keys.Count;
		m_remainStep = m_stopStepNum;
	}

	/// <summary>
	/// 加算値（決定したマスにはレベル分のボーナス）
	/// </summary>
	public Dictionary<string, int> GetAddDic()
	{
		Dictionary<string, int> addDic = new Dictionary<string, int>();
		for (int i = 0; i < m_keys.Count; i++)
		{
			int bonus = (i == m_decideIdx) ? m_level : 0;
			addDic.Add(m_keys[i], m_values[i] + bonus);
		}
		return addDic;
	}

	void Update()
	{
		if (!m_isRunning)
		{
			return;
		}

		// Slows down to three times the step time over the laps after the stop.
		float stepTime = m_stepTime;
		if (m_isStopping)
		{
			stepTime = m_stepTime * (1f + 2f * (m_stopStepNum - m_remainStep) / m_stopStepNum);
		}

		m_stepTimer += Time.deltaTime;
		if (m_stepTimer < stepTime)
		{
			return;
		}
		m_stepTimer = 0f;

		m_nowIdx = (m_nowIdx + 1) % m_keys.Count;
		LightCell(m_nowIdx);
		GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.PO, 1.0f, 0.3f);

		if (m_isStopping)
		{
			m_remainStep--;
			if (m_remainStep <= 0)
			{
				Decide();
			}
		}
	}

	private void Decide()
	{
		m_isRunning = false;
		m_isStopping = false;
		m_nowIdx = m_stopIdx;
		LightCell(m_nowIdx);
		m_decideIdx = m_stopIdx;

		GameCommonManager.GetInstance().m_audioManager.PlaySE(GameCommonManager.GetInstance().m_mainCanvas.transform.position, AudioManager.ID_SE.OK_SP, 1.0f, 0.5f);
		if (m_decideIdx < m_cellTexts.Length)
		{
			GameUtility.Boyon(m_cellTexts[m_decideIdx].gameObject, 0.2f, 1.3f, 1.0f, 0.0f, 1.0f);
		}

		if (null != m_onDecide)
		{
			m_onDecide();
		}
	}

	private void SetEntries(int _num, Dictionary<string, int> _dic, int _level)
	{
		m_keys.Clear();
		m_values.Clear();
		m_level = _level;
		foreach (KeyValuePair<string, int> pair in _dic)
		{
			if (_num <= m_keys.Count)
			{
				break;
			}
			m_keys.Add(pair.Key);
			m_values.Add(pair.Value);
		}
	}

	private void ShowCells()
	{
		if (null == m_normalColors)
		{
			m_normalColors = new Color[m_cellTexts.Length];
			for (int i = 0; i < m_cellTexts.Length; i++)
			{
				m_normalColors[i] = m_cellTexts[i].color;
			}
		}

		for (int i = 0; i < m_cellTexts.Length; i++)
		{
			bool isUse = i < m_keys.Count;
			m_cellTexts[i].gameObject.SetActive(isUse);
			m_cellTexts[i].color = m_normalColors[i];
			m_cellTexts[i].text = isUse ? GetLabel(m_keys[i]) + " +" + m_level.ToString() : string.Empty;
		}
	}

	private void LightCell(int _idx)
	{
		for (int i = 0; i < m_cellTexts.Length; i++)
		{
			m_cellTexts[i].color = (i == _idx) ? m_lightColor : m_normalColors[i];
		}
	}

	private static string GetLabel(string _key)
	{
		string label;
		if (null != Item.m_potentioalTexts && Item.m_potentioalTexts.TryGetValue(_key, out label))
		{
			return label;
		}
		return _key;
	}
}
