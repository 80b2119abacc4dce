/*
 * Holds inspector-assigned asset bundle links for music and sound effects, and returns each link's
 * relativePath string on request. Awake stores the component in a static field, and GetInstance
 * reads it, so GetInstance returns null until a scene copy has woken. Every path getter wraps its
 * read in try/catch. A missing link or a bad index is logged through Debug.LogException and turns
 * into an empty string instead of an exception, so callers must treat an empty path as "no sound".
 * Three getters pick between links: by star number, by app mode and by player count.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class AudioPathHelper : MonoBehaviourExtend
{
    /// <summary>
    /// Set only by Awake. With two copies in a scene, whichever wakes last replaces the other.
    /// </summary>
    private static AudioPathHelper instance;

    /// <summary>
    /// Indexed by star number minus one, so element 0 belongs to one star. The array length sets
    /// the highest star number that returns a path.
    /// </summary>
    [SerializeField]
    private AssetBundleLinkProperty[] star;
    /// <summary>
    /// Returned for every app mode except Monitor, which gets goldMove_2s instead.
    /// </summary>
    [SerializeField]
    private AssetBundleLinkProperty goldMove_1s;
    [SerializeField]
    private AssetBundleLinkProperty goldMove_2s;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhMusMainLp;
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebMusTitleLp;
    [SerializeField]
    private AssetBundleLinkProperty JDCMCmMusRecapOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebMusRecapRnd01Lp;
    /// <summary>
    /// Served by GetSongPreview rather than a getter named after the field. Keep that pairing in
    /// mind when renaming either one.
    /// </summary>
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebMusReviewUnk;
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebUiCoverRolloverRnd;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUiCountdownOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUiCountdownFinalOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUiTouchOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebUiPageForwOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebUiPageBackwOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhResultOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMCmUiMainValidBackOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMCmUicheckOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMCmUiUncheckOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMcmUiCrownOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUiSongUnlockOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMCmUiMainValid;

    /// <summary>
    /// Read by GetJDCHudGoldMoveIntro, and the next field by GetJDCHudGoldMove. The getter names
    /// differ from the field names, so search by the field when rewiring.
    /// </summary>
    [SerializeField]
    private AssetBundleLinkProperty JDCMudGoldMoveIntro;
    [SerializeField]
    private AssetBundleLinkProperty JDCMudGoldMove;
    /// <summary>
    /// The four Enter fields map one-to-one to player counts 1 through 4 in
    /// GetJDCMWebMusRivalRecapEnter. JDCMWebMusRecapMoreThan4Os below covers every other count.
    /// </summary>
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebMusRivalRecapEnter1p;
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebMusRivalRecapEnter2p;
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebMusRivalRecapEnter3p;
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebMusRivalRecapEnter4p;
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebMusRivalRecapGaugeOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMCmUiRecapGauge;
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebMusRivalRecapEndingOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebUiRecapBannerOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMWebMusRecapMoreThan4Os;
    [SerializeField]
    private AssetBundleLinkProperty JDCMcmUiRecapCrown;

    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUiConGlissOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUiConRes;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUiConSlideOs;

    [SerializeField]
    private AssetBundleLinkProperty JDCMCmUiAvatarUnLock;

    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUiCustumeUnLock;

    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUiLevelUp;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUiRankUp;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUiCurrencyOs;

    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUISlideVertiOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUISlideHoriOs;

    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUiPageBackw;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUIMiniSqOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUIPopInOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUIPopOutOs;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhUiPageForw;
    [SerializeField]
    private AssetBundleLinkProperty JDCMPhMuscLoginLp;

    /// <summary>
    /// Returns null before any Awake has run, so callers that run earlier in the frame order must
    /// check the result.
    /// </summary>
    public static AudioPathHelper GetInstance()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Converts the 1-based star number to an array index. For example, starNumber 3 reads star[2].
    /// With starNumber 0, -1 or anything above the array length, the index is out of range. The
    /// exception is caught and logged, and an empty string is returned. An unassigned array or
    /// element ends the same way.
    /// </summary>
    public string GetStarAudio(int starNumber)
    {
        try
        {
            // The path is read from the link on each call, not cached, so a link changed at
            // runtime takes effect on the next call.
            return star[starNumber - 1].relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            // An empty string is the failure signal shared by every getter here, not a valid path.
            return string.Empty;
        }
    }

    /// <summary>
    /// Picks the two-second clip in Monitor mode and the one-second clip otherwise. If
    /// AppModeManager.GetInstance returns null, the resulting NullReferenceException is caught and
    /// an empty string is returned.
    /// </summary>
    public string GetGoldMoveAudio()
    {
        try
        {
            // The mode is queried on every call, so a mode change between calls switches the clip
            // without any reset here.
            AppMode appMode = AppModeManager.GetInstance().GetAppMode();
             
            if(appMode == AppMode.Monitor)
            {
                return goldMove_2s.relativePath;
            }

            return goldMove_1s.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }

    /// <summary>
    /// From here on, most getters return one field's path under the same catch-and-log fallback.
    /// Adding a sound takes three steps: a serialized field, an assignment in the inspector, and a
    /// getter of this shape. A field left unassigned shows up only as a logged exception at call
    /// time.
    /// </summary>
    public string GetJDCMPhMusMainLp()
    {
        try
        {
            return JDCMPhMusMainLp.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }

    public string GetJDCMWebMusTitleLp()
    {
        try
        {
            return JDCMWebMusTitleLp.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }

    public string GetJDCMWebMusRecapRnd01Lp()
    {
        try
        {
            return JDCMWebMusRecapRnd01Lp.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }

    public string GetJDCMCmMusRecapOs()
    {
        try
        {
            return JDCMCmMusRecapOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    /// <summary>
    /// Despite its name, it reads JDCMWebMusReviewUnk; no field is called SongPreview.
    /// </summary>
    public string GetSongPreview()
    {
        try
        {
            return JDCMWebMusReviewUnk.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMWebUiCoverRolloverRnd()
    {
        try
        {
            return JDCMWebUiCoverRolloverRnd.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }

    public string GetJDCMPhUiCountdownOs()
    {
        try
        {
            return JDCMPhUiCountdownOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUiCountdownFinalOs()
    {
        try
        {
            return JDCMPhUiCountdownFinalOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUiTouchOs()
    {
        try
        {
            return JDCMPhUiTouchOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    /// <summary>
    /// This Web page-forward link is a separate field from JDCMPhUiPageForw further down. Each has
    /// its own getter, so pick the one matching the screen being wired.
    /// </summary>
    public string GetJDCMWebUiPageForwOs()
    {
        try
        {
            return JDCMWebUiPageForwOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMWebUiPageBackwOs()
    {
        try
        {
            return JDCMWebUiPageBackwOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }

    public string GetJDCMPhResultOs()
    {
        try
        {
            return JDCMPhResultOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMCmUiMainValidBackOs()
    {
        try
        {
            return JDCMCmUiMainValidBackOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMCmUicheckOs()
    {
        try
        {
            return JDCMCmUicheckOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }

    public string GetJDCMCmUiUncheckOs()
    {
        try
        {
            return JDCMCmUiUncheckOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMcmUiCrownOs()
    {
        try
        {
            return JDCMcmUiCrownOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUiSongUnlockOs()
    {
        try
        {
            return JDCMPhUiSongUnlockOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMCmUiMainValid()
    {
        try
        {
            return JDCMCmUiMainValid.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    /// <summary>
    /// The method name says Hud, but the field it reads is JDCMudGoldMoveIntro.
    /// </summary>
    public string GetJDCHudGoldMoveIntro()
    {
        try
        {
            return JDCMudGoldMoveIntro.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCHudGoldMove()
    {
        try
        {
            return JDCMudGoldMove.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    /// <summary>
    /// Maps a player count to its entry sound. For example, 3 returns the 3p path, and 5 returns
    /// the more-than-four path.
    /// </summary>
    public string GetJDCMWebMusRivalRecapEnter(int playerCount)
    {
        try
        {
            switch (playerCount)
            {
                case 1: return JDCMWebMusRivalRecapEnter1p.relativePath;
                case 2: return JDCMWebMusRivalRecapEnter2p.relativePath;
                case 3: return JDCMWebMusRivalRecapEnter3p.relativePath;
                case 4: return JDCMWebMusRivalRecapEnter4p.relativePath;
                // Every count outside 1 to 4 lands here, including 0 and negative values, not only
                // counts above four.
                default: return JDCMWebMusRecapMoreThan4Os.relativePath;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }

    }
    /// <summary>
    /// The rival gauge link and JDCMCmUiRecapGauge below are two independent fields, each with its
    /// own getter.
    /// </summary>
    public string GetJDCMWebMusRivalRecapGaugeOs()
    {
        try
        {
            return JDCMWebMusRivalRecapGaugeOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMCmUiRecapGauge()
    {
        try
        {
            return JDCMCmUiRecapGauge.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMWebMusRivalRecapEndingOs()
    {
        try
        {
            return JDCMWebMusRivalRecapEndingOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMWebUiRecapBannerOs()
    {
        try
        {
            return JDCMWebUiRecapBannerOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMcmUiRecapCrown()
    {
        try
        {
            return JDCMcmUiRecapCrown.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    /// <summary>
    /// Gliss, Res and Slide form a group of three independent links, each served by its own getter
    /// below.
    /// </summary>
    public string GetJDCMPhUiConGlissOs()
    {
        try
        {
            return JDCMPhUiConGlissOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUiConRes()
    {
        try
        {
            return JDCMPhUiConRes.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUiConSlideOs()
    {
        try
        {
            return JDCMPhUiConSlideOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    /// <summary>
    /// The Cm avatar unlock and the Ph costume unlock below are separate fields, spelled here as
    /// they stand in the class.
    /// </summary>
    public string GetJDCMCmUiAvatarUnLock()
    {
        try
        {
            return JDCMCmUiAvatarUnLock.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUiCustumeUnLock()
    {
        try
        {
            return JDCMPhUiCustumeUnLock.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUiLevelUp()
    {
        try
        {
            return JDCMPhUiLevelUp.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUiRankUp()
    {
        try
        {
            return JDCMPhUiRankUp.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUiCurrencyOs()
    {
        try
        {
            return JDCMPhUiCurrencyOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUISlideVertiOs()
    {
        try
        {
            return JDCMPhUISlideVertiOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUISlideHoriOs()
    {
        try
        {
            return JDCMPhUISlideHoriOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    /// <summary>
    /// Distinct from GetJDCMWebUiPageBackwOs above. The Ph and Web page sounds come from different
    /// links.
    /// </summary>
    public string GetJDCMPhUiPageBackw()
    {
        try
        {
            return JDCMPhUiPageBackw.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUIMiniSqOs()
    {
        try
        {
            return JDCMPhUIMiniSqOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUIPopInOs()
    {
        try
        {
            return JDCMPhUIPopInOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUIPopOutOs()
    {
        try
        {
            return JDCMPhUIPopOutOs.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    public string GetJDCMPhUiPageForw()
    {
        try
        {
            return JDCMPhUiPageForw.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
    /// <summary>
    /// The last getter follows the same pattern. An unassigned link logs an exception and yields an
    /// empty string.
    /// </summary>
    public string GetJDCMPhMuscLoginLp()
    {
        try
        {
            return JDCMPhMuscLoginLp.relativePath;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }
}
