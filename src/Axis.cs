// Axis: the axis a rotation turns about (BasicFunc.SetRotation).
public enum Axis
{
    X = 0,
    Y = 1,
    Z = 2,
}
