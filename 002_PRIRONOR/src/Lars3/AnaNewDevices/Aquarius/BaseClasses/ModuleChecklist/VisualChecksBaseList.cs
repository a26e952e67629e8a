using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.ConfigurableActivity;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist
{
  /// <summary>
  /// Shared answer options for visual-check checklists.
  /// </summary>
  public abstract class VisualChecksBaseList
  {
    protected static IChecklistItemOption[] CreateOptions()
    {
      // "Replaced" counts as Ok, the same as a pass; only "Fail" gives Nok.
      IChecklistItemOption[] options = {
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultPass",
                    RelatedResult = ExecutorResult.Ok
                },
                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultFail",
                    RelatedResult = ExecutorResult.Nok
                },
                new ChecklistItemOption
                {
                    Name = "Balance:Replaced",
                    RelatedResult = ExecutorResult.Ok
                },

                new ChecklistItemOption
                {
                    Name = "Balance:ChecklistResultNeedAttention",
                    RelatedResult = ExecutorResult.StepNeedAttention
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
