using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange
{
    /// <summary>
    /// View model of the board exchange activities.
    /// </summary>
    public abstract class BoardExchangeBaseActivityViewModel : ModifyMultipleDataActivityViewModel
    {
        private readonly BoardExchangeBaseActivity _activity;

        /// <inheritdoc/>
        protected override string NotInDsmInstruction => AquariusText.MainboardExchangeInstruction;

        /// <inheritdoc/>
        protected override string HasDifferentCustomerIdInstruction => AquariusText.MainboardExchangeInstruction;

        /// <inheritdoc/>
        protected override string InstructionText => AquariusText.MainboardExchangeInstruction;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoardExchangeBaseActivityViewModel"/> class.
        /// </summary>
        protected BoardExchangeBaseActivityViewModel(BoardExchangeBaseActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
            : base(activity, mediaManager, eventNotifier)
        {
            _activity = activity;
        }
    }
}
