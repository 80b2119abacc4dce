/*
 * Adds the configured Percent to ScoringParams.HpAddMultiply for each ScoringParams it is given
 * and spends a charge. Other argument types are ignored and return false.
 */
using System;
using JalveVia;
using LitJson;

namespace TelbeLia
{
	public class BoosterImp12 : BoosterBase
	{
		private float percent;

		public BoosterImp12()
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
			// Stacks with each trigger, for example two triggers with 0.1 add 0.2.
			scoringParams.HpAddMultiply += this.percent;
			return true;
		}

		public override void InitInternal(JsonData arguments)
		{
			this.percent = float.Parse(arguments["Percent"].ToString());
		}
	}
}
