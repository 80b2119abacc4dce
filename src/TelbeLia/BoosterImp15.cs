/*
 * Replaces all six gesture scoring parameters in ScoringParams with values read from JSON. All six
 * keys must be present, since InitInternal reads each one with the indexer.
 */
using System;
using JalveVia;
using LitJson;
namespace TelbeLia
{
	public class BoosterImp15 : BoosterBase
	{
		private float gestureWeight;

		private float gestureBase;

		private float gestureMultiply;

		private float gestureTimeWeight;

		private float gestureTimeBase;

		private float gestureTimeMultiply;

		public BoosterImp15()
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
			// These are assignments, so triggering again rewrites the same values instead of
			// stacking them, and it replaces whatever those fields held before.
			scoringParams.GestureWeight = this.gestureWeight;
			scoringParams.GestureBase = this.gestureBase;
			scoringParams.GestureMultiply = this.gestureMultiply;
			scoringParams.GestureTimeWeight = this.gestureTimeWeight;
			scoringParams.GestureTimeBase = this.gestureTimeBase;
			scoringParams.GestureTimeMultiply = this.gestureTimeMultiply;
			return true;
		}

		public override void InitInternal(JsonData arguments)
		{
			this.gestureWeight = float.Parse(arguments["GestureWeight"].ToString());
			this.gestureBase = float.Parse(arguments["GestureBase"].ToString());
			this.gestureMultiply = float.Parse(arguments["GestureMultiply"].ToString());
			this.gestureTimeWeight = float.Parse(arguments["GestureTimeWeight"].ToString());
			this.gestureTimeBase = float.Parse(arguments["GestureTimeBase"].ToString());
			this.gestureTimeMultiply = float.Parse(arguments["GestureTimeMultiply"].ToString());
		}
	}
}
