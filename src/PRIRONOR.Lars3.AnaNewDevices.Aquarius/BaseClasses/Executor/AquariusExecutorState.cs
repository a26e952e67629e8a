
/*
 * States of running a device method, from initializing through running and reading results, plus
 * several distinct error states.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor
{
    /// <summary>
    /// Has the same members in the same order as MethodExecutorState, so each name has the same
    /// underlying value in both enums.
    /// </summary>
    public enum AquariusExecutorState
    {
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
