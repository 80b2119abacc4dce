/*
 * Adds a flat Addition to ScoringParams.MaxHpValue each time it gets a ScoringParams, spending a
 * charge. Other types return false.
 */
using System;
using JalveVia;
using LitJson;

namespace TelbeLia
{
	public class BoosterImp9 : BoosterBase
	{
		private float addition;

		public BoosterImp9()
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
			// Flat and stacking: two triggers with 10 add 20.
			scoringParams.MaxHpValue += this.addition;
			return true;
		}

		public override void InitInternal(JsonData arguments)
		{
			this.addition = float.Parse(arguments["Addition"].ToString());
		}
	}
}
