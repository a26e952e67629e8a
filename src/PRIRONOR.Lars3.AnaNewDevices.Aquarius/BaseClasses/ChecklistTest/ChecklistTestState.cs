/*
 * Names the states of a checklist test, from preparation and config file handling through running
 * and reading results to finishing, with separate error states for each failure point.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    public enum ChecklistTestState
    {
        /// <summary>
        /// ReadyState is first, so value 0 and the default of any unset field is the ready state.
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
