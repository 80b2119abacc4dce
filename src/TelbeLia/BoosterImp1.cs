/*
 * Adds a configured amount to ScoringParams.BaseScoreMultiply each time it runs and spends a
 * charge when it does. Any other argument type leaves it unchanged and returns false.
 */
using System;
using JalveVia;
using LitJson;
namespace TelbeLia
{
	public class BoosterImp1 : BoosterBase
	{
		/// <summary>
		/// Overwritten in InitInternal. If the Addition key is missing, the indexer fails before
		/// the assignment.
		/// </summary>
		private float addition = 1f;

		public BoosterImp1()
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
			// Adds rather than sets, so each trigger stacks: two triggers with 0.5 raise the value
			// by 1.0.
			scoringParams.BaseScoreMultiply += this.addition;
			return true;
		}

		public override void InitInternal(JsonData arguments)
		{
			this.addition = float.Parse(arguments["Addition"].ToString());
		}
	}
}
