using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// These have the same shape as the delegates in FENVIBEX.MoM.Actions, but they are different
    /// types.
    /// </summary>
    public delegate bool Condition(int input);
    public delegate bool Operator(int input, int value);
}
