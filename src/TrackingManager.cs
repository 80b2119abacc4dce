// TrackingManager: a plain stand-in. The game reports loading progress, funnel check points,
// tutorial steps, button clicks, purchases and plays here; there is no tracking server, so each
// event is only written to the log with its values.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each game event becomes one log line. Every public Send method passes a fixed event name and its
/// own arguments, in order, to the private Send helper, which does all the formatting. Init only
/// sets a flag. Events sent before Init are still logged, but tagged as such. Apart from that flag
/// nothing is kept, and nothing is queued or retried.
/// </summary>
public class TrackingManager : Singleton<TrackingManager>
{
    private bool inited = false;

    private TrackingManager()
    {
    }

    public void Init()
    {
        // The flag is set before the call, so the Init line itself carries no "(before Init)" tag.
        inited = true;
        Send("Init");
    }

    /// <summary>
    /// Example: Send("PlayMusic", "s1", 2) gives "[Tracking] PlayMusic : s1, 2", and with no values
    /// only "[Tracking] PlayMusic". string.Join calls ToString on each value, so null values come
    /// out empty.
    /// </summary>
    private void Send(string eventName, params object[] values)
    {
        string text = "[Tracking] " + eventName;
        if (values.Length > 0)
        {
            text += " : " + string.Join(", ", values);
        }
        // Events sent early are not dropped; they are only marked, so the order of calls never
        // loses a line.
        if (!inited)
        {
            text += " (before Init)";
        }
        Debug.Log(text);
    }

    public void SendCheck_Point1_Welcome() { Send("Check_Point1_Welcome"); }
    public void SendCheck_Point2_Named() { Send("Check_Point2_Named"); }
    public void SendCheck_Point2_Named_Error() { Send("Check_Point2_Named_Error"); }
    public void SendCheck_Point3_Character() { Send("Check_Point3_Character"); }
    public void SendCheck_Point4_Mode() { Send("Check_Point4_Mode"); }
    public void SendCheck_Point5_Startgame() { Send("Check_Point5_Startgame"); }

    public void SendAfter_Point4_Dancemode() { Send("After_Point4_Dancemode"); }
    public void SendAfter_Point4_Touchmode() { Send("After_Point4_Touchmode"); }
    public void SendAfter_Point4_Stage() { Send("After_Point4_Stage"); }
    public void SendAfter_Point4_stage_Tap() { Send("After_Point4_stage_Tap"); }
    public void SendAfter_Point4_stage_Swipe() { Send("After_Point4_stage_Swipe"); }
    public void SendAfter_Point4_stage_Circle() { Send("After_Point4_stage_Circle"); }
    public void SendAfter_Point4_stage_Fevertime() { Send("After_Point4_stage_Fevertime"); }

    public void SendLaunchloadingStart(string progress) { Send("Launchloading_Start", progress); }
    public void SendLaunchloading2(string progress, int duration) { Send("Launchloading_2", progress, duration); }
    public void SendLaunchloading3(string progress, int duration) { Send("Launchloading_3", progress, duration); }
    public void SendLaunchloadingEnd(string progress, int duration) { Send("Launchloading_End", progress, duration); }
    public void SendTouchmodeDownload2(string progress, int duration) { Send("TouchmodeDownload_2", progress, duration); }
    public void SendTouchmodeDownload3(string progress, int duration) { Send("TouchmodeDownload_3", progress, duration); }
    public void SendTouchmodeDownloadEnd(string progress, int duration) { Send("TouchmodeDownload_End", progress, duration); }

    public void SendTutorialStart() { Send("TutorialStart"); }
    public void SendTutorialSkip() { Send("TutorialSkip"); }
    public void SendTutorialEnd() { Send("TutorialEnd"); }

    public void SendDanceModeButtonClick() { Send("DanceModeButtonClick"); }
    public void SendTouchModeButtonClick() { Send("TouchModeButtonClick"); }
    public void SendAvatarButtonClick() { Send("AvatarButtonClick"); }

    public void SendCreateCharacter(string name) { Send("CreateCharacter", name); }
    public void SendChooseAvatar(string avatar) { Send("ChooseAvatar", avatar); }

    /// <summary>
    /// Cost and item data arrive as strings and are logged exactly as given.
    /// </summary>
    public void SendAvatarUnlock(string currency, string cost, string name, string itemID)
    {
        Send("AvatarUnlock", currency, cost, name, itemID);
    }

    public void SendAvatarLevelup(string currency, string cost, string name, string level)
    {
        Send("AvatarLevelup", currency, cost, name, level);
    }

    public void SendPlayMusic(string songID, int songLevel) { Send("PlayMusic", songID, songLevel); }
    public void SendPlayMusicFinish(string songID, int songLevel) { Send("PlayMusicFinish", songID, songLevel); }
    public void SendPlayMusicFailed(string songID, int songLevel) { Send("PlayMusicFailed", songID, songLevel); }

    public void SendUseItem(List<string> items)
    {
        // The list is folded into a single value joined with "|", so ["a","b"] logs "UseItem :
        // a|b". A null or empty list still logs "UseItem : " with an empty value, because Send
        // gets one argument.
        Send("UseItem", items == null ? string.Empty : string.Join("|", items));
    }

    public void SendPay(float amount, string goodsID, int count, float price, string payMethod)
    {
        // Floats are written by ToString, so their decimal separator follows the current culture.
        Send("Pay", amount, goodsID, count, price, payMethod);
    }
}
