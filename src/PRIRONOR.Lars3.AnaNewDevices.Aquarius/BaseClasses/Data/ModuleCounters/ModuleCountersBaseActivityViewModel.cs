/*
 * Abstract view model base for module counter activities. It passes the activity, media manager
 * and event notifier unchanged to the module-data workflow base and fixes two values: the
 * localized text shown when the selected module is not connected, and the literal key
 * "ServiceManual" returned as the checklist service manual number.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData.Workflow;
using System.Diagnostics.CodeAnalysis;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleCounters
{
    [ExcludeFromCodeCoverage]
    public abstract class ModuleCountersBaseActivityViewModel : ModifyModuleDataWorkflowBaseActivityViewModel
    {
        protected override string SelectedModuleNotConnectedInstruction => AquariusText.SelectedModuleNotConnected;

        public ModuleCountersBaseActivityViewModel(ModuleCountersBaseActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
            : base(activity, mediaManager, eventNotifier)
        {
        }

        protected override string ChecklistServiceManualNumber => "ServiceManual";
    }
}
