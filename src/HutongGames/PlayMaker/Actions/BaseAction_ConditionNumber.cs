using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// This has one member fewer than FENVIBEX.MoM.Actions.ConditionTarget, so casting between the
    /// two is valid only up to UnspentThreat.
    /// </summary>
    public enum ConditionTarget
    {
        Round,
        PlayerCount,
        MonsterCount,
        TotalThreat,
        UnspentThreat,
    }

    public enum ConditionOperator
    {
        GreaterThan,
        GreaterThanOrEqualTo,
        LesserThan,
        LesserThanOrEqualTo,
        EqualTo,
    }
}
