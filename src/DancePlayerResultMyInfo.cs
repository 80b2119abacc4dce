/*
 * Fills the local player's summary panel with rank, score, stars and the coin and energy rewards
 * taken from a result entry. The name and icon come from UserManager's current player, not from
 * the entry.
 */
using UnityEngine;
using UnityEngine.UI;
using JalveVia;

public class DancePlayerResultMyInfo : MonoBehaviourExtend
{
    [SerializeField]
    private Text rankText;

    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text scoreText;

    [SerializeField]
    private GameObject[] starList;

    [SerializeField]
    private GameObject coinRewardObj;

    [SerializeField]
    private GameObject energyRewardObj;

    [SerializeField]
    private Text coinRewardText;

    [SerializeField]
    private Text energyRewardText;


	public void SetData(PlayerGameResultData data)
    {
        rankText.text = data.rank.ToString();

        UserPlayer myself = Singleton<UserManager>.GetInstance().CurrentUserPlayer;
        // Icon and name always show the current local user, whatever player the data belongs to.
        BasicFunc.LoadImage(iconImage, myself.CurrentAvatar.AvatarIcon, true);

        nameText.text = myself.Name;

        scoreText.text = data.score.ToString();

        int starCount = GameRule.GetStarByScore(data.score);
        // Star objects at or above the earned count are hidden and lower ones are left as they
        // are. For example, 2 stars with 3 objects hides only index 2.
        for (int i = 0; i < starList.Length; ++i)
        {
            if (i >= starCount)
            {
                starList[i].gameObject.SetActive(false);
            }
        }

        int coinReward = data.GetReward(CurrencyType.Coin);
        int energyReward = data.GetReward(ItemType.Energy);

        // Each reward block shows only for a positive amount, though both texts are still written.
        coinRewardObj.SetActive(coinReward > 0);
        energyRewardObj.SetActive(energyReward > 0);

        coinRewardText.text = coinReward.ToString();
        energyRewardText.text = energyReward.ToString();
	}
}
