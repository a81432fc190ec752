/*
 * Holds a character's numbers (health, stamina, tiredness, speed, power, score and others) and
 * changes them through methods that clamp the result. HP and STA are kept between zero and their
 * maximum, TRD between zero and MAX_TRD, and several methods return a value as a fraction of its
 * maximum.
 */
using UnityEngine;

public class CharaStatus : MonoBehaviour
{
	//float
	public float MaxHP = 10.0f;
	public float HP = 10.0f;
	public float Speed = 1.0f;
	public float RotateSpeed = 3.0f;
	public float Power = 4.0f;
	public float RunSpeed;
	public int Score;

	public int PartNum;

	public float MaxSTA;
	public float STA;

	public int MeatsNum;

	//float
	public float m_nockBackDir;

	//float
	public float settiPosY;

	//int
	public int IslandID;

	public float TRD;
	[SerializeField]
	private float MAX_TRD = 100f;

	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

	/// <summary>
	/// Zeroes only the six fields below; RotateSpeed, the stamina fields, TRD and the rest keep
	/// their values.
	/// </summary>
	public void Reset()
	{
		MaxHP		= 0.0f;
		HP			= 0.0f;
		Speed		= 0.0f;
		Power		= 0.0f;
		Score		= 0;
		PartNum		= 0;
	}


	//Damage
	public void Damage(float _var)
	{
		HP -= _var;

		if(HP < 0.0f)
		{
			HP = 0.0f;
		}
	}

	public void Heal(float _var)
	{
		HP += _var;

		if(MaxHP < HP)
		{
			HP = MaxHP;
		}

		if(HP < 0.0f)
		{
			HP = 0.0f;
		}
	}


	public float HealPer(float _var)
	{
		// _var is a fraction of MaxHP: with MaxHP 10, a _var of 0.25 adds 2.5.
		HP += (MaxHP * _var);

		if (MaxHP < HP)
		{
			HP = MaxHP;
		}

		if (HP < 0.0f)
		{
			HP = 0.0f;
		}

		return HP;
	}

	public float GetHpPer()
	{
		return HP / MaxHP;
	}

	//Sta
	public float StaHeal(float _var)
	{
		STA += _var;
		// Taken before clamping, so it is the overshoot past MaxSTA: MaxSTA 100, STA 90 and _var
		// 30 give ret 20, STA 100 and a return of 0.2; below the cap it is negative.
		float ret = STA - MaxSTA;

		if (MaxSTA < STA)
		{
			STA = MaxSTA;
		}

		if (STA < 0.0f)
		{
			STA = 0.0f;
		}
		return ret / MaxSTA;
	}
	public float GetStaHealRate(float _value)
	{
		return _value / MaxSTA;
	}

	public float GetHpHealRate(float _value)
	{
		return _value / MaxHP;
	}
	
	public float StaHealPer(float _per)
	{
		STA += (MaxSTA * _per);

		if (MaxSTA < STA)
		{
			STA = MaxSTA;
		}

		if (STA < 0.0f)
		{
			STA = 0.0f;
		}

		return STA;
	}

	public float GetSTAPer()
	{
		return STA / MaxSTA;
	}


	public float AddTired(float _var)
	{
		TRD += _var;

		if(TRD < 0.0f)
		{
			TRD = 0.0f;
		}

		if (MAX_TRD < TRD)
		{
			TRD = MAX_TRD;
		}

		return TRD / MAX_TRD;
	}
}
