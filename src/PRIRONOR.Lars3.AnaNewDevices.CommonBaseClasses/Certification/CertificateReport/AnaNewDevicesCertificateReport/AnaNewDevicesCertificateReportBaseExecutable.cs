/*
 * Adds a mandatory preparation chapter ahead of the as-found tests of a certificate report
 * workflow, and ends the workflow early when the active customer report flags a checksum error.
 * The as-found chapters are appended only once preparation completes with a pass. Both completion
 * overrides look for a BuildCertificate control whose first child is an Error item titled
 * ChecksumError. On a match they close the current test workflow, set HasChecksumError and
 * CanFinish, and return without calling the base handler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.AnaNewDevicesCertificateReport
{
  public abstract class AnaNewDevicesCertificateReportBaseExecutable : CertificateReportBaseExecutable
  {
    readonly IActivityFactory _activityFactory;

    /// <summary>
    /// Assigned in InitializeAsync; the Completed handler reads its Result, so it must exist before
    /// that event fires.
    /// </summary>
    ActivityWorkflowItem _preparationActivity;

    /// <summary>
    /// Used both to create the preparation item and to look up its chapter display name.
    /// </summary>
    protected abstract Type CertificatePreparationActivityType { get; }

    public override string Name => CommonBaseClassesText.PerformCertificationTitle;


    public AnaNewDevicesCertificateReportBaseExecutable(IRecordService recordService, IActivityFactory activityFactory,
      ICertificateAsFoundTestBaseWorkflow asFoundTestWorkflow,
      ICertificateAsLeftTestBaseWorkflow asLeftTestWorkflow,
      ICustomerReportFileHandler customerReportFileHandler) : base(recordService, activityFactory, asFoundTestWorkflow, asLeftTestWorkflow, customerReportFileHandler)
    {
      _activityFactory = activityFactory;
    }


    /// <summary>
    /// The preparation chapter is listed before base initialization, so the base leaves the
    /// as-found tests to its completion; its Completed handler is attached only after base
    /// initialization finishes.
    /// </summary>
    public override async Task InitializeAsync()
    {
      var preparationChapter = new Chapter { Name = _activityFactory.GetActivityDisplayName(CertificatePreparationActivityType) };
      _preparationActivity = new ActivityWorkflowItem(_activityFactory, CertificatePreparationActivityType, preparationChapter) { IsMandatory = true };
      preparationChapter.AddItem(_preparationActivity);
      Chapters.Add(preparationChapter);
      await base.InitializeAsync();
      _preparationActivity.Completed += _preparationActivity_Completed;
    }


    void _preparationActivity_Completed(object sender, EventArgs e)
    {
      // Any result other than Passed leaves the chapters as they are, so the as-found tests are
      // not added.
      if (_preparationActivity.Result == ExecutorResult.Passed)
      {
        // Closes whichever chapter is last at this moment, then activates the as-found workflow
        // and appends its chapters in their own order.
        Chapters.Last().IsOpen = false;
        ActiveSubWorkflows.Add(AsFoundTestWorkflow);
        UpcomingChapters.Remove(AsFoundTestWorkflow.Name);
        foreach (var chapter in AsFoundTestWorkflow.Chapters)
          Chapters.Add(chapter);
      }
    }


    protected override void _defineNextStepsWorkflow_Completed(object sender, EventArgs e)
    {
      // Skipped when the first as-left chapter is already listed or define-next-steps did not
      // pass; then only the base handler runs.
      if (!Chapters.Contains(AsLeftTestWorkflow.Chapters.First()) && DefineNextStepsWorkflow.Result == ExecutorResult.Passed)
      {
        var typeOfWorkflowControl = GetWorkflowControl(this.CustomerReportFileHandler.GetActCustomerReport());
        if (typeOfWorkflowControl == TypeOfWorkflowControl.BuildCertificate)
        {
          ICustomerReportItem customerReportItem = GetWorkflowControlDetails(this.CustomerReportFileHandler.GetActCustomerReport());
          // Only the first child is inspected: children [Error titled ChecksumError, ...] match,
          // while [Info, Error titled ChecksumError] falls through to the base handler.
          if (customerReportItem.getNoOfChildren() > 0 && customerReportItem.getChild(0).getItemId() == "Error")
          {
            if (customerReportItem.getChild(0).getTitle() == "ChecksumError")
            {
              // Returning here skips the base handler, so the workflow stops after closing the
              // as-found and define-next-steps chapters.
              CloseChaptersForWorkflow(AsFoundTestWorkflow);
              ActiveSubWorkflows.Remove(AsFoundTestWorkflow);
              DefineNextStepsWorkflow.Chapter.IsOpen = false;
              HasChecksumError = true;
              CanFinish = true;
              return;
            }
          }
        }
      }
      base._defineNextStepsWorkflow_Completed(sender, e);
    }


    protected override void _createCertificateWorkflow_Completed(object sender, EventArgs e)
    {
      // Same check for the as-left phase, using the chapter Result and the Last control lookups; a
      // match closes the as-left and create-certificate chapters.
      if (CreateCertificateWorkflow.Chapter.Result == ExecutorResult.Passed)
      {
        TypeOfWorkflowControl workflowControl = GetLastWorkflowControl(CustomerReportFileHandler.GetActCustomerReport());
        if (workflowControl == TypeOfWorkflowControl.BuildCertificate)
        {
          ICustomerReportItem crtItem = GetLastWorkflowControlDetails(CustomerReportFileHandler.GetActCustomerReport());
          if (crtItem.getNoOfChildren() > 0 && crtItem.getChild(0).getItemId() == "Error")
          {
            if (crtItem.getChild(0).getTitle() == "ChecksumError")
            {
              CloseChaptersForWorkflow(AsLeftTestWorkflow);
              ActiveSubWorkflows.Remove(AsLeftTestWorkflow);
              CreateCertificateWorkflow.Chapter.IsOpen = false;
              HasChecksumError = true;
              CanFinish = true;
              return;
            }
          }
        }
      }
      base._createCertificateWorkflow_Completed(sender, e);
    }


    /// <summary>
    /// Subclasses read the customer report: this one after define-next-steps, the two Last variants
    /// after certificate creation.
    /// </summary>
    protected abstract ICustomerReportItem GetWorkflowControlDetails(ICustomerReport customerReport);
    protected abstract TypeOfWorkflowControl GetLastWorkflowControl(ICustomerReport customerReport);
    protected abstract ICustomerReportItem GetLastWorkflowControlDetails(ICustomerReport customerReport);
  }
}
