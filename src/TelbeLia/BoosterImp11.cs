/*
 * HpInfo holds the current and maximum hp passed to the hp boosters. BoosterImp11 restores hp to
 * full once it falls below a configured fraction of the maximum.
 */
using System;
using JalveVia;
using LitJson;
namespace TelbeLia
{
	public class HpInfo
	{
		public float hp;

		public float maxHp;

		public HpInfo(float _hp, float _maxHp)
		{
			this.hp = _hp;
			this.maxHp = _maxHp;
		}
	}
	public class BoosterImp11 : BoosterBase
	{
		/// <summary>
		/// A fraction of maxHp, not an absolute hp value.
		/// </summary>
		private float triggerBorder;

		public BoosterImp11()
		{
		}

		protected override bool Excute(object obj)
		{
			HpInfo hpInfo;
			try
			{
				hpInfo = (HpInfo)obj;
			}
			catch (Exception ex)
			{
				return false;
			}
			// Example: maxHp 100 and TriggerBorder 0.2 give a limit of 20. Hp 19 is set to 100 and
			// a charge is spent, while hp 20 is left as it is.
			if (hpInfo.hp < hpInfo.maxHp * this.triggerBorder)
			{
				hpInfo.hp = hpInfo.maxHp;
				return true;
			}
			return false;
		}

		public override void InitInternal(JsonData arguments)
		{
			this.triggerBorder = float.Parse(arguments["TriggerBorder"].ToString());
		}
	}
}
