/*
 * Booster effect that adds a configured amount to a ScoringParams' perfect-score addition; the
 * amount is 1 unless the JSON sets "Addition".
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace TelbeLia
{
	public class BoosterImpPerfectAddition : BoosterBase 
	{
		private float addition = 1;
		public BoosterImpPerfectAddition ()
		{
		}
		protected override bool Excute (object obj)
		{
            ScoringParams sp;
            try
            {
                sp = (ScoringParams)obj;
            }
            catch (Exception)
            {
                // Any other argument type fails the cast and reports no change.
                return false;
            }
			sp.PerfectScoreAddition += addition;
            return true;
		}

        public override void InitInternal(JsonData arguments)
		{
			addition = float.Parse(arguments["Addition"].ToString());
		}
	}
}
