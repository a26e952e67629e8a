using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using static PRIRONOR.Lars3.AnaNewDevices.InMotion.Diagnostics.DiagnosticsActivity;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Diagnostics
{
    /// <summary>
    /// View model of the diagnostics activity.
    /// </summary>
    /// <seealso cref="ChecklistActivityViewModel" />
    public class DiagnosticsActivityViewModel : ChecklistActivityViewModel
    {
        private readonly DiagnosticsActivity _activity;

        #region IChecklistViewModel

        #region DiagnosticsOptions
        /// <summary>
        /// Gets the current state of the diagnostics.
        /// </summary>
        public DiagnosticsState ActDiagnosticsState => _activity.ActDiagnosticsState;

        /// <summary>
        /// Gets the task abstract checklist.
        /// </summary>
        /// <value>
        /// The task abstract checklist.
        /// </value>
        public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;

        public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;

        /// <summary>
        /// These are the activity's own collections. Rows the activity adds reach the view through
        /// the collection's own change events.
        /// </summary>
        public ObservableCollection<DeviceStatusValue> MainDeviceStatusList => _activity.MainDeviceStatusList;

        public ObservableCollection<DeviceStatusValue> OptionalDeviceStatusList => _activity.OptionalDeviceStatusList;
        /// <summary>
        /// Gets the instruction.
        /// </summary>
        /// <value>
        /// The instruction.
        /// </value>
        public override Instruction Instruction
        {
            get
            {
                // The failure state takes precedence over the activity state.
                if (ActDiagnosticsState == DiagnosticsState.FailedState)
                {
                    return new Instruction(InMotionText.NotPossibleToReadTheInformations, InMotionText.ClickFinishToEndTheTask,
                        InstructionCharacter.Exclamation);
                }

                // Only Ready, Finished and Cancelling have an instruction. In any other state,
                // reading Instruction throws ArgumentOutOfRangeException.
                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.Finished:
                    case ChecklistActivityState.ReadyToFinish:
                        return new Instruction(InMotionText.SeeTheStatusBelow, InMotionText.ClickFinishToEndTheTask);

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsActivityViewModel" /> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public DiagnosticsActivityViewModel(DiagnosticsActivity activity) : base(activity)
        {
            _activity = activity;
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// Fires on every activity property change, whatever its name. The instruction, state,
        /// result list, proceed label and proceed command are all re-evaluated.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActDiagnosticsState));
            RaisePropertyChanged(nameof(ResultsList));
            RaisePropertyChanged(nameof(ProceedLabel));
            ProceedCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Proceeds to the next step.
        /// </summary>
        public override async void Proceed()
        {
            // Because this method is async void, the caller cannot await it, and an exception from
            // the activity is raised on the synchronization context.
            await _activity.Proceed();
        }

        /// <summary>
        /// checks if there is an active activity
        /// </summary>
        /// <returns></returns>
        public override bool CanProceed()
        {
            // Proceed is always enabled, including after a failed initialization.
            return true;
        }
    }
}
