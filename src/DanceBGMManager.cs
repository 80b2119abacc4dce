/*
 * Picks the background music for a page: the listed pages share one main loop track, and every
 * other page gets an empty string.
 */
using AlleRio;
public class DanceBGMManager : BGMManager
{
	protected override string GetBGM(PageEnum page)
	{
		switch (page)
		{
		case PageEnum.AVATAR_MANAGE_PAGE:
		case PageEnum.QUEST_PAGE:
		case PageEnum.SHOP_PAGE:
		case PageEnum.AVATAR_UNLOCK_PAGE:
		case PageEnum.PLAYER_CREATE_PAGE:
		case PageEnum.TOUCH_CHOOSE_DIFFICULTY:
		case PageEnum.HOME:
		case PageEnum.DANCE_PLAYER_RESULT:
			return AudioPathHelper.GetInstance().GetJDCMPhMusMainLp();
		default:
			return string.Empty;
		}
	}
}
