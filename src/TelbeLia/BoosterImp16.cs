/*
 * Sets both the swipe and the tap time multipliers on ScoringParams to one plus the configured
 * addition, and spends a charge whenever the argument is a ScoringParams.
 */
using System;
using JalveVia;
using LitJson;
namespace TelbeLia
{
	public class BoosterImp16 : BoosterBase
	{
		private float addition;

		public BoosterImp16()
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
			// Sets rather than accumulates: addition 0.2 gives 1.2 for both, however many times it
			// runs.
			scoringParams.SwipeTimeMultiply = 1f + this.addition;
			scoringParams.TapTimeMultiply = 1f + this.addition;
			return true;
		}

		public override void InitInternal(JsonData arguments)
		{
			// The key is lowercase "addition", unlike the "Addition" key read by other boosters.
			this.addition = float.Parse(arguments["addition"].ToString());
		}
	}
}
