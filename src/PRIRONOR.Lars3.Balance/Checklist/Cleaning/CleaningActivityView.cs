using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.Checklist.Cleaning
{
    /// <summary>
    /// View of the cleaning checklist; the checklist content comes from the base control.
    /// </summary>
    public class CleaningActivityView : ActivityView
    {
    }
}
