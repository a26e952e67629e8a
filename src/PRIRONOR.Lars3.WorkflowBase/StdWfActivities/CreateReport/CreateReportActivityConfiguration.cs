/*
 * Holds the default texts, labels and flags for the report-creation activity. The activity reads
 * them through its properties and replaces the whole object through SetConfiguration. The
 * constructor fills every field through resetToDefault, so a new instance is usable without
 * further setup. The fields are public and can be changed directly after construction.
 */
using PRIRONOR.Lars3.WorkflowBase.Properties;
using PRIRONOR.Lars3.Properties;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport
{
    public class CreateReportActivityConfiguration
    {
        #region Constructor & Initialize

        public CreateReportActivityConfiguration()
        {
            resetToDefault();
        }

        /// <summary>
        /// Overwrites every field, so a later call also discards any changes made since
        /// construction. Texts come from resource classes, except FinishedInstructionText, which is
        /// empty.
        /// </summary>
        public void resetToDefault()
        {
            this.Name = WorkflowBaseText.ReportCreation;
            WaitForCreationInstructionText = WorkflowBaseText.ClickNextToCreateTheReport;
            CreatingInstructionText = WorkflowBaseText.PleaseWait;
            CreatedInstructionText = WorkflowBaseText.ReportIsSuccessfullySendToDsmMyWork;
            CreatingFailedInstructionText = WorkflowBaseText.ReportCreationFailed;
            FinishedInstructionText = "";
            ProceedLabelCreated = Text.Finish;
            ProceedLabelDefault = Text.Next;
            InstructionTitle = WorkflowBaseText.InstructionsTitle;
            InstructionClickNext = WorkflowBaseText.IfNextIsClicked;
            InstructionGoToDsm = WorkflowBaseText.GoToDsmMyWorkToCreateThePdf;
            NoPermissionInstructionText = WorkflowBaseText.CertificateUserRightsError;

            // With these defaults the activity starts in its normal flow and writes only the
            // remark, not a service date.
            IsServiceDateVisible = false;
            IsRemarkVisible = true;
            HasPermission = true;
        }
        #endregion Constructor & Initialize

        #region Public Methods & Properties
        #endregion Public Methods & Properties

        #region Public Variables - Please use Methods & Properties

        public string Name;

        public string WaitForCreationInstructionText;
        public string CreatingInstructionText;
        public string CreatedInstructionText;
        public string CreatingFailedInstructionText;
        public string FinishedInstructionText;
        public string ProceedLabelCreated;
        public string ProceedLabelDefault;
        public string InstructionTitle;
        public string InstructionClickNext;
        public string InstructionGoToDsm;
        public string NoPermissionInstructionText;
        public bool IsRemarkVisible;
        public bool IsServiceDateVisible;
        /// <summary>
        /// Read only when the activity's SetConfiguration runs; false there puts it into the
        /// no-rights state, and later changes do not affect the state.
        /// </summary>
        public bool HasPermission;

        #endregion Public Variables - Please use Methods & Properties
    }
}
