/*
 * Specializes the shared workflow load-data activity for this balance family by passing the
 * executable and core straight to the base class.
 */
using JetBrains.Annotations;
using PRIRONOR.Lars3.Balance.Workflow.Configuration;

namespace PRIRONOR.Lars3.Balance.OemBalances.SPC.Configuration
{
    public class LoadDataActivity : Workflow.Configuration.LoadDataActivity
    {
        public LoadDataActivity(
            [NotNull] LoadDataExecutable executable,
            [NotNull] ICore core) : base(executable, core)
        {
        }
    }
}
