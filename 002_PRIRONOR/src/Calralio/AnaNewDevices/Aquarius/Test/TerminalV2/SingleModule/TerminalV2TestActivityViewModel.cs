using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Test.TerminalV2;
using PRIRONOR.Calralio.Habitat;
using PRIRONOR.Calralio.Style.Controls;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Calralio.AnaNewDevices.Aquarius.Test.TerminalV2.SingleModule
{
    public class TerminalV2TestActivityViewModel : TerminalV2TestBaseActivityViewModel
    {
        public TerminalV2TestActivityViewModel(TerminalV2TestActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        { }
    }

}
