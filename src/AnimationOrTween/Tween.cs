using UnityEngine;

namespace AnimationOrTween
{
    /// <summary>
    /// This defines things like the game object to activate when the tween plays.
    /// If nothing like this is specified, the entire script is disabled.
    /// </summary>

    public enum EnableCondition
    {
        /// <summary>
        /// DoNothing is 0, so it is the default when nothing is set.
        /// </summary>
        DoNothing,
        EnableThenPlay,
        IgnoreDisabledState,
    }

    /// <summary>
    /// This defines what happens when the tween is finished playing.
    /// By default the object's script is disabled, but if needed
    /// a game object can be set to be enabled or disabled, and if
    /// disabled it can also deactivate itself afterwards.
    /// </summary>

    public enum DisableCondition
    {
        /// <summary>
        /// The signs here match Direction, with -1 for reverse and 1 for forward, so the two enums
        /// can be compared by value.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }

    /// <summary>
    /// Direction to play tweens in.
    /// </summary>

    public enum Direction
    {
        /// <summary>
        /// Toggle is 0, so it is the default; Reverse and Forward are -1 and 1 so they can be used
        /// as a sign.
        /// </summary>
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }

    /// <summary>
    /// What to do when onlick methods are called.
    /// </summary>

    public enum Trigger
    {
        /// <summary>
        /// The value order matters where these are stored as ints; new triggers belong at the end.
        /// </summary>
        OnClick,    // Play when the mouse clicks on the trigger's collider
        OnHover,    // Play when the mouse hovers over the trigger's collider
        OnPress,    // Play when the mouse presses down or releases on the collider
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,  // Play when the mouse double-clicks on this object
        OnSelect,   // Play when the mouse selects/deselects this object (pass true/false as the 'state')
        OnSelectTrue,   // Play when selection becomes true
        OnSelectFalse,  // Play when selection becomes false
    }
}
