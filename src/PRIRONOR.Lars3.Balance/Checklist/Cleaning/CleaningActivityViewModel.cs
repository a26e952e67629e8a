namespace PRIRONOR.Lars3.Balance.Checklist.Cleaning
{
    using System;

    using PRIRONOR.Lars3.Activity.Checklist;
    using PRIRONOR.Lars3.Balance.Properties;
    using PRIRONOR.Lars3.Style.Controls;

    using Prism.Commands;
    using Prism.Mvvm;

    /// <summary>
    /// Class CleaningActivityViewModel.
    /// </summary>
    public class CleaningActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// The cleaning
        /// </summary>
        private readonly ChecklistActivity _activity;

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
        /// Initializes a new instance of the <see cref="CleaningActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The checklist activity.</param>
        /// <param name="mediaManager">The media manager.</param>
        /// <exception cref="ArgumentNullException">
        /// activity
        /// or
        /// mediaManager
        /// </exception>
        public CleaningActivityViewModel(ChecklistActivity activity, IMediaManager mediaManager) : base(activity)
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

            this._activity = activity;
            this._mediaManager = mediaManager;
            this.LinkCommand = new DelegateCommand(Link);
        }

        /// <summary>
        /// Gets the instruction.
        /// </summary>
        /// <value>The instruction.</value>
        public override Instruction Instruction
        {
            get
            {
                // Started and ModeSwitching share the start text; any other state value throws.
                switch (this._activity.State)
                {
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.SwitchingMode:
                        return new Instruction(Text.CleaningStartInstruction);
                        return new Instruction(Text.CleaningInstruction);
                    case ChecklistActivityState.ReadyToFinish:
                        return new Instruction(Text.FinishInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Link.
        /// </summary>
        private void Link()
        {
            // The same key is used by HasLink; the spelling "SOP" differs from the other
            // activities' keys.
            this._mediaManager.OpenDocument("CleaningSOPDocumentNumber");
        }

        /// <summary>
        /// Gets a value indicating whether this instance has link.
        /// </summary>
        /// <value><c>true</c> if this instance has link; otherwise, <c>false</c>.</value>
        public bool HasLink
        {
            get
            {
                // Evaluated on every read, with no change notification for this property.
                return this._mediaManager.IsDocumentAvailable("CleaningSOPDocumentNumber");
            }
        }
    }
}
