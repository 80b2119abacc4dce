/*
 * Maps pages to background music: the choose-item, song-manage, select-map, shop and tutorial
 * pages share one main track, and every other page gets an empty path.
 */
#region

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static Config;

#endregion

public class TouchBGMManager : BGMManager
{
    protected override string GetBGM(PageEnum page)
    {
        switch (page)
        {
            case PageEnum.TOUCH_CHOOSE_ITEM:
            case PageEnum.TOUCH_SONG_MANAGE:
            case PageEnum.TOUCH_SELECT_MAP:
            case PageEnum.SHOP_PAGE:
            case PageEnum.TOUCH_TUTORIAL:
                return AudioPathHelper.GetInstance().GetJDCMPhMusMainLp();
        }

        return string.Empty;
    }
}
