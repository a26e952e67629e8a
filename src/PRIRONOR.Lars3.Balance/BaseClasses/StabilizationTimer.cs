namespace PRIRONOR.Lars3.Balance.BaseClasses
{
    /// <summary>
    /// Counts down the stabilization time a weight has to rest on the pan before it is taken.
    /// </summary>
    public class StabilizationTimer : CountdownTimer
    {
    }
}
