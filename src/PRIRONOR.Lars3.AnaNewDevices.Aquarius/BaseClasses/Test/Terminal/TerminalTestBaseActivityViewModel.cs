using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Terminal
{
    /// <summary>
    /// View model of the terminal tests of firmware before version 2 (a checklist the technician
    /// works through on the terminal); the view is TerminalTestBaseActivityView.
    /// </summary>
    public class TerminalTestBaseActivityViewModel : MultipleChecklistBaseActivityViewModel
    {
        protected override string InstructionText => AquariusText.FunctionalTestsTerminal;

        protected override string ChecklistServiceManualNumber => "ServiceManual";

        public TerminalTestBaseActivityViewModel(TerminalTestBaseActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
