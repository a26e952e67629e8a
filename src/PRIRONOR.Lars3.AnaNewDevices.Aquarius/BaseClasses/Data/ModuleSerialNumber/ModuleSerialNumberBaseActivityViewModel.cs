/*
 * Abstract view model base for module serial number activities. It forwards the activity, media
 * manager and event notifier to ModifyModuleDataBaseActivityViewModel and returns the literal key
 * "ServiceManual" as the checklist service manual number.
 */
using System.Diagnostics.CodeAnalysis;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleSerialNumber
{
    [ExcludeFromCodeCoverage]
    public abstract class ModuleSerialNumberBaseActivityViewModel : ModifyModuleDataBaseActivityViewModel
    {
        public ModuleSerialNumberBaseActivityViewModel(ModuleSerialNumberBaseActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
            : base(activity, mediaManager, eventNotifier)
        {
        }

        protected override string ChecklistServiceManualNumber => "ServiceManual";
    }
}
