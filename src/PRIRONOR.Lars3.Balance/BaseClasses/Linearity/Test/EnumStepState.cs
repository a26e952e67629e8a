namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test
{
    /// <summary>
    /// The state of one step of a linearity test; a new step is None.
    /// </summary>
    public enum EnumStepState
    {
        None,
        InProgress,
        Done
    }
}
