// RoomStatus: a room's status as the int that RoomBase.AdvanceStatusTo takes (the server's
// "status": 0 lobby, 1 ready, 2 started; see TelsaNor.RoomStatus).
public static class RoomStatus
{
    public const int LOBBY = 0;
}
