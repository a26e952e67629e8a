using System;
using System.Threading.Tasks;
using System.Xml;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.WorkflowBase.CreateRecord;
using PRIRONOR.Lars3.WorkflowBase.Properties;

namespace PRIRONOR.Lars3.Balance.DropLet.CreateSmartCheckReport
{
	/// <summary>
	/// An activity for starting a new Maintenance.  This will create the new record and
	/// prepare to start the first step.
	/// </summary>
	public class CreateSmartCheckReportActivity : CreateRecordBaseActivity
	{
		/// <summary>
		/// Needed to check the connection and to read the technician id of the current session.
		/// </summary>
		private readonly ICore _core;
		private readonly IArmService _armService;

		/// <summary>
		/// Initializes a new instance of the <see cref="CreateSmartCheckReportActivity"/> class.
		/// </summary>
		/// <param name="core">The core.</param>
		/// <param name="armService">The arm service.</param>
		/// <param name="customerReportFileHandler">The customer report file handler.</param>
		/// <exception cref="System.ArgumentNullException">
		/// core
		/// or
		/// armService
		/// </exception>
		public CreateSmartCheckReportActivity(ICore core, IArmService armService, ICustomerReportFileHandler customerReportFileHandler)
			: base(customerReportFileHandler)
		{
			// Both dependencies are checked here because initialization uses them without further
			// null checks.
			if (core == null)
			{
				throw new ArgumentNullException("core");
			}
			if (armService == null)
			{
				throw new ArgumentNullException("armService");
			}

			_core = core;
			_armService = armService;
		}

		/// <summary>
		/// Called when this activity is executed for the first time to perform any initializations.
		/// </summary>
		/// <param name="cancellationToken">
		/// Token to observe for a <see cref="System.Threading.CancellationTokenSource.Cancel()" /> request
		/// </param>
		/// <returns>
		/// A task that represents the work queued to execute in the ThreadPool.
		/// </returns>
		/// <exception cref="PRIRONOR.Lars3.ConnectionRequiredException">
		/// </exception>
		protected override async Task OnInitializeAsync(System.Threading.CancellationToken cancellationToken)
		{
			// Check on state.
			if (_core.CoreState != CoreState.Connected)
			{
				// Rights data can only be fetched over a live connection, so initialization stops
				// before any remote call.
				throw new ConnectionRequiredException();
			}

			// The rights management document is fetched per technician and for the DSM tool.
			string serviceDocument = await _armService.GetRightsManagementDataAsync(_core.Session.User.TechnicianId, ServiceTools.Dsm);

			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, external entities and DTDs in the returned XML are not loaded.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(serviceDocument);

			// A missing node and the text "False" both count as not registered; any other text,
			// including an empty one, lets the base flow run.
			XmlNode node = xmlDoc.SelectSingleNode("DRM/ApplicationSettings/Application/View1/ServiceDocument87");

			// Only proceed if the device is in DSM and in the report.
			if (node == null || node.InnerText == "False")
			{
				// The balance ID is not in the DSM report, so no record can be created.
				State = CreateRecordState.UserHasNoRights;
			}
			else
			{
				// The device is in the DSM report, continue with the base flow.
				await base.OnInitializeAsync(cancellationToken);
			}
		}

		/// <inheritdoc />
		public override async Task ProceedAsync()
		{
			// Checks if the balance ID is in DSM report and finishes the activity.
			if (State == CreateRecordState.UserHasNoRights)
			{
				// Ending as Finished with no result lets the workflow continue
				// without a record instead of stopping it.
				State = CreateRecordState.Finished;
				Result = ExecutorResult.NotAvailable;
				// Raised directly because the base ProceedAsync, which would normally complete the
				// activity, is skipped.
				RaiseCompleted();
			}
			else
			{
				// If everything is ok proceeds with base flow.
				await base.ProceedAsync();
			}
		}
	}
}
