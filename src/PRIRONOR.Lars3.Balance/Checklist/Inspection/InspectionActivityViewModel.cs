namespace PRIRONOR.Lars3.Balance.Checklist.Inspection
{
    using System;
    using System.Windows;

    using PRIRONOR.Lars3.Activity.Checklist;
    using PRIRONOR.Lars3.Style.Controls;

    using Prism.Commands;

    /// <summary>
    /// Class InspectionActivityViewModel.
    /// </summary>
    public class InspectionActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// The inspection
        /// </summary>
        private readonly InspectionActivity _activity;

        /// <summary>
        /// The media manager
        /// </summary>
        private readonly IMediaManager _mediaManager;

        /// <summary>
        /// Gets the checklist activity.
        /// </summary>
        /// <value>The checklist activity.</value>
        protected ChecklistActivity Activity
        {
            get { return this._activity; }
        }

        /// <summary>
        /// Gets the link command.
        /// </summary>
        /// <value>The link command.</value>
        public DelegateCommand LinkCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InspectionActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The inspection.</param>
        /// <param name="mediaManager">The media manager.</param>
        /// <exception cref="ArgumentNullException">
        /// activity
        /// or
        /// mediaManager
        /// </exception>
        public InspectionActivityViewModel(InspectionActivity activity, IMediaManager mediaManager) : base(activity)
        {
            // The base constructor has already received activity before this check runs, so a null
            // there may surface from the base class first.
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
            this.LinkCommand = new DelegateCommand(Link);
        }

        /// <summary>
        /// Gets the big instruction.
        /// </summary>
        /// <value>The instruction.</value>
        public override Instruction Instruction
        {
            get
            {
                // Only Started and ReadyToFinish are handled; an inspection reaching Finishing or
                // Finished makes this getter throw.
                switch (this._activity.State)
                {
                    case ChecklistActivityState.Started:
                        return new Instruction(Properties.Text.InspectionInstruction);
                    case ChecklistActivityState.ReadyToFinish:
                        return new Instruction(Properties.Text.FinishInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Gets the state of the activity.
        /// </summary>
        /// <value>The state of the activity.</value>
        protected ChecklistActivityState ActivityState
        {
            get { return this._activity.State; }
        }

        /// <summary>
        /// Links this instance.
        /// </summary>
        private void Link()
        {
            // The same key is used by HasInspectionSopLink, so the two must change together.
            this._mediaManager.OpenDocument("InspectionSopDocumentNumber");
        }

        /// <summary>
        /// Gets a value indicating whether this instance has inspection sop link.
        /// </summary>
        /// <value><c>true</c> if this instance has inspection sop link; otherwise, <c>false</c>.</value>
        public bool HasInspectionSopLink
        {
            // Evaluated on every read; the view only sees a change if something raises a
            // notification for this property.
            get { return this._mediaManager.IsDocumentAvailable("InspectionSopDocumentNumber"); }
        }
    }
}
