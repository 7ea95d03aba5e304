/*
 * Loop ids, each tagged with a Description attribute string that code can read by reflection.
 */
using System.ComponentModel;

public enum LoopID
{
    [Description("")]
    Invalid = 0,

    [Description("7")]
    Ambient_GameViewAtmosphere,
    [Description("1")]
    Ambient_MainMenu,
    [Description("1")]
    Ambient_Setup,
    [Description("1")]
    Ambient_Transition,
}
