namespace HutongGames.PlayMaker.Actions
{
  /// <summary>
  /// Processes the event when a bool variable is set to the desired value
  /// </summary>
  [ActionCategory("Obsolete")]
  public class WaitForFlag : FsmStateAction
  {
    /// <summary>
    /// Target bool value
    /// </summary>
    [RequiredField]
    [UIHint(UIHint.Variable)]
    [Tooltip("The Bool variable to wait on.")]
    public FsmBool boolVariable;

    /// <summary>
    /// The value the bool variable must hold before EventToFire is sent. It is true by default.
    /// </summary>
    public bool Value = true;

    /// <summary>
    /// Event to fire when the bool matches the desired value
    /// </summary>
    [Tooltip("Event to send if the Flag is true changes.")]
    public FsmEvent EventToFire;

    /// <summary>
    /// Reset the target bool
    /// </summary>
    public override void Reset()
    {
      this.boolVariable = null;
    }

    /// <summary>
    /// Check if the bool is already valid
    /// </summary>
    public override void OnEnter()
    {
      // A variable set to none cannot be checked, so the action finishes at once without sending
      // the event.
      if (this.boolVariable.IsNone)
      {
        this.Finish();
        return;
      }
      this.CheckVariable();
    }

    /// <summary>
    /// Check the variable on update as well
    /// </summary>
    public override void OnUpdate()
    {
      // Checked every frame until the value matches. Finish then stops further checks.
      this.CheckVariable();
    }

    /// <summary>
    /// Check if the bool is now valid
    /// </summary>
    private void CheckVariable()
    {
      if (this.boolVariable.Value == this.Value)
      {
        this.Fsm.Event(this.EventToFire);
        this.Finish();
      }
    }
  }
}
