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
			object obj2;
			try
			{
				obj2 = (ScoringParams)obj;
			}
			catch (Exception ex)
			{
				return false;
			}
			ScoringParams scoringParams = (ScoringParams)obj2;
			// Adds to the maximum HP multiplier, stacking with every run.
			scoringParams.MaxHpMultiply += this.addition;
			return true;
		}

		public override void InitInternal(JsonData arguments)
		{
			this.addition = float.Parse(arguments["Addition"].ToString());
		}
	}
}
