/*
 * A WPF view model for a manual valve test checklist step, with a converter that turns a valve's
 * boolean status into an open or closed icon. The view model wraps the activity, passing through
 * its valve state, results, errors and per-valve statuses, and builds the instruction text from
 * the valve state and checklist state. Any property change on the activity makes the view model
 * re-announce all of these values and re-check every command's enabled state. The valve, reset and
 * proceed actions are enabled only in the ready or failed valve state.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxManValveTest
{
    /// <summary>
    /// Maps true or null to the "IcnValveOpen" resource and false to "IcnValveClose", both looked
    /// up on Application.Current; a missing or non-ImageSource resource yields null through the as
    /// casts, and a non-null non-bool value throws InvalidCastException at the cast.
    /// </summary>
    public class ValveStatusToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null status shows the open icon, the same as true.
            if (value == null)
                return Application.Current.FindResource("IcnValveOpen") as ImageSource;
            return (bool)value ? Application.Current.FindResource("IcnValveOpen") as ImageSource : Application.Current.FindResource("IcnValveClose") as ImageSource;
        }

        /// <summary>
        /// One-way only: any binding that writes back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Presents the valve test activity to the view by reading all its state from the wrapped
    /// activity and turning each user command into a call on it.
    /// </summary>
    public class PxManValveTestActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// Kept as the concrete activity type so valve-specific members are reachable; the same
        /// instance is handed to the base class.
        /// </summary>
        private readonly PxManValveTestActivity _activity;

        public DelegateCommand ResetMechanicsAsyncCommand { get; }
        public DelegateCommand OpenSampleValve1AsyncCommand { get; }
        public DelegateCommand OpenSampleValve2AsyncCommand { get; }
        public DelegateCommand OpenWasteValveAsyncCommand { get; }
        public DelegateCommand OpenRinseValve1AsyncCommand { get; }
        public DelegateCommand OpenRinseValve2AsyncCommand { get; }
        public DelegateCommand OpenRinseValve3AsyncCommand { get; }
        public DelegateCommand OpenDryValveAsyncCommand { get; }
        public DelegateCommand OpenRinseDryValveAsyncCommand { get; }
        public DelegateCommand CloseSampleValve1AsyncCommand { get; }
        public DelegateCommand CloseSampleValve2AsyncCommand { get; }
        public DelegateCommand CloseWasteValveAsyncCommand { get; }
        public DelegateCommand CloseRinseValve1AsyncCommand { get; }
        public DelegateCommand CloseRinseValve2AsyncCommand { get; }
        public DelegateCommand CloseRinseValve3AsyncCommand { get; }
        public DelegateCommand CloseDryValveAsyncCommand { get; }
        public DelegateCommand CloseRinseDryValveAsyncCommand { get; }

        /// <summary>
        /// Holds no value of its own, so bindings are refreshed only by _activity_PropertyChanged
        /// re-raising this name.
        /// </summary>
        public PxManValveState ActPxManValveState => _activity.ActPxManValveState;

        public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;
        public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;

        /// <summary>
        /// Private; read only by the failed-state instruction.
        /// </summary>
        string DeviceMessage => _activity.DeviceMessage;



        public bool ValveStatusSample1 => _activity.ValveStatusSample1;
        public bool ValveStatusSample2 => _activity.ValveStatusSample2;
        public bool ValveStatusWaste => _activity.ValveStatusWaste;

        public bool ValveStatusRinse1 => _activity.ValveStatusRinse1;
        public bool ValveStatusRinse2 => _activity.ValveStatusRinse2;
        public bool ValveStatusRinse3 => _activity.ValveStatusRinse3;

        public bool ValveStatusDry => _activity.ValveStatusDry;
        public bool ValveStatusRinseDry => _activity.ValveStatusRinseDry;


        /// <summary>
        /// Chosen first by valve state, then by checklist state. For example, in
        /// ValveTestFailedState with DeviceMessage Leak, the text is the device-message label, a
        /// carriage return, then "Leak" in quotes, with a warning hint.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                switch (ActPxManValveState)
                {
                    case PxManValveState.ResetMechanicsState:
                        return new Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);

                    case PxManValveState.ValveTestFailedState:
                        return new Instruction(InMotionText.MessageFromDevice + "\r" + "\"" + DeviceMessage + "\"",
                            InMotionText.ClickAnyControlToContinue, InstructionCharacter.Warning);

                    case PxManValveState.ValveTestRunningState:
                        // The two trailing newlines pad the text, and the hint is empty.
                        return new Instruction(InMotionText.PleaseWait + "\n\n", "");

                    default:
                        // Reached for every other valve state, such as ReadyState, where the text
                        // depends on the checklist state.
                        switch (_activity.State)
                        {
                            case ChecklistActivityState.Started:
                            case ChecklistActivityState.ReadyToFinish:
                            case ChecklistActivityState.Finishing:
                            case ChecklistActivityState.Finished:
                                return new Instruction(InMotionText.ManualValveTestInstruction,
                                    InMotionText.ClickFinishToEndTheTask);

                            default:
                                // Any checklist state other than the four listed throws when the
                                // view reads Instruction.
                                throw new ArgumentOutOfRangeException();
                        }
                }
            }
        }

        /// <summary>
        /// Every change notification from the activity is routed through one handler, so the
        /// subscription must exist before the view binds.
        /// </summary>
        public PxManValveTestActivityViewModel(PxManValveTestActivity activity) : base(activity)
        {
            _activity = activity;

            _activity.PropertyChanged += _activity_PropertyChanged;
            // Instrument
            ResetMechanicsAsyncCommand = new DelegateCommand(async() => await _activity.ResetMechanicsAsync(), CanProceed);
            // Each open and close command calls the matching activity method, gated by CanDo. The
            // async lambda returns to DelegateCommand at its first await, so executing a command
            // does not wait for the valve to finish moving.
            OpenSampleValve1AsyncCommand = new DelegateCommand(async () => await _activity.OpenSampleValve1Async(), CanDo);
            OpenSampleValve2AsyncCommand = new DelegateCommand(async () => await _activity.OpenSampleValve2Async(), CanDo);
            OpenWasteValveAsyncCommand = new DelegateCommand(async () => await _activity.OpenWasteValveAsync(), CanDo);
            OpenRinseValve1AsyncCommand = new DelegateCommand(async () => await _activity.OpenRinseValve1Async(), CanDo);
            OpenRinseValve2AsyncCommand = new DelegateCommand(async () => await _activity.OpenRinseValve2Async(), CanDo);
            OpenRinseValve3AsyncCommand = new DelegateCommand(async () => await _activity.OpenRinseValve3Async(), CanDo);
            OpenDryValveAsyncCommand = new DelegateCommand(async () => await _activity.OpenDryValveAsync(), CanDo);
            OpenRinseDryValveAsyncCommand = new DelegateCommand(async () => await _activity.OpenRinseDryValveAsync(), CanDo);
            CloseSampleValve1AsyncCommand = new DelegateCommand(async () => await _activity.CloseSampleValve1Async(), CanDo);
            CloseSampleValve2AsyncCommand = new DelegateCommand(async () => await _activity.CloseSampleValve2Async(), CanDo);
            CloseWasteValveAsyncCommand = new DelegateCommand(async () => await _activity.CloseWasteValveAsync(), CanDo);
            CloseRinseValve1AsyncCommand = new DelegateCommand(async () => await _activity.CloseRinseValve1Async(), CanDo);
            CloseRinseValve2AsyncCommand = new DelegateCommand(async () => await _activity.CloseRinseValve2Async(), CanDo);
            CloseRinseValve3AsyncCommand = new DelegateCommand(async () => await _activity.CloseRinseValve3Async(), CanDo);
            CloseDryValveAsyncCommand = new DelegateCommand(async () => await _activity.CloseDryValveAsync(), CanDo);
            CloseRinseDryValveAsyncCommand = new DelegateCommand(async () => await _activity.CloseRinseDryValveAsync(), CanDo);


        }

        /// <summary>
        /// Ignores e.PropertyName: any activity change re-raises every mirrored property and
        /// re-checks every command. That is needed because Instruction and the CanExecute results
        /// depend on several activity values at once.
        /// </summary>
        void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Instruction depends on ActPxManValveState, DeviceMessage and the checklist State, so
            // it is refreshed on every change.
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActPxManValveState));
            RaisePropertyChanged(nameof(ResultsList));
            RaisePropertyChanged(nameof(ProceedLabel));
            // The reset and proceed commands both use CanProceed, which reads ActPxManValveState,
            // so they must be re-queried after a state change.
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();

            // The per-valve flags drive the icons through ValveStatusToImageSourceConverter.
            RaisePropertyChanged(nameof(ValveStatusSample1));
            RaisePropertyChanged(nameof(ValveStatusSample2));
            RaisePropertyChanged(nameof(ValveStatusWaste));
            RaisePropertyChanged(nameof(ValveStatusRinse1));
            RaisePropertyChanged(nameof(ValveStatusRinse2));
            RaisePropertyChanged(nameof(ValveStatusRinse3));
            RaisePropertyChanged(nameof(ValveStatusDry));
            RaisePropertyChanged(nameof(ValveStatusRinseDry));

            // All sixteen valve commands share CanDo, so each must be re-queried for buttons to
            // enable or disable.
            OpenSampleValve1AsyncCommand.RaiseCanExecuteChanged();
            OpenSampleValve2AsyncCommand.RaiseCanExecuteChanged();
            OpenWasteValveAsyncCommand.RaiseCanExecuteChanged();
            OpenRinseValve1AsyncCommand.RaiseCanExecuteChanged();
            OpenRinseValve2AsyncCommand.RaiseCanExecuteChanged();
            OpenRinseValve3AsyncCommand.RaiseCanExecuteChanged();
            OpenDryValveAsyncCommand.RaiseCanExecuteChanged();
            OpenRinseDryValveAsyncCommand.RaiseCanExecuteChanged();
            CloseSampleValve1AsyncCommand.RaiseCanExecuteChanged();
            CloseSampleValve2AsyncCommand.RaiseCanExecuteChanged();
            CloseWasteValveAsyncCommand.RaiseCanExecuteChanged();
            CloseRinseValve1AsyncCommand.RaiseCanExecuteChanged();
            CloseRinseValve2AsyncCommand.RaiseCanExecuteChanged();
            CloseRinseValve3AsyncCommand.RaiseCanExecuteChanged();
            CloseDryValveAsyncCommand.RaiseCanExecuteChanged();
            CloseRinseDryValveAsyncCommand.RaiseCanExecuteChanged();

        }

        /// <summary>
        /// True only in ReadyState or ValveTestFailedState. Staying enabled after a failure lets
        /// the user click any control to continue, as the failed-state instruction asks; during a
        /// running test or a mechanics reset, every valve button is disabled.
        /// </summary>
        private bool CanDo()
        {
            return (ActPxManValveState == PxManValveState.ReadyState) || (ActPxManValveState == PxManValveState.ValveTestFailedState);
        }

        /// <summary>
        /// An async void override: the base command call returns at the await, and the activity's
        /// Proceed finishes later.
        /// </summary>
        public override async void Proceed()
        {
            await _activity.Proceed();
        }

        /// <summary>
        /// The same condition as CanDo, and it also gates ResetMechanicsAsyncCommand.
        /// </summary>
        public override bool CanProceed()
        {
            return (ActPxManValveState == PxManValveState.ReadyState) || (ActPxManValveState == PxManValveState.ValveTestFailedState);
        }
    }
}
