/*
 * Gives a single-item chapter for CreateReportActivity a configuration object of its own. The
 * constructor keeps the caller's configuration, or builds one named after the activity title.
 * GetActivityConfiguration later swaps that stored object in for the activity's own, after copying
 * the workflow handle's current final-result permission into it.
 */
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport;
using System;
using System.Linq;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdChapter
{
  public class StdCreateReportChapter : SingleActivityChapter
  {
    private CreateReportActivityConfiguration _CreateReportActivityConfiguration;

    public StdCreateReportChapter(string chapterName, IActivityFactory factory, IWorkflowBaseProHandle workflowhandle, string ActivityTitle, CreateReportActivityConfiguration config = null)
      : base(chapterName, factory, workflowhandle, typeof(CreateReportActivity), ActivityTitle, true)
    {
      if (config == null)
      {
        _CreateReportActivityConfiguration = new CreateReportActivityConfiguration();
        _CreateReportActivityConfiguration.Name = ActivityTitle;
      }
      else
      {
        _CreateReportActivityConfiguration = config;
      }
    }

    public override object GetActivityConfiguration(IWorkflowItem workflowItem, Type activityType, object activityConfiguration)
    {
      if (!this.Items.Contains<IWorkflowItem>(workflowItem))
        throw new Exception("Error: WorkflowItem not a part of the chapter " + Name);

      if(typeof(CreateReportActivity) == activityType)
      {
        // Only a CreateReportActivityConfiguration instance triggers the swap; a null or
        // other-typed configuration, or any other activity type, is passed back unchanged.
        CreateReportActivityConfiguration config = activityConfiguration as CreateReportActivityConfiguration;
        if(config != null)
        {
          _CreateReportActivityConfiguration.HasPermission = _workflowHandle.HasPermissionToCreateFinalResult();
          return _CreateReportActivityConfiguration;
        }
      }
      return activityConfiguration;
    }
  }
}
