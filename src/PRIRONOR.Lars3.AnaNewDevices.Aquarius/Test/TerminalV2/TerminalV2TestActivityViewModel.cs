/*
 * View model for the TerminalV2 test screen; it keeps all behaviour of
 * TerminalV2TestBaseActivityViewModel and changes only the service manual reference.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.TerminalV2;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.TerminalV2
{
    public class TerminalV2TestActivityViewModel : TerminalV2TestBaseActivityViewModel
    {
        /// <summary>
        /// Replaces the base value with this fixed string for the checklist's service manual
        /// reference.
        /// </summary>
        protected override string ChecklistServiceManualNumber => "ServiceManual";

        public TerminalV2TestActivityViewModel(TerminalV2TestActivity activity, IMediaManager mediaManager)
            :base(activity, mediaManager)
        { }
    }
}
