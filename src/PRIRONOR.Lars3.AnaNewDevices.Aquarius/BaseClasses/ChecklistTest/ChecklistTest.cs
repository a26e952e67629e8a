using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    /// <summary>
    /// Checklist test view model for a list of tests.
    /// </summary>
    public class ChecklistTest : ChecklistTestBase
    {
        /// <summary>
        /// Create checklist test without module manager
        /// </summary>
        /// <param name="testList">List of tests</param>
        /// <param name="manualChecklist">Manual checklist items</param>
        /// <param name="moduleData">Module data</param>
        public ChecklistTest(ITestList testList, IChecklistItems manualChecklist, IModuleData moduleData)
            : this(testList, manualChecklist, null, moduleData)
        {
        }

        /// <summary>
        /// Create checklist test
        /// </summary>
        /// <param name="testList">List of tests</param>
        /// <param name="manualChecklist">Manual checklist items</param>
        /// <param name="moduleManager">Module manager</param>
        /// <param name="moduleData">Module data</param>
        /// <param name="moduleNumber">Module number</param>
        /// <param name="isExpanded">Is shown expanded</param>
        public ChecklistTest(
            ITestList testList,
            IChecklistItems manualChecklist,
            IAquariusBaseModuleManager moduleManager,
            IModuleData moduleData,
            int moduleNumber = 1,
            bool isExpanded = false)
            : base(testList, manualChecklist, moduleManager, moduleData, moduleNumber, isExpanded)
        {
        }
    }
}
