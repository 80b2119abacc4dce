// DanceRatingType: the rating of one dance move. The int comes from the motion-scoring library
// and is cast straight to this enum; the robot sends 1..3 as increasing ratings (30/60/90 points),
// and PlayingPage indexes its rating prefabs by the value. MISS..PERFECT run from 0, YEAH is the
// gold move; NULL (no rating yet) is negative, so it indexes nothing. The server names are the
// lower-case names (see EnumNameInProtocolHelper).
public enum DanceRatingType
{
    NULL = -1,
    MISS = 0,
    OK = 1,
    GOOD = 2,
    PERFECT = 3,
    YEAH = 4,
}
