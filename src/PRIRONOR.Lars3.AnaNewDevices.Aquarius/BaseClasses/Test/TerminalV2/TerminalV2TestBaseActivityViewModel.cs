/*
 * View model for the TerminalV2 test that keeps the base instruction logic and only fixes the
 * checklist service manual number to "ServiceManual".
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.TerminalV2
{
    public class TerminalV2TestBaseActivityViewModel : ChecklistTestBaseActivityViewModel
    {
        protected override string ChecklistServiceManualNumber => "ServiceManual";

        public TerminalV2TestBaseActivityViewModel(TerminalV2TestBaseActivity activity, IMediaManager mediaManager) : base(activity, mediaManager)
        {
        }
    }
}
