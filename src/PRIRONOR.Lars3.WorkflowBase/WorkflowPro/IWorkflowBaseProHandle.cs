using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro
{
    /// <summary>
    /// Functionality that of the Workflow_BaseProc that are needed for the Chapters
    /// </summary>
    public interface IWorkflowBaseProHandle
    {


        /// <summary>
        /// Allow access to Request id to ask config befor a chapter is activated
        /// </summary>
        /// <returns>RequestID</returns>
        int WF_REQ_ID_STD_BEFORE_CHAPTER_ACTIVATED();


        /// <summary>
        /// Allow access to Request id of the last added workflow config
        /// </summary>
        /// <returns>RequestID</returns>
        int WF_REQ_ID_LAST_ADDED_WF_CONFIG();

        /// <summary>
        /// update the Instruction section
        /// </summary>
        void updateWorkflowInstruction(Instruction workflowInstruction);

        /// <summary>
        /// Update the Proceed button
        /// </summary>
        void updateProceedButton(string label, bool status);

        /// <summary>
        /// Tells the workflow that the certificate item at the given index of the given chapter has
        /// changed, so the certificate view can refresh that entry.
        /// </summary>
        void raiseCertificateItemUpdate(ChapterBasePro chapter, int itemIndex);

        /// <summary>
        /// Checks if final result can be saved
        /// </summary>
        bool HasPermissionToCreateFinalResult();

        /// <summary>
        /// Gets the instance of current Workflow's configuration  
        /// </summary>
        object GetWorkflowConfigurationObject(ChapterBasePro ChapterWhichRequestObject, int requestID);
    }
}
