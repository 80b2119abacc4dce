/*
 * Writes a configured time into ScoringParams.FeverTimeAddition and spends a charge whenever it
 * gets a ScoringParams.
 */
using System;
using JalveVia;
using LitJson;

namespace TelbeLia
{
	public class BoosterImp8 : BoosterBase
	{
		private float additionTime;

		public BoosterImp8()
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
			// Assigned, not added, so repeated triggers do not extend the time further.
			scoringParams.FeverTimeAddition = this.additionTime;
			return true;
		}

		public override void InitInternal(JsonData arguments)
		{
			this.additionTime = float.Parse(arguments["AddTime"].ToString());
		}
	}
}
