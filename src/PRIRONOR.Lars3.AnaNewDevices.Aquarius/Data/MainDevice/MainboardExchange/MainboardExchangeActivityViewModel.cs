/*
 * View model for the mainboard exchange step; it adds nothing beyond passing the activity, media
 * manager and event notifier to the board exchange base view model.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange;
using PRIRONOR.Lars3.Configuration;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.MainboardExchange
{
    public class MainboardExchangeActivityViewModel : BoardExchangeBaseActivityViewModel
    {
        public MainboardExchangeActivityViewModel(MainboardExchangeActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier) 
            : base(activity, mediaManager, eventNotifier)
        {
        }
    }
}
