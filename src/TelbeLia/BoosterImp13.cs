/*
 * Lowers ScoringParams.HpReduceMultiply by the configured Percent each time it runs. It returns
 * false, and so spends no charge, for any argument that is not a ScoringParams.
 */
using System;
using JalveVia;
using LitJson;

namespace TelbeLia
{
	public class BoosterImp13 : BoosterBase
	{
		private float percent;

		public BoosterImp13()
		{
		}

		protected override bool Excute(object obj)
		{
			ScoringParams scoringParams;
			try
			{
				scoringParams = (ScoringParams)obj;
			}
			catch (Exception ex)
			{
				return false;
			}
			// Subtracts, so Percent 0.3 lowers the multiplier by 0.3, and repeated triggers keep
			// lowering it.
			scoringParams.HpReduceMultiply -= this.percent;
			return true;
		}

		public override void InitInternal(JsonData arguments)
		{
			this.percent = float.Parse(arguments["Percent"].ToString());
		}
	}
}
