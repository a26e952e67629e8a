using System.Runtime.CompilerServices;
using System.Windows;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.DPump
{
    /// <summary>
    /// The viewmodel for <see cref="DPumpCleaningActivityView"/>.
    /// </summary>
    public class DPumpCleaningActivityViewModel : AquariusModuleChecklistBaseActivityViewModel
    {

        #region base class overrides
        /// <summary>
        /// Text for the header of the checklist
        /// </summary>
        protected override string InstructionText
        {
            // The pump, drive and burette cleaning checklists all show this same instruction
            // header.
            get { return AquariusText.ModulesCleaningInstruction; }
        }

        /// <summary>
        /// Key of the service manual entry opened from the checklist.
        /// </summary>
        protected override string ChecklistServiceManualNumber
        {
            // The pump, drive and burette cleaning view models all use this key, so changing it
            // here leaves the other two unchanged.
            get { return "CleaningSopLink"; }
        }
        #endregion
        #region constructor

        /// <summary>
        /// Creates a new instance of type <see cref="DPumpCleaningActivityViewModel"/>
        /// </summary>
        /// <param name="activity">The current Activity--typed to the interface type through inheritance.</param>
        public DPumpCleaningActivityViewModel(DPumpCleaningActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        { }
        #endregion
    }
}
