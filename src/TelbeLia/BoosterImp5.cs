/*
 * Raises a rating of 3 to 2 and spends a charge. All other ratings and argument types are left
 * unchanged and return false.
 */
using System;
using JalveVia;
using LitJson;

namespace TelbeLia
{
	public class BoosterImp5 : BoosterBase
	{
		public BoosterImp5()
		{
		}

		protected override bool Excute(object obj)
		{
			RatingInfo ratingInfo;
			try
			{
				ratingInfo = (RatingInfo)obj;
			}
			catch (Exception ex)
			{
				return false;
			}
			if (ratingInfo.rating == 3)
			{
				ratingInfo.rating = 2;
				return true;
			}
			return false;
		}

		public override void InitInternal(JsonData arguments)
		{
		}

		/// <summary>
		/// Returns true for a RatingInfo whose rating is 3, the same rating Excute changes.
		/// </summary>
		protected virtual bool WillTrigger(object obj)
		{
			RatingInfo ratingInfo;
			try
			{
				ratingInfo = (RatingInfo)obj;
			}
			catch (Exception ex)
			{
				return false;
			}
			return ratingInfo.rating == 3;
		}
	}
}
