/*
 * Raises a rating of 2 to 1 and spends a charge. Other ratings and argument types return false,
 * and it reads no JSON arguments.
 */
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
