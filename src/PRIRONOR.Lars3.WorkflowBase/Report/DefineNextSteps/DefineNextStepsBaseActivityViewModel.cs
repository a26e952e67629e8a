/*
 * Exposes a DefineNextStepsBaseActivity to a view: the name, checklist, options and finish choices
 * are read straight from the activity, and ProceedCommand either starts or finishes it depending
 * on its state. The view model listens to the activity's PropertyChanged and re-raises the
 * properties derived from it, such as Instruction, ProceedLabel, CanEdit and ShowFinishOption. It
 * also refreshes ProceedCommand on state changes. FinishOption is held through the validatable
 * base's property storage, registered against the activity in the constructor.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps
{
    public abstract class DefineNextStepsBaseActivityViewModel : ValidatableObservableObject, IViewModel
    {
        #region Variables
        private static readonly ILogger Logger = new Logging.Logger();
        private readonly DefineNextStepsBaseActivity _activity;
        #endregion

        #region Properties
        public string Name
        {
            get { return _activity.Name; }
        }


        public IEnumerable<IChecklistItem> Checklist
        {
            get { return _activity.Checklist; }
        }


        public IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get { return _activity.ChecklistOptions; }
        }

        public InteractionRequest<IConfirmation> CancelConfirmationRequest { get; }
        #endregion

        #region Commands
        public DelegateCommand ProceedCommand { get; }
        public DelegateCommand<IChecklistItemOption> CheckAllCommand { get; }
        
        #endregion

        public IList<FinishTestOption> FinishOptionList
        {
            get { return _activity.FinishOptionList; }
        }

        public bool ShowFinishOption
        {
            // True only for Finish. FinishWithoutMaintenance keeps the option hidden, matching the
            // activity, which needs no option in that case.
            get { return _activity.EnumResult == NextStepResult.Finish; }
        }

        public FinishTestOption FinishOption
        {
            get
            {
                return GetProperty<FinishTestOption>("FinishOption");
            }
            set
            {
                SetProperty("FinishOption", value);
            }
        }

        public DefineNextStepsBaseActivityViewModel(DefineNextStepsBaseActivity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }
            _activity = activity;
            _activity.PropertyChanged += _activity_PropertyChanged;            
            RegisterProperty<string>(_activity, "FinishOption");
            // CanProceed is re-queried only when the activity reports a State change or an empty
            // property name, as handled in _activity_PropertyChanged.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            CheckAllCommand = new DelegateCommand<IChecklistItemOption>(CheckAll, CanCheckAll);
            CancelConfirmationRequest = new InteractionRequest<IConfirmation>();
        }

        public string ProceedLabel
        {
            get
            {
                // AwaitingStart shows Start; every other state, including Finished, shows Finish.
                return _activity.State == ChecklistActivityState.AwaitingStart ? PRIRONOR.Lars3.Properties.Text.Start : PRIRONOR.Lars3.Properties.Text.Finish;
            }
        }

        protected virtual async void Proceed()
        {
            // Cancellation is ignored, and other failures are logged rather than rethrown, because
            // an exception escaping an async void method cannot be caught by the command's caller.
            try
            {
                // Only AwaitingStart and ReadyToFinish act; in Started or Finished the command
                // does nothing even if invoked.
                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                        await _activity.StartAsync();
                        break;
                    case ChecklistActivityState.ReadyToFinish:
                        await _activity.Finish();
                        break;
                }                    
            }
            catch (OperationCanceledException)
            {                
            }
            catch (Exception ex)
            {                
                Logger.Error(ex);
                
            }
        }

        public virtual Instruction Instruction
        {
            get
            {
                // Any state not listed here makes the getter throw ArgumentOutOfRangeException.
                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.Starting:
                    case ChecklistActivityState.Started:
                        return new Instruction(WorkflowBaseText.DefineNextStepsInstruction);
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Finished:
                        return new Instruction(WorkflowBaseText.FinishInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }


        public bool HasMultipleItems
        {
            get { return false; }
        }

        public virtual bool CanEdit
        {
            // Editing is allowed while the choice can still change, that is, in Started and
            // ReadyToFinish.
            get { return _activity.State == ChecklistActivityState.Started || _activity.State == ChecklistActivityState.ReadyToFinish; }
        }

        public virtual bool CanProceed()
        {
            // Finishing also requires no validation errors; starting does not check HasErrors.
            return _activity.State == ChecklistActivityState.AwaitingStart || (_activity.State == ChecklistActivityState.ReadyToFinish && !HasErrors);
        }        

        public void CheckAll(IChecklistItemOption option)
        {
            foreach (var item in Checklist)
            {
                // Single throws if an item has no option, or more than one option, with the given
                // name; otherwise every item gets that option checked.
                item.Options.Single(o => o.Name == option.Name).IsChecked = true;
            }
        }

        public bool CanCheckAll(IChecklistItemOption option)
        {
            return CanEdit;
        }


        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An empty property name means all properties changed, so it refreshes the
            // state-derived properties as well as Checklist.
            if (e.PropertyName == "State" || e.PropertyName == string.Empty)
            {
                RaisePropertyChanged("Instruction");
                RaisePropertyChanged("ProceedLabel");
                RaisePropertyChanged("CanEdit");
                ProceedCommand.RaiseCanExecuteChanged();
            }
            if (e.PropertyName == "Checklist" || e.PropertyName == string.Empty)
            {
                RaisePropertyChanged("Checklist");
            }
            // Only an explicit EnumResult change refreshes ShowFinishOption; an empty name does
            // not.
            if (e.PropertyName == "EnumResult")
            {
                RaisePropertyChanged("ShowFinishOption");
            }
        }
    }
}
