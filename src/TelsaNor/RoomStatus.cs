// TelsaNor.RoomStatus: the server's room "status" values as an enum (LoginManager switches on
// the int of each).
namespace TelsaNor
{
    public enum RoomStatus
    {
        Lobby = 0,
        Ready = 1,
        Start = 2,
    }
}
