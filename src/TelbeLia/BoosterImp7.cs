using System;
using JalveVia;
using LitJson;

namespace TelbeLia
{
	public class BoosterImp7 : BoosterBase
	{
		public BoosterImp7()
		{
		}

		/// <summary>
		/// Changes rating 2 to 1. Any other rating leaves it unchanged and uses nothing.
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
			if (ratingInfo.rating == 2)
			{
				ratingInfo.rating = 1;
				return true;
			}
			return false;
		}

		public override void InitInternal(JsonData arguments)
		{
		}
	}
}
