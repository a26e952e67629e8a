/*
 * Defines the visual inspection chapter as a single-activity chapter that runs
 * VisualChecksActivity under the title the caller supplies, passing true and null to the base
 * constructor. The selected modules and the workflow handle are only stored here.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.CheckLists.VisualChecks;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdChapter;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.Chapters
{
    /// <summary>
    /// Workflow chapter for visual inspection
    /// </summary>
    public class VisualInspectionChapter : SingleActivityChapter
    {
        #region Privates

        /// <summary>
        /// The module list is kept as passed, so a call without modules leaves this field null.
        /// </summary>
        private List<INineFocusModuleDefinition> _selectedModules;
        private IWorkflowBaseProHandle _workflowhandle;

        #endregion Privates

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="chapterName"></param>
        /// <param name="factory"></param>
        /// <param name="selectedModules"></param>
        public VisualInspectionChapter(string chapterName, IActivityFactory factory, IWorkflowBaseProHandle workflowhandle,
            string ActivityTitle,
            List<INineFocusModuleDefinition> selectedModules = null)
            : base(chapterName, factory, workflowhandle, typeof(VisualChecksActivity), ActivityTitle, true, null)
        {
            // store temp information for the chapter
            _selectedModules = selectedModules;

            _workflowhandle = workflowhandle;
        }
    }
}
