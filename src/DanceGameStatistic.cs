/*
 * Holds a dance result: the score, a rank that stays at -1 until set, and a count for each rating.
 * A rating never added reads as zero, and AddRating casts the raw integer to the rating type.
 */
using System.Collections.Generic;
public class DanceGameStatistic : DataObject
{
	public int score;
	public int rank = -1;
	private Dictionary<DanceRatingType, int> ratingCount = new Dictionary<DanceRatingType, int>();

	public int GetRatingCount(DanceRatingType type)
	{
		if (this.ratingCount.ContainsKey(type))
		{
			return this.ratingCount[type];
		}
		return 0;
	}

	public void AddRating(int rating)
	{
		DanceRatingType danceRatingType = (DanceRatingType)rating;
		if (!this.ratingCount.ContainsKey(danceRatingType))
		{
			this.ratingCount.Add(danceRatingType, 0);
		}
		this.ratingCount[danceRatingType]++;
	}
}
