// GameType: the two ways to play a song, with the phone camera (DANCE) or on the touch screen
// (TOUCH). The server names are "dance" and "touch" (see EnumNameInProtocolHelper).
public enum GameType
{
    DANCE = 0,
    TOUCH = 1,
}
