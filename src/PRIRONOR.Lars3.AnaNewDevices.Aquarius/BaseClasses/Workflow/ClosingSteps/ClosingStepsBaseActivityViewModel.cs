/*
 * Presents a closing steps activity to the view. Name and checklist are read straight from the
 * activity. The activity state is mapped to an instruction, a button label and a checklist
 * visibility flag, and Proceed is forwarded to the activity. When the activity raises a State
 * change, the three state-dependent properties are raised again so bindings refresh.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.ClosingSteps
{
    public class ClosingStepsBaseActivityViewModel : ValidatableObservableObject, IViewModel
    {
        public string Name
        {
            get
            {
                return this.Activity.Name;
            }
        }

        public IEnumerable<IChecklistItem> ItemList
        {
            get
            {
                return this.Activity.ItemList;
            }
        }

        public DelegateCommand ProceedCommand { get; }

        protected ClosingStepsBaseActivity Activity { get; }

        /// <summary>
        /// In Initialize or Initialized the user is told that starting disconnects the instrument;
        /// any other state asks them to finish the maintenance and confirm the final steps. A new
        /// Instruction is built on each read.
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                switch (this.Activity.State)
                {
                    case ClosingStepsActivityState.Initialize:
                    case ClosingStepsActivityState.Initialized:
                        return new Style.Controls.Instruction(AquariusText.ClickStartToStartFinalSteps, AquariusText.TheInstrumentWillDisconnectAndSwitchToCustomerMode);

                    default:
                        return new Style.Controls.Instruction(AquariusText.FinishMaintenanceAsDescribed, AquariusText.ConfirmFinalSteps);
                }
            }
        }

        public virtual string ProceedLabel
        {
            get
            {
                switch (this.Activity.State)
                {
                    case ClosingStepsActivityState.Initialize:
                    case ClosingStepsActivityState.Initialized:
                        return AquariusText.Start;

                    default:
                        return AquariusText.Finish;
                }
            }
        }

        /// <summary>
        /// The checklist is shown only in Started, that is, after the first Proceed.
        /// </summary>
        public bool ShowItemList
        {
            get
            {
                return this.Activity.State == ClosingStepsActivityState.Started;
            }
        }

        public ClosingStepsBaseActivityViewModel(ClosingStepsBaseActivity activity)
        {
            this.Activity = activity;
            this.Activity.PropertyChanged += this.Activity_PropertyChanged;

            // No can-execute check is supplied, so the command is always enabled; pressing it
            // while the activity is still in Initialize has no effect, because the activity's
            // Proceed has no case for that state.
            this.ProceedCommand = new DelegateCommand(this.Proceed);
        }

        private void Activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other activity property changes are ignored, since only State affects these three
            // properties.
            if (e.PropertyName == nameof(ClosingStepsBaseActivity.State))
            {
                this.RaisePropertyChanged(nameof(this.Instruction));
                this.RaisePropertyChanged(nameof(this.ProceedLabel));

                this.RaisePropertyChanged(nameof(this.ShowItemList));
            }
        }

        public void Proceed()
        {
            this.Activity.Proceed();
        }
    }
}
