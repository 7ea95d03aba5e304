/// <summary>
/// Two tile outlines; Square is zero and so the default.
/// </summary>
public enum MapTileShape
{
    Square,
    Rect,
}
