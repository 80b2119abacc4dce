// TimeManager: the game's clocks, all in milliseconds. Client time is the device's Unix time;
// server time is client time plus the offset the server reports in "syncComplete"
// (serverTime = clientTime + clockOffset). The app launch time counts from start-up and does not
// jump with the device clock. Sends ServerTimeSync when the offset arrives and Minute whenever the
// server-time minute changes.
using System;
using System.Diagnostics;

public class TimeManager : Singleton<TimeManager>
{
    private const long MS_PER_MINUTE = 60 * 1000;

    private readonly Stopwatch launchWatch = Stopwatch.StartNew();
    private long serverTimeOffset = 0;
    private bool hasServerOffset = false;
    private bool clientTimeDirty = false;
    private long lastMinute = -1;

    private TimeManager()
    {
        GlobalBehaviour.RegisterUpdateFunc(this, Update);
    }

    /// <summary>
    /// Milliseconds since 1970-01-01 UTC for the given date; a date of unspecified kind is taken
    /// as local time.
    /// </summary>
    public static long GetMSByDate(DateTime date)
    {
        return (long)(date.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds;
    }

    public long GetClientTime()
    {
        return GetMSByDate(DateTime.UtcNow);
    }

    public long GetServerTime()
    {
        return GetClientTime() + serverTimeOffset;
    }

    /// <summary>
    /// The time the game runs on: the server's clock as far as it is known.
    /// </summary>
    public long GetCurrentTime()
    {
        return GetServerTime();
    }

    public string GetCurrentTimeString()
    {
        return DateTime.UnixEpoch.AddMilliseconds(GetCurrentTime()).ToLocalTime().ToString("HH:mm:ss.fff");
    }

    public long GetAppLaunchTime()
    {
        return launchWatch.ElapsedMilliseconds;
    }

    public void SetServerTimeOffset(long offset)
    {
        serverTimeOffset = offset;
        hasServerOffset = true;
        clientTimeDirty = false;
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.ServerTimeSync);
    }

    /// <summary>
    /// The device clock may have moved (e.g. while the app was in the background), so the offset
    /// counts as unsynced until the server sends a new one.
    /// </summary>
    public void SetClientTimeDirty()
    {
        clientTimeDirty = true;
    }

    public bool IsSyncWithServer()
    {
        return hasServerOffset && !clientTimeDirty;
    }

    void Update(float deltaTime)
    {
        long minute = GetCurrentTime() / MS_PER_MINUTE;
        if (minute != lastMinute)
        {
            bool first = lastMinute < 0;
            lastMinute = minute;
            if (!first)
            {
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.Minute);
            }
        }
    }
}
