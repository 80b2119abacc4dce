using System;
using JalveVia;
using LitJson;

namespace TelbeLia
{
	public class BoosterImp4 : BoosterBase
	{
		public BoosterImp4()
		{
		}

		/// <summary>
		/// Changes rating 4 to 1 and counts a use only when the rating was 4.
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
			if (ratingInfo.rating == 4)
			{
				ratingInfo.rating = 1;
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
			return ratingInfo.rating == 4;
		}
	}
}
