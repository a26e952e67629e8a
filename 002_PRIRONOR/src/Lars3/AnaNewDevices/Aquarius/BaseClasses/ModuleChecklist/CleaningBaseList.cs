using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.ConfigurableActivity;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist
{
  /// <summary>
  /// Shared answer options for cleaning checklists.
  /// </summary>
  public abstract class CleaningBaseList
  {
    protected static IChecklistItemOption[] CreateOptions()
    {
      // Only two answers are offered: done maps to Ok, and not applicable maps to NA.
      IChecklistItemOption[] options = {
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultDone",
                    RelatedResult = ExecutorResult.Ok
                },
                new ChecklistItemOption
                {
                    Name = "Balance:NA",
                    RelatedResult = ExecutorResult.NA
                }
              };
      return options;
    }
  }
}
