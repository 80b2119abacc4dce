/*
 * Fills an avatar detail view from a PlayerAvatar: name, stars, rank banner, level and, when
 * hasSkill is set, the skill fields. Validation also checks the skill fields only when hasSkill is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using JalveVia;

namespace JalveVia
{
public class AvatarInfoComponent : MonoBehaviourUICheckable
{

    public Text avatarName;
    public Image RankBanner;
	public Sprite[] RankBannerSprites;
    public Text avatarLevel;
	public AvatarStarComponent starComponent;

	public Text skillName;
	public Text skillDesc;
	public Text skillLevel;
	public Image skillIcon;

	PlayerAvatar m_currentSelectAvatar;
    [SerializeField]
    private bool hasSkill = true;
	protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
    {
		base.checkUIValidation(uiCheck).contains(avatarName, "Avatar Name")
			.contains(starComponent, "Star Component")
			.contains(RankBanner, "Rank Banner")
			.contains(avatarLevel, string.Empty)
			.and(RankBannerSprites != null && RankBannerSprites.Length >= 5, "RankBannerSprites should have 5 sprites, element 0 for first rank");

        if (hasSkill)
		uiCheck.contains(skillName, "Skill Name")
			.contains(skillDesc, "Skill Desc")
			.contains(skillLevel, "Skill Level")
			.contains(skillIcon, "Skill Icon");

        return uiCheck;
    }

    public void updateAvatar(PlayerAvatar data)
    {
		if (m_currentSelectAvatar != data)
		{
			m_currentSelectAvatar = data;
		}

        // A null avatar leaves every field showing the previous avatar.
        if (data != null)
        {
            avatarName.text = data.Name;
			starComponent.SetStar((data.Rank), data.MaxRank);
            // Rank Indication
			RankBanner.sprite = RankBannerSprites[data.Rank-1];

            // Shows the level against the current limit, for example "12/40".
            avatarLevel.text = data.Level + "/" + data.CurrentLevelLimit;

            if (hasSkill)
            {

                skillName.text = data.Skill_Name;
                skillDesc.text = data.Skill_Desc;
                // The skill level shown is the avatar's rank, for example "LV 3".
                skillLevel.text = "LV " + data.Rank;

                BasicFunc.LoadImage(skillIcon, data.Skill_Icon);
            }

        }
    }

}
}
