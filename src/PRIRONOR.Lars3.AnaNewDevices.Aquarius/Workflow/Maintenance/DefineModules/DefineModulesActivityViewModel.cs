using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.DefineModules
{
    /// <summary>
    /// View model of the maintenance's define-modules step.
    /// </summary>
    public class DefineModulesActivityViewModel : DefineModulesBaseActivityViewModel
    {
        public DefineModulesActivityViewModel(DefineModulesActivity activity)
            : base(activity)
        {
        }
    }
}
