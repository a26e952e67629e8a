/*
 * Binds the internal weight test to the view as a checklist step with two modes. In
 * StandardWeightTest mode the user moves the internal weights with the up and down commands, and
 * the checklist state drives the instruction and action bar. In InternalAdjustmentFallback mode,
 * InternalWeightTestState drives the instruction and an internal adjustment can be started, and
 * repeated, before proceeding. The activity's PropertyChanged is routed by property name to
 * refresh the derived properties and commands that depend on it.
 */
using System;
using System.ComponentModel;
using Prism.Commands;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.BaseClasses.InternalWeightTest
{
    public class InternalWeightBaseTestActivityViewModel : ChecklistActivityViewModel
    {
        #region Fields

        private static readonly ILogger Logger = new Logger();

        private readonly InternalWeightBaseTestActivity _activity;

        private readonly IEventNotifier _eventNotifier;

        #endregion

        #region Properties
        
        /// <summary>
        /// In fallback mode the checklist state is ignored. AdjustmentDone shows a pass or fail
        /// message based on the activity's Result, and an unlisted internal test state throws.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                if (UsesInternalAdjustmentFallback)
                {
                    switch (_activity.InternalWeightTestState)
                    {
                        case InternalWeightTestState.AwaitingFallbackStart:
                            return new Instruction(Text.InternalWeightTestAwaitFallbackStart);
                        case InternalWeightTestState.AdjustmentRunning:
                            return new Instruction(Text.InternalAdjustmentRunning);
                        case InternalWeightTestState.AdjustmentDone:
                            return _activity.Result == ExecutorResult.Passed ?
                                new Instruction(Text.AdjustmentResultPassed, InstructionCharacter.ArrowHeadLeft) :
                                new Instruction(Text.AdjustmentResultFailed, InstructionCharacter.Alert);
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                        // No instruction before start; Finishing and Finished show an empty one.
                        return null;
                    case ChecklistActivityState.Started:
                        return new Instruction(Text.InternalWeightTestInstruction);
                    case ChecklistActivityState.Finishing:
                    case ChecklistActivityState.Finished:
                        return new Instruction("");
                    case ChecklistActivityState.SwitchingMode:
                        return new Instruction(Text.AwaitingModeSwitchInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion

        public DelegateCommand WeightUpCommand { get; }

        public DelegateCommand WeightDownCommand { get; }

        public DelegateCommand WeightOneDownCommand { get; }

        public DelegateCommand WeightTwoDownCommand { get; }

        public DelegateCommand StartInternalAdjustmentCommand { get; }

        public Mode Mode => _activity.Mode;

        public InternalWeightTestState InternalWeightTestState => _activity.InternalWeightTestState;

        public bool UsesInternalAdjustmentFallback => _activity.Mode == Mode.InternalAdjustmentFallback;

        /// <summary>
        /// Both are false for any count other than one or two.
        /// </summary>
        public bool HasOneWeight => _activity.NumberOfWeights == 1;

        public bool HasTwoWeights => _activity.NumberOfWeights == 2;

        /// <summary>
        /// Shown only in standard mode, once the step has started and while it is not switching
        /// modes.
        /// </summary>
        public bool ActionBarVisible => Mode == Mode.StandardWeightTest
                                        && _activity.State != ChecklistActivityState.SwitchingMode
                                        && _activity.State != ChecklistActivityState.AwaitingStart;

        public InternalWeightBaseTestActivityViewModel(InternalWeightBaseTestActivity activity,
            IEventNotifier eventNotifier)
            : base(activity)
        {
            // These checks run after the base constructor has already received the activity.
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            if (eventNotifier == null)
            {
                throw new ArgumentNullException(nameof(eventNotifier));
            }

            _activity = activity;
            _eventNotifier = eventNotifier;

            // The weight commands have no can-execute predicate and stay enabled in every state;
            // only the adjustment command is gated.
            WeightUpCommand = new DelegateCommand(WeightUp);
            WeightDownCommand = new DelegateCommand(WeightDown);
            WeightOneDownCommand = new DelegateCommand(WeightOneDown);
            WeightTwoDownCommand = new DelegateCommand(WeightTwoDown);
            StartInternalAdjustmentCommand = new DelegateCommand(StartInternalAdjustment, CanStartInternalAdjustment);

            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// If we are using the internal adjustment fallback, we enable proceeding when we are done with the adjustment
        /// This makes it possible to start the InternalAdjustment multiple times and skipping the auto weight query step
        /// (when this is the case, temporarily or permanently)
        /// This is desired since Internal Adjustment works better for some customers than the deferred testing.
        /// </summary>
        public override bool CanProceed()
        {
            // Excluding Finishing disables proceeding while the step is completing.
            if (Mode == Mode.InternalAdjustmentFallback)
            {
                return InternalWeightTestState == InternalWeightTestState.AdjustmentDone &&
                       _activity.State != ChecklistActivityState.Finishing;
            }

            return base.CanProceed();
        }

        #region Private methods

        /// <summary>
        /// Each weight command treats any exception, not only connector failures, as a lost
        /// connection and publishes ConnectionRequiredEvent without logging.
        /// </summary>
        private async void WeightUp()
        {
            try
            {
                await _activity.WeightUpAsync();
            }
            catch (Exception)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
        }

        private async void WeightDown()
        {
            try
            {
                await _activity.WeightDownAsync();
            }
            catch (Exception)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
        }

        private async void WeightOneDown()
        {
            try
            {
                await _activity.WeightOneDownAsync();
            }
            catch (Exception)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
        }

        private async void WeightTwoDown()
        {
            try
            {
                await _activity.WeightTwoDownAsync();
            }
            catch (Exception)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
        }


        /// <summary>
        /// Cancellation is ignored silently, connector failures request a connection, and anything
        /// else is only logged, since async void cannot pass errors back.
        /// </summary>
        private async void StartInternalAdjustment()
        {
            try
            {
                await _activity.StartInternalAdjustment();
            }
            catch (OperationCanceledException)
            {
            }
            catch (ConnectorException)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }

            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Allowing AdjustmentDone lets the adjustment be started again after a result is shown.
        /// </summary>
        private bool CanStartInternalAdjustment()
        {
            return Mode == Mode.InternalAdjustmentFallback && (
                       InternalWeightTestState == InternalWeightTestState.AwaitingFallbackStart ||
                       InternalWeightTestState == InternalWeightTestState.AdjustmentDone);
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // State changes affect only the instruction and action bar; changes to properties not
            // tested below trigger nothing.
            if (e.PropertyName == nameof(_activity.State))
            {
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(ActionBarVisible));
            }

            // The internal test state gates both Proceed (in fallback mode) and the adjustment
            // command, so both are re-evaluated.
            if (e.PropertyName == nameof(_activity.InternalWeightTestState))
            {
                RaisePropertyChanged(nameof(Instruction));
                ProceedCommand.RaiseCanExecuteChanged();
                StartInternalAdjustmentCommand.RaiseCanExecuteChanged();
            }

            // A mode change switches which state drives the instruction and which commands apply,
            // so it refreshes every dependent except the weight-count flags.
            if (e.PropertyName == nameof(_activity.Mode))
            {
                RaisePropertyChanged(nameof(Instruction));
                ProceedCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(ActionBarVisible));
                RaisePropertyChanged(nameof(UsesInternalAdjustmentFallback));
                StartInternalAdjustmentCommand.RaiseCanExecuteChanged();
            }

            if (e.PropertyName == nameof(_activity.NumberOfWeights))
            {
                RaisePropertyChanged(nameof(HasOneWeight));
                RaisePropertyChanged(nameof(HasTwoWeights));
            }
        }

        #endregion

    }
}
