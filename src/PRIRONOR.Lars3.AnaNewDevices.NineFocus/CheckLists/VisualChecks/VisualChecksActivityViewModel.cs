/*
 * Extends the base checklist view model with a context control whose label follows the core state
 * of the wrapped VisualChecksActivity. When the activity reports a control property change, the
 * override re-raises ContextControl1Label so the view reads the label again.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using System.ComponentModel;


namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.CheckLists.VisualChecks
{
    public class VisualChecksActivityViewModel : MultipleChecklistBaseActivityViewModel
    {
        #region Private Properties
        /// <summary>
        /// This is the same object passed to the base, held as VisualChecksActivity so the label
        /// can call GetCoreCoreState.
        /// </summary>
        private readonly VisualChecksActivity _visualChecksActivity;

        #endregion Private Properties

        #region Constructors
        public VisualChecksActivityViewModel(VisualChecksActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
            _visualChecksActivity = activity;
        }

        #endregion Constructors

        protected override string InstructionText =>
            Aquarius.Properties.AquariusText.ModulesCleaningInstruction;

        protected override string ChecklistServiceManualNumber =>
            "CleaningSopLink";
        protected override void _activity_ContextControl1PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("ContextControl1Label");
        }
        /// <summary>
        /// Connected offers Disconnect, Disconnected offers Connect, and Connecting or
        /// Disconnecting shows a please-wait text. Any other state gives an empty label.
        /// </summary>
        public override string ContextControl1Label
        {
            get
            {
                CoreState state = _visualChecksActivity.GetCoreCoreState();
                if (state == CoreState.Connected)
                {
                    return Lars3.Properties.Text.Disconnect;
                }
                else if (state == CoreState.Disconnected)
                {
                    return Lars3.Properties.Text.Connect;
                }
                else if (state == CoreState.Disconnecting || state == CoreState.Connecting)
                {
                    return WorkflowBase.Properties.WorkflowBaseText.PleaseWait;
                }
                else
                {
                    return "";
                }
            }
        }

    }
}
