/*
 * Code-behind for the service technician view, together with its view model. The view model
 * exposes the activity's technician name through a registered property, plus a fixed instruction.
 * Its proceed command runs the activity's Finish and turns failures into either a connection event
 * or a busy instruction.
 */
using System;
using System.Windows;
using Prism.Commands;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;


namespace PRIRONOR.Lars3.Balance.Inspection
{
    /// <summary>
    /// Interaction logic for ServiceTechnicianActivityView.xaml
    /// </summary>
    public partial class ServiceTechnicianActivityView : ActivityView
    {
        public ServiceTechnicianActivityView()
        {
            InitializeComponent();
        }
    }

    public class ServiceTechnicianActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly ServiceTechnicianActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        /// <summary>
        /// One static logger shared by all instances.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        public string Name
        {
            get { return _activity.Name; }
        }

        public DelegateCommand ProceedCommand { get; }

        /// <summary>
        /// Starts as the provider instruction; it changes only after a failed Proceed and is not
        /// reset afterwards.
        /// </summary>
        public Instruction Instruction { get; private set; } = new Instruction(Text.ServiceProviderInstruction,
            Text.ServiceTechnicianSubinstruction);

        public string ServiceTechnicianName
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        public ServiceTechnicianActivityViewModel(ServiceTechnicianActivity activity, IEventNotifier eventNotifier)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            if (eventNotifier == null) throw new ArgumentNullException(nameof(eventNotifier));
            _activity = activity;
            _eventNotifier = eventNotifier;
            // Registers the activity's ServiceTechnicianName under the same name as this view
            // model's property.
            RegisterProperty<string>(_activity, nameof(_activity.ServiceTechnicianName));
            // No CanExecute predicate, so the command is always enabled.
            ProceedCommand = new DelegateCommand(Proceed);
        }

        private async void Proceed()
        {
            try
            {
                await _activity.Finish();
            }
            catch (ConnectorException)
            {
                // A ConnectorException escaping Finish is reported as ConnectionRequiredEvent, the
                // same event Finish publishes itself when switching on fails.
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception e)
            {
                // Any other failure swaps in the busy error instruction and logs it. The explicit
                // notification is needed because the Instruction setter raises none.
                Instruction = new Instruction(Properties.Text.InstrumentBusyError, Properties.Text.InstrumentBusyInstruction, InstructionCharacter.PersonWithProblem);
                RaisePropertyChanged(nameof(Instruction));
                Logger.Error(e);
            }
        }
    }
}
