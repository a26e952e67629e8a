using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ServiceDate;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceDate
{
    /// <summary>
    /// ViewModel for a service date activity.
    /// </summary>
    public class ServiceDateActivityViewModel : ServiceDateBaseActivityViewModel
    {
        /// <inheritdoc />
        protected override string ServiceDateInstruction => AquariusText.SetTodayAndNextServiceDueDate;

        /// <inheritdoc />
        protected override string ChecklistServiceManualNumber => "ServiceManual";

        /// <inheritdoc />
        public override Instruction Instruction
        {
            get
            {
                // Once the activity is finished, the instruction asks the user to confirm with
                // Finish. Every other state uses the base instruction.
                if (_activity.State == ServiceDateActivityState.Finished)
                {
                    return new Instruction(ServiceDateInstruction, AquariusText.ClickFinishToSaveNewDates);
                }

                return base.Instruction;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDateActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The activity which contains the data.</param>
        /// <param name="mediaManager">The media manager to show instruction images.</param>
        /// <param name="eventNotifier">The event notifier to notify events.</param>
        public ServiceDateActivityViewModel(
            ServiceDateActivity activity,
            IMediaManager mediaManager,
            IEventNotifier eventNotifier)
        : base(activity, mediaManager, eventNotifier)
        {
        }
    }
}
