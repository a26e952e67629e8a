namespace PRIRONOR.Lars3.Balance.Checklist.FinalSteps
{
    using System;
    using System.ComponentModel;

    using PRIRONOR.Lars3.Activity.Checklist;
    using PRIRONOR.Lars3.Balance.Properties;
    using PRIRONOR.Lars3.Style.Controls;

    using Prism.Commands;

    /// <summary>
    /// Class FinalStepsActivityViewModel.
    /// </summary>
    public class FinalStepsActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// The final steps activity
        /// </summary>
        private readonly FinalStepsActivity _activity;

        /// <summary>
        /// The media manager
        /// </summary>
        private readonly IMediaManager _mediaManager;

        /// <summary>
        /// Gets the link command.
        /// </summary>
        /// <value>The link command.</value>
        public DelegateCommand LinkCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FinalStepsActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The checklist activity.</param>
        /// <param name="mediaManager">The media manager.</param>
        /// <exception cref="ArgumentNullException">
        /// activity
        /// or
        /// mediaManager
        /// </exception>
        public FinalStepsActivityViewModel(FinalStepsActivity activity, IMediaManager mediaManager)
            :base(activity)
        {
            // The base constructor has already received activity before this check runs.
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            if (mediaManager == null)
            {
                throw new ArgumentNullException(nameof(mediaManager));
            }

            this._mediaManager = mediaManager;
            this._activity = activity;
            // The subscription is never removed, so the activity keeps this view model alive as
            // long as it lives.
            this._activity.PropertyChanged += this._activity_PropertyChanged;
            this.LinkCommand = new DelegateCommand(Link);
        }

        /// <summary>
        /// Handles the PropertyChanged event of the _activity control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change, whatever its name, re-raises ShowChecklist, since a state
            // change can flip its value.
            this.RaisePropertyChanged(nameof(this.ShowChecklist));
        }

        /// <summary>
        /// Gets the instruction.
        /// </summary>
        /// <value>The instruction.</value>
        public override Instruction Instruction
        {
            get
            {
                // Every state except Started and ModeSwitching shares one instruction; any other
                // state value throws.
                switch (this._activity.State)
                {
                    case ChecklistActivityState.Started:
                        return new Instruction(Text.FinalStepsStartInstruction);
                    case ChecklistActivityState.SwitchingMode:
                        return new Instruction(Text.FinalStepsModeSwitchingInstruction);
                    case ChecklistActivityState.ReadyToFinish:
                        return new Instruction(Text.FinalStepsInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [show checklist].
        /// </summary>
        /// <value><c>true</c> if [show checklist]; otherwise, <c>false</c>.</value>
        public bool ShowChecklist
        {
            // The checklist is hidden only while Started; it is already shown during
            // ModeSwitching.
            get { return this._activity.State != ChecklistActivityState.Started; }
        }

        /// <summary>
        /// Links this instance.
        /// </summary>
        private void Link()
        {
            // The same key is read by HasMaintenanceSopLink.
            this._mediaManager.OpenDocument("FinalStepsSopDocumentNumber");
        }

        /// <summary>
        /// Gets a value indicating whether this instance has maintenance sop link.
        /// </summary>
        /// <value><c>true</c> if this instance has maintenance sop link; otherwise, <c>false</c>.</value>
        public bool HasMaintenanceSopLink
        {
            get
            {
                return this._mediaManager.IsDocumentAvailable("FinalStepsSopDocumentNumber");
            }
        }
    }
}
