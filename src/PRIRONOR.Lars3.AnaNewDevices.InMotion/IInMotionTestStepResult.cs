namespace PRIRONOR.Lars3.AnaNewDevices.InMotion
{
    /// <summary>
    /// One result row of a test step. The tests keep their result lists for the views to bind; the
    /// rows they fill carry their own data.
    /// </summary>
    public interface IInMotionTestStepResult
    {
    }
}
