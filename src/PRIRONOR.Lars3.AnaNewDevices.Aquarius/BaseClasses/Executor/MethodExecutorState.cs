/*
 * States reported through IMethodExecutorBase.MethodExecutorState while preparing, running,
 * reading results, finishing or failing.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor
{
    public enum MethodExecutorState
    {
        /// <summary>
        /// This is the first member, so it is the default value of any uninitialized field of this
        /// type.
        /// </summary>
        ReadyState,
        PreparingDeviceBeforeExecuting,
        RunningState,
        ErrorState,
        MissingFileError,
        ReadingResultError,
        FinishedState,
        InitializeState,
        ReadyToFinishState,
        OpenConfigFile,
        MethodCancelledState,
        MethodFinishedState,
        SelectConfigFileState,
        ReadyToStartState,
        OpenAndSendConfigFileState,
        ReadingResultState,
        StartMethodErrorState,
        ExecuteMethodErrorState
    }
}
