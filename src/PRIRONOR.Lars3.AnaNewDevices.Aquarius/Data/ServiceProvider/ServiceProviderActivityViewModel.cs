using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceProvider
{
    /// <summary>
    /// ViewModel to set service provider data
    /// </summary>
    public class ServiceProviderActivityViewModel : ModifyMultipleDataActivityViewModel
    {
        /// <inheritdoc/>
        protected override string NotInDsmInstruction => string.Empty;

        /// <inheritdoc/>
        protected override string HasDifferentCustomerIdInstruction => string.Empty;

        /// <summary>
        /// Gets the instruction.
        /// </summary>
        public override Instruction Instruction =>
            new Instruction(
                AquariusText.ServiceProviderInstruction,
                AquariusText.ClickOnFinishToLoadData);

       /// <summary>
       /// Initializes a new instance of the <see cref="ServiceProviderActivityViewModel"/> class.
       /// </summary>
       /// <param name="activity">Activity with the data.</param>
       /// <param name="eventNotifier">Notifier to notify events.</param>
        public ServiceProviderActivityViewModel(ServiceProviderActivity activity, IEventNotifier eventNotifier)
            : base(activity, eventNotifier)
        {
        }
    }
}
