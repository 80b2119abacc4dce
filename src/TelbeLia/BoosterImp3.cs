/*
 * Raises a rating of 4 to 2 and spends a charge. Any other rating, or any argument that is not a
 * RatingInfo, is left as it is and returns false.
 */
using System;
using JalveVia;
using LitJson;

namespace TelbeLia
{
	public class BoosterImp3 : BoosterBase
	{
		public BoosterImp3()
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
			if (ratingInfo.rating == 4)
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
		/// Returns true for a RatingInfo whose rating is 4, the same rating Excute changes.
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
			return ratingInfo.rating == 4;
		}
	}
}
