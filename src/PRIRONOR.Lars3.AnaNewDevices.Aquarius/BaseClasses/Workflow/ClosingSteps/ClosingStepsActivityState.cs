/*
 * Phases of the closing-steps activity, from initialize to finished, plus a missing-file error.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.ClosingSteps
{
    public enum ClosingStepsActivityState
    {
        Initialize,
        Initialized,
        Started,
        ReadyToFinish,
        Finished,
        MissingFileError
    }
}
