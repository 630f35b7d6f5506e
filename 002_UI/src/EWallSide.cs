/// <summary>
/// Side of the field a wall lies on (Top is +z, Left is -x), including the corners where two
/// walls meet; Unknown when no side applies.
/// </summary>
public enum EWallSide
{
    Left,
    Right,
    Top,
    Bottom,
    TopLeft,
    TopRight,
    BtmLeft,
    BtmRight,
    Unknown
}
