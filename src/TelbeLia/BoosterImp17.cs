/*
 * Writes a configured angle into ScoringParams.SwipeAngleRange and spends a charge. Arguments that
 * are not a ScoringParams are ignored and return false.
 */
using System;
using JalveVia;
using LitJson;
namespace TelbeLia
{
	public class BoosterImp17 : BoosterBase
	{
		private float angle;

		public BoosterImp17()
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
			// Overwrites the previous range rather than widening it.
			scoringParams.SwipeAngleRange = this.angle;
			return true;
		}

		public override void InitInternal(JsonData arguments)
		{
			this.angle = float.Parse(arguments["angle"].ToString());
		}
	}
}
