/// <summary>
/// Three item categories; Common is zero and so the default.
/// </summary>
public enum ItemType
{
    Common,
    Spell,
    Unique,
}
