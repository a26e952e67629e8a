/*
 * View model for the functional-test define-modules step. It accepts only the
 * DefineModulesActivity from this namespace and passes it to the shared base view model, adding
 * nothing else.
 */
using System.Runtime.CompilerServices;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.DefineModules
{
    public class DefineModulesActivityViewModel : SingleModuleDefineModulesBaseActivityViewModel
    {
        public DefineModulesActivityViewModel(DefineModulesActivity activity)
            : base(activity)
        {
        }
    }
}
