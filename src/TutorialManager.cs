// TutorialManager: the first-run tutorial state of the player. It comes from the "tutorial" object
// of the hello reply ({modeChosen, finished, neverShow, touchEntered, touchGamePlayed}, all bools)
// and every change is saved back with "setPlayerProp" {tutorial}.
using LitJson;

public class TutorialManager : Singleton<TutorialManager>
{
    private const string MODE_CHOSEN = "modeChosen";
    private const string FINISHED = "finished";
    private const string NEVER_SHOW = "neverShow";
    private const string TOUCH_ENTERED = "touchEntered";
    private const string TOUCH_GAME_PLAYED = "touchGamePlayed";

    private bool modeChosen;
    private bool finished;
    private bool neverShow;
    private bool touchEntered;
    private bool touchGamePlayed;

    private TutorialManager()
    {
    }

    /// <summary>
    /// A player with no tutorial data starts the tutorial from the beginning.
    /// </summary>
    public void InitTutorialInfo(JsonData tutorial)
    {
        modeChosen = ReadFlag(tutorial, MODE_CHOSEN);
        finished = ReadFlag(tutorial, FINISHED);
        neverShow = ReadFlag(tutorial, NEVER_SHOW);
        touchEntered = ReadFlag(tutorial, TOUCH_ENTERED);
        touchGamePlayed = ReadFlag(tutorial, TOUCH_GAME_PLAYED);
    }

    private static bool ReadFlag(JsonData data, string key)
    {
        if (data == null || !data.IsObject)
        {
            return false;
        }
        return BasicFunc.readAsBoolean(data, key, false);
    }

    public bool NeedShowTutorial()
    {
        return !finished && !neverShow;
    }

    /// <summary>
    /// The home page shows the mode choice of the tutorial until a mode has been picked.
    /// </summary>
    public bool NeedShowChooseMode()
    {
        return NeedShowTutorial() && !modeChosen;
    }

    /// <summary>
    /// A tutorial game that was started but not finished is resumed in touch mode, skipping the
    /// home page.
    /// </summary>
    public bool NeedNoHomePage()
    {
        return NeedShowTutorial() && touchGamePlayed;
    }

    /// <summary>
    /// True while the tutorial is still to be done; the first entry is recorded.
    /// </summary>
    public bool EnterTouchTutorialFirstTime()
    {
        if (!NeedShowTutorial())
        {
            return false;
        }
        if (!touchEntered)
        {
            touchEntered = true;
            Save();
        }
        return true;
    }

    public void EnterTouchGamePlay()
    {
        if (touchGamePlayed)
        {
            return;
        }
        touchGamePlayed = true;
        Save();
    }

    public bool TutorialGameHasStarted()
    {
        return touchGamePlayed;
    }

    /// <summary>
    /// The reward for the tutorial game is given once: asking after that game ends the tutorial.
    /// </summary>
    public bool NeedTutorialReward()
    {
        if (!touchGamePlayed || finished)
        {
            return false;
        }
        finished = true;
        Save();
        return true;
    }

    public void SetModeChosen()
    {
        if (modeChosen)
        {
            return;
        }
        modeChosen = true;
        Save();
    }

    public void SetTutorialFinish()
    {
        if (finished)
        {
            return;
        }
        finished = true;
        Save();
    }

    public void SetNerverShowTutorial()
    {
        if (neverShow)
        {
            return;
        }
        neverShow = true;
        Save();
    }

    /// <summary>
    /// Not connected, the change stays on this device only (sending would report a disconnect).
    /// </summary>
    private void Save()
    {
        if (!ConnectionManager.GetInstance().IsConnected())
        {
            UnityEngine.Debug.LogWarning("tutorial state not saved: not connected");
            return;
        }
        JsonData tutorial = new JsonData();
        tutorial[MODE_CHOSEN] = modeChosen;
        tutorial[FINISHED] = finished;
        tutorial[NEVER_SHOW] = neverShow;
        tutorial[TOUCH_ENTERED] = touchEntered;
        tutorial[TOUCH_GAME_PLAYED] = touchGamePlayed;

        JsonData msg = MessageHelperBase.GetMessageBodyBase(JalveVia.MessageDefinition.MESSAGE_SET_PLAYER_PROP);
        msg["tutorial"] = tutorial;
        ConnectionManager.GetInstance().SendMsg(msg.ToJson());
    }
}
