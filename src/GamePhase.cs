/// <summary>
/// Game phases, with Invalid first as the default zero value.
/// </summary>
public enum GamePhase
{
    Invalid,

    Setup,
    Investigator,
    Mythos,
}
