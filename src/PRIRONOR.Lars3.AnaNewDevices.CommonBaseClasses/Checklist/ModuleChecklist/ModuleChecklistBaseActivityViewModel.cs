using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Checklist.ModuleChecklist
{
    /// <summary>
    /// Base view model of the module checklists; it shows the sections of all modules like any
    /// multiple checklist.
    /// </summary>
    public abstract class ModuleChecklistBaseActivityViewModel : MultipleChecklistBaseActivityViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleChecklistBaseActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="mediaManager">The media manager that opens the documents of the checklist.</param>
        protected ModuleChecklistBaseActivityViewModel(ModuleChecklistBaseActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
