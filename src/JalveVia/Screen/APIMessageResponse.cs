/*
 * Declares the Screen namespace's message payloads. Where a message matches a Mobile one, the type
 * derives from the Mobile class and adds nothing, so both sides share fields and nested types. The
 * rest derive straight from MessageSend or MessageReceive, including MsgNavigateRes,
 * MsgCloseRoomRes and the dance responses, which reuse a Mobile name without inheriting. Inside
 * this namespace an unqualified name resolves to the Screen type first, so the Mobile prefix is
 * needed to reach the others.
 */
using System.Collections.Generic;

namespace JalveVia.Screen
{
    class MsgGetSettingsReq : Mobile.MsgGetSettingsReq
    {

    }

    /// <summary>
    /// Screen's own hello request, not derived from a Mobile type. cachedSongs starts null, while
    /// region and text start empty.
    /// </summary>
    class MsgHelloReq : MessageSend
    {
        public string region = string.Empty;

        public List<string> cachedSongs;

        public int preferredConnID;

        public string text = string.Empty;
    }

    class MsgReconnectReq : Mobile.MsgReconnectReq
    {

    }

    class MsgFindConnectionIDReq : MessageSend
    {
        public int preferredConnID;
    }

    class MsgNavigateReq : Mobile.MsgNavigateReq
    {

    }

    class MsgGetPlayerPropReq : Mobile.MsgGetPlayerPropReq
    {

    }

    class MsgCloseRoomReq : MessageSend
    {

    }

    class MsgSelectSongReq : Mobile.MsgSelectSongReq
    {

    }

    class MsgStartDanceReq : MessageSend
    {

    }

    class MsgCancelDanceReq : MessageSend
    {

    }

    class MsgNavigateInRoomReq : Mobile.MsgNavigateInRoomReq
    {

    }

    class MsgChangeRoomOwnerReq : MessageSend
    {
        public string owner = string.Empty;
    }

    class MsgKickPlayerReq : MessageSend
    {
        public string player = string.Empty;
    }

    class MsgUgcUploadStartReq : Mobile.MsgUgcUploadStartReq
    {
    }

    class MsgUgcUploadEndReq : Mobile.MsgUgcUploadEndReq
    {
    }

    class MsgUgcListReq : Mobile.MsgUgcListReq
    {
    }

    class MsgUgcDeleteReq : Mobile.MsgUgcDeleteReq
    {
    }

    class MsgGetCurScreenReq : MessageSend
    {
    }

    class MsgGetSettingsRes : Mobile.MsgGetSettingsRes
    {

    }

    /// <summary>
    /// ttl is a long here and in MsgFindConnectionIDRes, whereas MsgGetCurScreenRes keeps its
    /// connIDttl as an int.
    /// </summary>
    class MsgHelloRes : MessageReceive
    {
        public string _id = string.Empty;

        public string television = string.Empty;

        public int connectionID;

        public long ttl;
    }

    class MsgReconnectRes : Mobile.MsgReconnectRes
    {

    }

    class MsgFindConnectionIDRes : MessageReceive
    {
        public int connectionID;

        public long ttl;
    }

    class MsgNavigateRes : MessageReceive
    {

    }

    class MsgGetPlayerPropRes : Mobile.MsgGetPlayerPropRes
    {

    }

    class MsgCloseRoomRes : MessageReceive
    {

    }

    class MsgSelectSongRes : MessageReceive
    {

    }

    class MsgStartDanceRes : MessageReceive
    {

    }

    class MsgCancelDanceRes : MessageReceive
    {

    }

    class MsgNavigateInRoomRes : Mobile.MsgNavigateInRoomRes
    {

    }

    class MsgChangeRoomOwnerRes : MessageReceive
    {

    }

    class MsgKickPlayerRes : MessageReceive
    {

    }

    class MsgUgcUploadStartRes : Mobile.MsgUgcUploadStartRes
    {
    }

    class MsgUgcUploadEndRes : Mobile.MsgUgcUploadEndRes
    {
    }

    class MsgUgcListRes : Mobile.MsgUgcListRes
    {
    }

    class MsgUgcDeleteRes : Mobile.MsgUgcDeleteRes
    {
    }

    /// <summary>
    /// room and ntp reuse Mobile nested types, so this shape changes along with
    /// MsgNotifyCreateRoom._RoomData and MsgGetCurPlayerRes._NtpData.
    /// </summary>
    class MsgGetCurScreenRes : MessageReceive
    {
        public string _id = string.Empty;

        public string television = string.Empty;

        public string playerID = string.Empty;

        public string satellite = string.Empty;

        public string prisma = string.Empty;

        public Mobile.MsgNotifyCreateRoom._RoomData room;

        public int prismaConnectionID;

        public int connID;

        public int connIDttl;

        public string serviceID = string.Empty;

        public long disconnectTime;

        public Mobile.MsgGetCurPlayerRes._NtpData ntp;
    }

    class MsgSync : Mobile.MsgSync
    {

    }

    class MsgSyncNtf : Mobile.MsgSyncNtf
    {

    }

    class MsgSyncCompleteNtf : Mobile.MsgSyncCompleteNtf
    {

    }
}
