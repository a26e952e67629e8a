/*
 * Lists the stages a checklist activity moves through, from waiting to finished.
 */
namespace PRIRONOR.Lars3.Activity.Checklist
{
  public enum ChecklistActivityState
  {
    None,
    AwaitingStart,
    SwitchingMode,
    AwaitingApprovedModeSwitch,
    Starting,
    Started,
    ReadyToFinish,
    Finishing,
    Finished
  }
}
