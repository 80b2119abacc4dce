// SPECIAL_STATE: special avatar moods; the lower-case name is the Live2D motion group played.
public enum SPECIAL_STATE
{
    HELLO = 0,
    HAPPY = 1,
}
