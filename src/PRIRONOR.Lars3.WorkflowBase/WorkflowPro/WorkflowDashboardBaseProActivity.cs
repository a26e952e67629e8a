using System.Collections.Generic;
using System.ComponentModel;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro
{
    /// <summary>
    /// The dashboard of a workflow pro: besides the chapters it shows the title, instruction and
    /// documents of the workflow.
    /// </summary>
    public class WorkflowDashboardBaseProActivity : WorkflowExecutableActivity
    {
        public WorkflowDashboardBaseProActivity(WorkflowBaseProExecutable executable) : base(executable)
        {
            Executable = executable;
        }

        public WorkflowBaseProExecutable Executable { get; }

        public override string Name
        {
            get { return Executable.WorkflowTitle; }
        }

        public Instruction WorkflowInstruction
        {
            get { return Executable.WorkflowInstruction; }
        }

        public string MediaInstructionTitle
        {
            get { return Executable.MediaInstructionTitle; }
        }

        public IReadOnlyList<IMediaItem> MediaItems
        {
            get { return Executable.MediaItems; }
        }

        public bool IsMediaItemsListVisible
        {
            get { return Executable.IsMediaItemsListVisible; }
        }

        public string ProceedLabel
        {
            get { return Executable.ProceedLabel; }
        }

        /// <summary>
        /// A change of CanFinish also changes the proceed label and the instruction.
        /// </summary>
        protected override void Workflow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Workflow_PropertyChanged(sender, e);
            if (e.PropertyName == nameof(WorkflowBaseProExecutable.CanFinish))
            {
                RaisePropertyChanged(nameof(ProceedLabel));
                RaisePropertyChanged(nameof(WorkflowInstruction));
            }
        }
    }
}
