/*
 * Schedules, cancels and queries local push notifications by calling static methods on Android
 * Java classes through Unity's AndroidJavaClass, creating and disposing one class handle per call.
 * Two helpers build the game's concrete reminders: a series of comeback reminders a few days
 * ahead, and a single reminder for when stamina is full. Each reminder is keyed by a fixed alarm
 * ID, so a later call with the same ID targets the same alarm.
 */
using System;
using UnityEngine;
using LitJson;

public class NotificationManager : Singleton<NotificationManager>
{
    public const string ALARM_ID_TEST1 = "ID_TEST1";
    public const string ALARM_ID_TEST2 = "ID_TEST2";
    const string IOS_KEY_ALARM_ID = "IOS_KEY_ALARM_ID";
    const string ALARM_ID_LOGIN = "ALARM_ID_LOGIN";
    const string ALARM_ID_HPRECOVER = "ALARM_ID_HPRECOVER";

    /// <summary>
    /// Day constants are bit flags that can be OR-ed into a weekMode mask: WORKDAY 31 is 1+2+4+8+16
    /// (Monday to Friday), WEEKEND 96 is 32+64, and EVERYDAY 127 sets all seven bits.
    /// </summary>
    public const int MONDAY = 1;
    public const int TUESDAY = 2;
    public const int WEDNESDAY = 4;
    public const int THURSDAY = 8;
    public const int FRIDAY = 16;
    public const int SATURDAY = 32;
    public const int SUNDAY = 64;
    public const int WORKDAY = 31;
    public const int WEEKEND = 96;
    public const int EVERYDAY = 127;

    /// <summary>
    /// Starts the Java-side notification service, then calls the badge-clearing method, which in
    /// this class only writes a log line.
    /// </summary>
    public void initService()
    {
        AndroidJavaClass androidJc = new AndroidJavaClass ("com.valdemex.pushdemo.LocalNotification");
        androidJc.CallStatic("initService");
        androidJc.Dispose ();
        Singleton<NotificationManager>.GetInstance().iOSClearBadgeNumber();
    }

    /// <summary>
    /// Passes the delay in seconds and the application's product name to Java together with the
    /// message; weekMode and monthMode default to -1 and are forwarded unchanged, and the Java
    /// method's boolean is returned as is.
    /// </summary>
    public bool AlarmInSec(string alarmID, string msg, string ext, int sec, int weekMode = -1, int monthMode = -1)
    {
        Debug.Log(string.Format("AlarmInSec: {0}-{1}-{2}.", alarmID, msg, sec));
        bool ret = false;
        AndroidJavaClass androidJc = new AndroidJavaClass ("com.valdemex.pushdemo.LocalNotification");
        ret = androidJc.CallStatic<bool>("AlarmInSec", alarmID, UnityEngine.Application.productName, msg, ext, sec, weekMode, monthMode);
        androidJc.Dispose ();
        return ret;
    }

    public bool AlarmAtTimeInMillis(string alarmID, string msg, string ext, long mSecDestUTC, int weekMode = -1, int monthMode = -1)
    {
        Debug.Log(string.Format("AlarmAtTimeInMillis: {0}-{1}-{2}.", alarmID, msg, mSecDestUTC));
        bool ret = false;
        DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        // mSecDestUTC counts milliseconds from year 1, as DateTime.Ticks divided by
        // TicksPerMillisecond gives; subtracting the Unix epoch measured the same way
        // (62135596800000 ms) yields Unix milliseconds, which is what Java receives.
        long triggerAtMillis = mSecDestUTC - start.Ticks / TimeSpan.TicksPerMillisecond; 
        AndroidJavaClass androidJc = new AndroidJavaClass("com.valdemex.pushdemo.LocalNotification");
        ret = androidJc.CallStatic<bool>("AlarmAtTimeInMillis", alarmID, UnityEngine.Application.productName, msg, ext, triggerAtMillis, weekMode, monthMode);
        androidJc.Dispose();
        return ret;
    }

    public void unscheduleLocalNotificationWithID(string alarm_id)
    {
        // Cancellation uses a different Java class from the one that schedules, and looks the
        // alarm up by the same alarm ID.
        AndroidJavaClass androidJc = new AndroidJavaClass ("com.zenvalor.pushclient.NativePushManager");
        bool ret = androidJc.CallStatic<bool>("removeAlarm", alarm_id);
        androidJc.Dispose ();
    }

    public void iOSClearBadgeNumber()
    {
        Debug.Log(" ~~~ iOSClearBadgeNumber ");
    }

    public void DoLocalNotificationLogin()
    {
        int iNowYear = DateTime.Now.Year;
        int iNowMonth = DateTime.Now.Month;
        int iNowDay = DateTime.Now.Day;
        string msg;
        msg = "你有好久没有一起跳舞了，快上线来一起舞蹈吧.";

        // An exception in any iteration stops the loop, so the remaining reminders are not
        // scheduled, and it is only logged.
        try
        {
            // Example: called on the 10th of a month, the loop schedules 09:00 local time on the
            // 13th, 14th and 15th under ALARM_ID_LOGIN0, ALARM_ID_LOGIN1 and ALARM_ID_LOGIN2;
            // AddDays rolls over month ends.
            for (int i = 0; i < 3; i++)
            {       
                DateTime timeTemp = new DateTime(iNowYear, iNowMonth, iNowDay, 9, 00, 00, DateTimeKind.Local);
                timeTemp = timeTemp.AddDays(3 + i).ToUniversalTime();
                // The UTC time becomes milliseconds from year 1, the form AlarmAtTimeInMillis
                // expects.
                long longTime = timeTemp.Ticks / TimeSpan.TicksPerMillisecond;
                AlarmAtTimeInMillis(ALARM_ID_LOGIN + i, msg, string.Empty, longTime);
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(" - ERROR NotificationLogin:" + e.ToString());
            UnityEngine.Debug.Log(e.StackTrace);
        }
    }

    public void DoLocalNotificationHPRecover(int inSec)
    {
        UnityEngine.Debug.Log("DoLocalNotificationHPRecover:" + inSec);
        try
        {
            string msg;
            msg = "您的体力恢复满了，快来继续挑战吧";
                
            // Zero or negative seconds means nothing is pending, so the alarm is cancelled;
            // otherwise it is set to fire inSec seconds from now, always under the same ID.
            if (inSec <= 0)
            {
                unscheduleLocalNotificationWithID(ALARM_ID_HPRECOVER);
                UnityEngine.Debug.Log("cancel schedule: ALARM_ID_HPRECOVER");
            }
            else
            {
                AlarmInSec(ALARM_ID_HPRECOVER, msg, string.Empty, inSec);
                UnityEngine.Debug.Log("~~~~~ set schedule: ALARM_ID_HPRECOVERin : " + inSec.ToString() + "secs");
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(inSec + " - ERROR NotificationHPRecover:" + e.ToString());
            UnityEngine.Debug.Log(e.StackTrace);
        }
    }


    public string getDeviceToken() {
        
        // Returns the device ID string that the Java push client reports, unchanged.
        AndroidJavaClass javaClass = new AndroidJavaClass ("com.zenvalor.pushclient.PushManager");
        string id = javaClass.CallStatic<string> ("getDevId");
        javaClass.Dispose ();
        return id;
    
    }
}
