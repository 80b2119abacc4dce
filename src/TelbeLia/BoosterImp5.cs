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

		/// <summary>
		/// Changes rating 3 to 2 and counts a use only when the rating was 3.
		/// </summary>
		protected override bool Excute(object obj)
		{
			object obj2;
			try
			{
				obj2 = (RatingInfo)obj;
			}
			catch (Exception ex)
			{
				return false;
			}
			RatingInfo ratingInfo = (RatingInfo)obj2;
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

		protected virtual bool WillTrigger(object obj)
		{
			object obj2;
			try
			{
				obj2 = (RatingInfo)obj;
			}
			catch (Exception ex)
			{
				return false;
			}
			RatingInfo ratingInfo = (RatingInfo)obj2;
			return ratingInfo.rating == 3;
		}
	}
}
