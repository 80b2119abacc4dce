/// <summary>
/// A player's room entry: an id, a ready flag, and a room state that starts as UNKNOWN.
/// </summary>
public class PlayerRoomInfoBase : DataObject
{

    public string id = string.Empty;
    public bool ready = false;
    public PlayerRoomState state = PlayerRoomState.UNKNOWN;

    public PlayerRoomInfoBase()
    {

    }
}
