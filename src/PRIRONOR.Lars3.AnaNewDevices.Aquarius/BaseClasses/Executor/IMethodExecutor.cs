namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor
{
    /// <summary>
    /// The method executor of the Aquarius tests that need no calibration tools: it runs one test
    /// method on the device and files its result.
    /// </summary>
    public interface IMethodExecutor : IMethodExecutorBase
    {
    }
}
