// Direction: the screen orientation of a mode: HORIZONTAL (landscape, the TV screen) or
// VERTICAL (portrait, the phone modes).
public enum Direction
{
    HORIZONTAL = 0,
    VERTICAL = 1,
}
