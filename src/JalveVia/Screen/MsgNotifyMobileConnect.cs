/*
 * Message types for notifications received on the screen side. Some add their own fields to
 * MessageReceive; the rest subclass the matching JalveVia.Mobile message without change, so the
 * same payload gets a type in this namespace.
 */
using System.Collections.Generic;

namespace JalveVia.Screen
{
    class MsgNotifyMobileConnect : MessageReceive
    {
        /// <summary>
        /// String fields start as an empty string rather than null.
        /// </summary>
        public string player = string.Empty;
    }

    class MsgNotifyMobileDisconnect : MessageReceive
    {
        public string player = string.Empty;
    }

    class MsgNotifyNavigate : JalveVia.Mobile.MsgNotifyNavigate
    {

    }

    class MsgNotifyAfk : JalveVia.Mobile.MsgNotifyAfk
    {

    }

    class MsgNotifyMaintenance : JalveVia.Mobile.MsgNotifyMaintenance
    {

    }

    class MsgNotifyUnlockedSongs : JalveVia.Mobile.MsgNotifyUnlockedSongs
    {

    }

    class MsgNotifyExtendVIP : JalveVia.Mobile.MsgNotifyExtendVIP
    {

    }

    class MsgNotifyCreateRoom : JalveVia.Mobile.MsgNotifyCreateRoom
    {

    }

    class MsgNotifyRoomClose : JalveVia.Mobile.MsgNotifyRoomClose
    {

    }

    class MsgNotifyJoinRoom : JalveVia.Mobile.MsgNotifyJoinRoom
    {

    }

    class MsgNotifyLeaveRoom : JalveVia.Mobile.MsgNotifyLeaveRoom
    {

    }

    class MsgNotifySelectSong : MessageReceive
    {
        public int coach;
        /// <summary>
        /// The list fields have no initializer, so they stay null unless set.
        /// </summary>
        public List<int> coaches;
        public string song = string.Empty;
        public List<string> players;
    }

    class MsgNotifySetCoach : MessageReceive
    {
        public int coach;
        public List<int> coaches;
        public string sender=string.Empty;
    }

    class MsgNotifyPerfects : MessageReceive
    {
        public string playerID = string.Empty;
    }

    class MsgNotifyStar : MessageReceive
    {
        public int star;
    }

    class MsgNotifyStartDance : JalveVia.Mobile.MsgNotifyStartDance
    {

    }

    /// <summary>
    /// Carries no fields of its own; the message type alone is the notification.
    /// </summary>
    class MsgNotifyCancelDance : MessageReceive
    {

    }

    class MsgNotifyScore : JalveVia.Mobile.MsgNotifyScore
    {

    }

    class MsgNotifyDanceEnd : JalveVia.Mobile.MsgNotifyDanceEnd
    {

    }

    class MsgNotifyMatchResult : JalveVia.Mobile.MsgNotifyMatchResult
    {

    }
}
