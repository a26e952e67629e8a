using System;

namespace PRIRONOR.Lars3.Balance.Workflow.Configuration
{
    /// <summary>
    /// Dashboard of a load data workflow: it shows the step the workflow is at.
    /// </summary>
    public class LoadDataActivity : PRIRONOR.Lars3.Workflow.WorkflowExecutableActivity
    {
        private readonly LoadDataExecutable _executable;

        public LoadDataActivity(LoadDataExecutable executable, ICore core)
            : base(executable)
        {
            if (core == null) throw new ArgumentNullException(nameof(core));

            _executable = executable;
            Core = core;
        }

        protected ICore Core { get; }

        public LoadDataState State
        {
            get { return _executable.State; }
        }

        public bool SkipLoadCellData
        {
            get { return _executable.SkipLoadCellData; }
        }
    }
}
