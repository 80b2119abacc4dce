/*
 * RatingInfo carries an integer rating, where 4 is the value the upgrades below look for.
 * BoosterImp2 turns a rating of 4 into the rating named by the Target argument, and its
 * WillTrigger reports whether a rating is 4.
 */
using System;
using JalveVia;
using LitJson;
namespace TelbeLia
{
	public class RatingInfo
	{
		public int rating;

		public RatingInfo(int _rating)
		{
			this.rating = _rating;
		}
	}
	public class BoosterImp2 : BoosterBase
	{
		/// <summary>
		/// Matched by exact text against Yeah, Perfect, Good, Ok and OK. The default is an empty
		/// string.
		/// </summary>
		private string m_targetRating;

		public BoosterImp2()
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
			// Any rating other than 4 is left as it is and spends no charge.
			if (ratingInfo.rating == 4)
			{
				switch (this.m_targetRating)
				{
				case "Yeah":
					ratingInfo.rating = 0;
					break;
				case "Perfect":
					ratingInfo.rating = 1;
					break;
				case "Good":
					ratingInfo.rating = 2;
					break;
				case "Ok":
				case "OK":
					ratingInfo.rating = 3;
					break;
				// An unknown or empty Target keeps 4 but still returns true, so a charge is spent.
				default:
					ratingInfo.rating = 4;
					break;
				}
				return true;
			}
			return false;
		}

		public override void InitInternal(JsonData arguments)
		{
			this.m_targetRating = BasicFunc.readAsString(arguments, "Target", string.Empty);
		}

		/// <summary>
		/// Returns true only for a RatingInfo whose rating is 4. Any other type returns false.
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
