using UnityEngine;

/// <summary>
/// Holds the localization key and the scroll position at which the credits move to the next screen.
/// </summary>
public class MoM_CreditList : MonoBehaviour {

    // the name of the localization to pull the credits from
    public string CreditNameKey;

    // the position needed to trigger the transition to the next screen.
    public float ScrollEnd;

}
