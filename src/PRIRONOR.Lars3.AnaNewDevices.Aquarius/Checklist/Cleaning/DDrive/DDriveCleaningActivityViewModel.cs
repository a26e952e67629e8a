using System.Runtime.CompilerServices;
using System.Windows;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.DDrive
{
    /// <summary>
    /// The viewmodel for <see cref="DDriveCleaningActivityView"/>.
    /// </summary>
    public class DDriveCleaningActivityViewModel : AquariusModuleChecklistBaseActivityViewModel
    {

        #region base class overrides
        /// <summary>
        /// Text for the header of the checklist
        /// </summary>
        protected override string InstructionText
        {
            // Same instruction header as the pump and burette cleaning checklists.
            get { return AquariusText.ModulesCleaningInstruction; }
        }

        /// <summary>
        /// Key of the service manual entry opened from the checklist.
        /// </summary>
        protected override string ChecklistServiceManualNumber
        {
            // Same key as the other cleaning view models.
            get { return "CleaningSopLink"; }
        }
        #endregion
        #region constructor

        /// <summary>
        /// Creates a new instance of type <see cref="DDriveCleaningActivityViewModel"/>
        /// </summary>
        /// <param name="activity">The current Activity--typed to the interface type through inheritance.</param>
        public DDriveCleaningActivityViewModel(DDriveCleaningActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        { }
        #endregion
    }
}
