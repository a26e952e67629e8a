/*
 * Presents a CreateReportActivity to the UI. It forwards the activity's texts and visibility
 * flags, turns its State into the current instruction and proceed label, and exposes a
 * ProceedCommand that calls ProceedAsync. When the activity reports a State change, the view model
 * raises notifications for those derived properties and re-queries the command. NextServiceDate
 * and Remark live in the validating base class, and any change in its validation errors also
 * re-queries whether proceeding is allowed.
 */
using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport
{
    public class CreateReportActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly CreateReportActivity _activity;

        public string Name => _activity.Name;

        protected string WaitForCreationInstructionText => _activity.WaitForCreationInstructionText;

        protected string CreatingInstructionText => _activity.CreatingInstructionText;

        protected string CreatedInstructionText => _activity.CreatedInstructionText;

        protected string CreatingFailedInstructionText => _activity.CreatingFailedInstructionText;

        public string UserHasNoRightsInstructionText => _activity.UserHasNoRightsInstructionText;

        protected string FinishedInstructionText => _activity.FinishedInstructionText;

        protected string ProceedLabelCreated => _activity.ProceedLabelCreated;

        protected string ProceedLabelDefault => _activity.ProceedLabelDefault;

        public string InstructionTitle => _activity.InstructionTitle;

        public string InstructionClickNext => _activity.InstructionClickNext;

        public string InstructionGoToDsm => _activity.InstructionGoToDsm;

        public bool IsServiceDatesVisible => _activity.IsNextServiceDateVisible;

        public DateTime NextServiceDate
        {
            // The value is read from the base class's property store by name rather than from a
            // field of this class.
            get => GetProperty<DateTime>(nameof(NextServiceDate));
            set
            {
                SetProperty(nameof(NextServiceDate), value);
                RaisePropertyChanged(nameof(NextServiceDate));
            }
        }

        public bool IsRemarkVisible => _activity.IsRemarkVisible;

        public string Remark
        {
            get => GetProperty<string>(nameof(Remark));
            set => SetProperty(nameof(Remark), value);
        }

        public bool IsInstructionVisible => _activity.State == CreateReportState.WaitForCreating;

        /// <summary>
        /// Maps each report state to its text. CreatingFailed and UserHasNoRights use the warning
        /// style and Created uses the information style. A state with no case here throws
        /// ArgumentOutOfRangeException, so a new CreateReportState value needs its own case.
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case CreateReportState.WaitForCreating:
                        return new Instruction(WaitForCreationInstructionText);
                    case CreateReportState.Creating:
                        return new Instruction(CreatingInstructionText);
                    case CreateReportState.Created:
                        return new Instruction(CreatedInstructionText, InstructionCharacter.Information);
                    
                    case CreateReportState.CreatingFailed:
                    {
                        var instructionText = CreatingFailedInstructionText;

                        return new Instruction(instructionText, InstructionCharacter.Warning);
                    }
                    case CreateReportState.Finished:
                        return new Instruction(FinishedInstructionText);
                    case CreateReportState.UserHasNoRights:
                        return new Instruction(UserHasNoRightsInstructionText, InstructionCharacter.Warning);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Once creation has been tried (Created, CreatingFailed or Finished), the button shows the
        /// created label. WaitForCreating, Creating and any other state fall back to the default
        /// label.
        /// </summary>
        public virtual string ProceedLabel
        {
            get
            {
                switch (_activity.State)
                {
                    case CreateReportState.Created:
                    case CreateReportState.CreatingFailed:
                    case CreateReportState.Finished:
                    {
                        return ProceedLabelCreated;
                    }
                    default:
                        return ProceedLabelDefault;
                }
            }
        }

        public DelegateCommand ProceedCommand { get; }

        public CreateReportActivityViewModel(CreateReportActivity activity)
        {
            if (activity is null) throw new ArgumentNullException(nameof(activity));

            _activity = activity;
            // This subscription is what keeps Instruction, ProceedLabel, IsInstructionVisible and
            // the command's enabled state in step with the activity.
            _activity.PropertyChanged += _activity_PropertyChanged;

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);

            RegisterProperty<string>(_activity, nameof(NextServiceDate));
            RegisterProperty<string>(_activity, nameof(Remark));
            // Validation errors feed into CanProceed, so the command is re-queried whenever the
            // set of errors changes.
            ErrorsChanged += ViewModelErrorsChanged;
        }

        /// <summary>
        /// Only State matters here. It drives the command's enabled state, the instruction, the
        /// button label and the instruction visibility, so all four are refreshed together.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_activity.State))
            {
                ProceedCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(ProceedLabel));
                RaisePropertyChanged(nameof(IsInstructionVisible));
            }
        }

        private void ViewModelErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// This is async void because a Prism DelegateCommand takes a synchronous Action. The
        /// command's enabled state is refreshed by the State change handler, not here.
        /// </summary>
        private async void Proceed()
        {
            await _activity.ProceedAsync();
        }

        /// <summary>
        /// For example, in Created with no validation errors this returns true. In Creating or
        /// Finished, or with any validation error, it returns false, so proceeding is blocked while
        /// the activity is Creating.
        /// </summary>
        protected virtual bool CanProceed()
        {
            return (_activity.State != CreateReportState.Finished 
                && _activity.State != CreateReportState.Creating
                && !HasErrors);
        }
    }
}
