/*
 * Exposes a HeightStopAdjustmentActivity to a view. Read-only properties pass the activity's
 * values through, Instruction picks the text for the current state, and two commands start a
 * reading and finish the activity. Any property change on the activity re-raises every derived
 * property and both commands' CanExecute, so the view re-queries all of them whichever property
 * changed.
 */
using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.Adjustment.HeightStop
{
	public class HeightStopAdjustmentActivityViewModel : ObservableObject, IViewModel
	{
        private static readonly ILogger Logger = new Logger();
        private readonly HeightStopAdjustmentActivity _activity;

        private readonly IEventNotifier _eventNotifier;

        public string Name => _activity.Name;

		public HeightStopAdjustmentActivityViewModel(HeightStopAdjustmentActivity activity, IEventNotifier eventNotifier)
        {
            _activity = activity;
            _eventNotifier = eventNotifier;
            _activity.PropertyChanged += _activity_PropertyChanged;
            // Proceed is enabled only in ReadyToFinish. Reading is enabled unless a test is
            // starting, switching mode, awaiting the switch or reading.
            ProceedCommand = new Prism.Commands.DelegateCommand(Proceed, CanProceed);
            ReadPositionsCommand = new Prism.Commands.DelegateCommand(ReadPositions, CanReadPositions);
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("UpperPosition");
            RaisePropertyChanged("LowerPosition");
            RaisePropertyChanged("Correction");
            RaisePropertyChanged("PositionStatus");
            RaisePropertyChanged("Instruction");
            RaisePropertyChanged("ShowResults");
            RaisePropertyChanged("ShowCorrection");
            ProceedCommand.RaiseCanExecuteChanged();
            ReadPositionsCommand.RaiseCanExecuteChanged();
        }

        public Prism.Commands.DelegateCommand ProceedCommand { get; }

        public Prism.Commands.DelegateCommand ReadPositionsCommand { get; }

        public Instruction Instruction
        {
            get
            {
                // A busy instrument overrides the state text. States not listed in the switch
                // throw ArgumentOutOfRangeException.
                if (ErrorState == ErrorState.InstrumentBusy)
                {
                    return new Instruction(Text.InstrumentBusyError, Text.InstrumentBusyInstruction, InstructionCharacter.X);
                }

                switch (_activity.State)
                {
                    case HeightStopState.ReadyToTest:
                        return new Instruction(Text.HeightStopReadyInstruction);
                    case HeightStopState.StartingTest:
                    case HeightStopState.Testing:
                        return new Instruction(Text.HeightStopReadingPositionsInstruction);
                    case HeightStopState.ReadyToFinish:
                    case HeightStopState.Finished:
                        return new Instruction(Text.HeightStopReadyInstruction);
                    case HeightStopState.SwitchingMode:
                        return new Instruction(Text.SwitchingToServiceModeInstruction);
                    case HeightStopState.AwaitingModeSwitch:
                        return new Instruction(Text.AwaitingModeSwitchInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public double UpperPosition => _activity.UpperPosition;

        public double LowerPosition => _activity.LowerPosition;

        public Correction Correction => _activity.Correction;

        /// <summary>
        /// Shown only while results are shown in ReadyToFinish and a direction was computed.
        /// </summary>
        public bool ShowCorrection => ShowResults && Correction != Correction.NoCorrection;

        public PositionStatus PositionStatus => _activity.PositionStatus;

        public ErrorState ErrorState => _activity.ErrorState;
        
        private bool CanReadPositions()
        {
            return _activity.State != HeightStopState.Testing &&
                    _activity.State != HeightStopState.SwitchingMode && 
                    _activity.State != HeightStopState.AwaitingModeSwitch && 
                    _activity.State != HeightStopState.StartingTest;
        }

        /// <summary>
        /// This is an async void command handler, so every exception is caught here. A lost
        /// connection is published as ConnectionRequiredEvent and anything else is logged; the
        /// activity has already reset its State and ErrorState.
        /// </summary>
        private async void ReadPositions()
        {
            try
            {
                await _activity.TestPositions();
            }
            catch (ConnectorException)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Results are hidden again once Finish moves the state to Finished.
        /// </summary>
        public bool ShowResults => _activity.State == HeightStopState.ReadyToFinish;

        public bool CanProceed()
        {
            return _activity.State == HeightStopState.ReadyToFinish;
        }

        /// <summary>
        /// Rechecks the state because the command's Execute can be invoked without consulting
        /// CanProceed.
        /// </summary>
        private void Proceed()
        {
            if (_activity.State != HeightStopState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }
            _activity.Finish();
        }
    }
}
