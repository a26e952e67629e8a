/*
 * View model for FirmwareUpdateActivity that takes all its behaviour from the shared base view
 * model and only forwards the constructor arguments.
 */
using System.Windows;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.BaseClasses.FirmwareUpdate;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.FirmwareUpdate
{
    public class FirmwareUpdateActivityViewModel : FirmwareUpdateBaseActivityViewModel
    {
        public FirmwareUpdateActivityViewModel(FirmwareUpdateActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
        }
        
    }
}
