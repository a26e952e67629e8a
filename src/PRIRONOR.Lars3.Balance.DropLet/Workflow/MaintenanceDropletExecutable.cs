using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.Balance.DropLet.CreateSmartCheckReport;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Workflow.AsFoundTest;
using PRIRONOR.Lars3.Balance.Workflow.AsLeftTest;
using PRIRONOR.Lars3.Balance.Workflow.CleaningAndInspection;
using PRIRONOR.Lars3.Balance.Workflow.Maintenance;
using PRIRONOR.Lars3.Balance.Workflow.ServiceData;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.DropLet.Workflow
{
	/// <summary>
	/// This is a Maintenance Executable which adds CreateSmartCheckReport as the first part.
	/// </summary>
  public class MaintenanceDropletExecutable : MaintenanceExecutable
  {
    /// <summary>
    /// Owns the Skip-type customer report file for this executable: it is created on initialize and
    /// deleted on completion or cancel.
    /// </summary>
    private readonly ICustomerReportFileHandler _customerReportFileHandler;
    
    /// <summary>
    /// Passed to the base constructor, which only accepts values available before the instance
    /// exists, hence static.
    /// </summary>
    private static bool hasCreateRecordActivity = true;

    /// <summary>
    /// Gets the name of the executable.
    /// </summary>
    public override string Name
    {
			// Loc done.
			get { return Text.MaintenanceWorkflowTitle; }
    }

		/// <summary>
		/// Gets the type of the custom create record activity.
		/// </summary>
		/// <value>
		/// The type of the custom create record activity.
		/// </value>
		protected override System.Type CreateRecordActivity
		{
			// Replaces the base create-record step so the SmartCheck report check runs before
			// anything else in the workflow.
			get { return typeof(CreateSmartCheckReportActivity); }
		}

    /// <summary>
    /// Initializes a new instance of the <see cref="MaintenanceDropletExecutable"/> class.
    /// </summary>
    /// <param name="recordService">The record service.</param>
    /// <param name="activityFactory">The activity factory.</param>
    /// <param name="cleaningAndInspectionWorkflow">The cleaning and inspection workflow.</param>
    /// <param name="asFoundTestWorkflow">The as found test workflow.</param>
    /// <param name="asLeftTestWorkflow">The as left test workflow.</param>
    /// <param name="serviceDataWorkflow">The service data workflow.</param>
    /// <param name="customerReportFileHandler">The customer report file handler.</param>
		/// <param name="core">The core.</param>
		/// <param name="dsmService">The DSM service.</param>
		/// <param name="mediaManager">The media manager.</param>
		/// <param name="balance">The balance.</param>
    public MaintenanceDropletExecutable(IRecordService recordService, IActivityFactory activityFactory, ICleaningAndInspectionWorkflow cleaningAndInspectionWorkflow, IAsFoundTestWorkflow asFoundTestWorkflow, IAsLeftTestWorkflow asLeftTestWorkflow, IServiceDataWorkflow serviceDataWorkflow, ICustomerReportFileHandler customerReportFileHandler, ICore core, IDsmService dsmService, IMediaManager mediaManager, IBalance balance)
      : base(recordService, activityFactory, cleaningAndInspectionWorkflow, asFoundTestWorkflow, asLeftTestWorkflow, serviceDataWorkflow, core, dsmService, mediaManager, balance, hasCreateRecordActivity)
    {
      // The dashboard is replaced here so its Completed event can be hooked for cleanup of the
      // report file.
      DashBoard = new MaintenanceActivity(this, core, dsmService, mediaManager, balance);
      DashBoard.Completed += new EventHandler(_dashBoard_Completed);

      _customerReportFileHandler = customerReportFileHandler;

			// Selects the Skip report type up front; CreateFile, DeleteFile and CancelAsync all
			// pass the same type, so the three must stay in step.
			_customerReportFileHandler.SetActTypeOfCustomerReport(TypeOfReport.Skip);
		}

    /// <summary>
    /// Called when the MaintenanceActivity has completed. 
    /// </summary>
    private void _dashBoard_Completed(object sender, EventArgs e)
    {
			// Completion of the dashboard ends the workflow, so the Skip report file is removed
			// here as on cancel.
			_customerReportFileHandler.DeleteFile(TypeOfReport.Skip);
    }
    
    /// <inheritdoc />
    public override async Task InitializeAsync()
		{
			// The file must exist before the base initialization starts the activities that may
			// use it.
			_customerReportFileHandler.CreateFile(TypeOfReport.Skip);
			await base.InitializeAsync();
    }

    /// <inheritdoc />
    public override async Task CancelAsync()
    {
			// Deleted before the base cancel so the file does not outlive a cancelled workflow
			// even if the base cancel throws.
			_customerReportFileHandler.DeleteFile(TypeOfReport.Skip);
      await base.CancelAsync();
    }
  }
}
