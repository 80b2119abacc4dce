using System;
using JalveVia;
using LitJson;
namespace TelbeLia
{
	/// <summary>
	/// Once hp falls below a fraction of the maximum, adds a full maxHp to the current hp instead
	/// of setting it.
	/// </summary>
	public class BoosterImp19 : BoosterBase
	{
		private float triggerBorder;

		public BoosterImp19()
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
			if (hpInfo.hp < hpInfo.maxHp * this.triggerBorder)
			{
				// Example: maxHp 100, triggerBorder 0.2, hp 15 gives 115, which can exceed maxHp.
				hpInfo.hp += hpInfo.maxHp;
				return true;
			}
			return false;
		}

		public override void InitInternal(JsonData arguments)
		{
			// Reads the lowercase key "triggerBorder".
			this.triggerBorder = float.Parse(arguments["triggerBorder"].ToString());
		}
	}
}
