using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Checklist.Cleaning;

namespace PRIRONOR.Lars3.Balance.DropLet.Checklist
{
    /// <summary>
    /// A class presenting the CleaningActivity in a visual way inside of the Workflow view
    /// </summary>
    /// <seealso cref="PRIRONOR.Lars3.Balance.Checklist.Cleaning.CleaningActivityViewModel" />
    public class CleaningActivityViewModel : PRIRONOR.Lars3.Balance.Checklist.Cleaning.CleaningActivityViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CleaningActivityViewModel" /> class.
        /// </summary>
        /// <param name="activity">The related activity.</param>
        /// <param name="mediaManager">The media manager.</param>
        public CleaningActivityViewModel(ChecklistActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
