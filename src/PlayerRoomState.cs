// PlayerRoomState: where a player stands in a room: unknown yet, in the room, in it but away
// from the keyboard, not in the room, or offline.
public enum PlayerRoomState
{
    UNKNOWN = 0,
    IN_ROOM = 1,
    IN_BUT_AFK = 2,
    NOT_IN_ROOM = 3,
    OFFLINE = 4,
}
