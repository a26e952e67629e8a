using System.Runtime.CompilerServices;
using System.Windows;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.Burette
{
    /// <summary>
    /// The viewmodel for <see cref="BuretteCleaningActivityView"/>.
    /// </summary>
    public class BuretteCleaningActivityViewModel : AquariusModuleChecklistBaseActivityViewModel
    {

        #region base class overrides
        /// <summary>
        /// Text for the header of the checklist
        /// </summary>
        protected override string InstructionText
        {
            get { return AquariusText.ModulesCleaningInstruction; }
        }

        protected override string ChecklistServiceManualNumber
        {
            get { return "CleaningSopLink"; }
        }
        #endregion
        #region constructor

        /// <summary>
        /// Creates a new instance of type <see cref="BuretteCleaningActivityViewModel"/>
        /// </summary>
        /// <param name="activity">The current Activity--typed to the interface type through inheritance.</param>
        public BuretteCleaningActivityViewModel(BuretteCleaningActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        { }
        #endregion
    }
}
