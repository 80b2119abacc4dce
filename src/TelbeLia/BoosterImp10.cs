/*
 * Adds the configured Addition to ScoringParams.MaxHpMultiply whenever it receives a
 * ScoringParams. For any other type it does nothing and reports failure, so no charge is spent.
 */
using System;
using JalveVia;
using LitJson;

namespace TelbeLia
{
	public class BoosterImp10 : BoosterBase
	{
		private float addition;

		public BoosterImp10()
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
			// Accumulates, so repeated triggers stack.
			scoringParams.MaxHpMultiply += this.addition;
			return true;
		}

		public override void InitInternal(JsonData arguments)
		{
			this.addition = float.Parse(arguments["Addition"].ToString());
		}
	}
}
