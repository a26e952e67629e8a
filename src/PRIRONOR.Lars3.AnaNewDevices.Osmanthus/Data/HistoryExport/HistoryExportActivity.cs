/*
 * Runs the device's history-file export as an executor activity and records the result. GetFile
 * runs one executor step and sets the flag that blocks further fetches. When the base step
 * delivers the result file, AddResultsToRecord keeps its name and starts a background task. That
 * task queues the file for upload and adds a service event through the ARM service. Finish either
 * closes the activity at once, reporting Passed or Canceled depending on the flag, or lets the
 * executor proceed. CreateCustomerReportEntry writes the measurement-results tables for this test
 * into the customer report file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using Table = PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems.Table;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data.HistoryExport
{
	public class HistoryExportActivity : ExecutorBaseActivity
	{
		private static readonly ILogger Logger = new Logger();

		/// <summary>
		/// Set once GetFile is called; it disables further fetching and decides whether Finish
		/// reports Passed or Canceled.
		/// </summary>
		private bool _historyExportPerformed;

		private readonly IDeviceCommunication _deviceCommunication;

		private readonly ICore _core;

		private readonly IArmService _armService;

		public HistoryExportActivity
		(
			ICore core,
			IDeviceCommunication deviceCommunication,
			IArmService armService,
			IRecordService recordService
		) : base(core, deviceCommunication, recordService)
		{
			_core = core;

			_deviceCommunication = deviceCommunication;

			_armService = armService;
		}

		public override string ActivityNameTextId => "Osmanthus:HistoryExportTitle";

		protected override OsmanthusTest TestType => OsmanthusTest.HistoryExport;

		public string OutputPath => OsmanthusConstants.HistoryExportResultPath;

		public bool CanGetFile => !_historyExportPerformed;

		public string ResultFileName => _resultFileName;

		private string _resultFileName = string.Empty;

		protected override async Task OnActivateAsync(CancellationToken cancellationToken)
		{
			// Settings for the export method, assigned before the base activation is awaited.
			AmountOfToolFiles = 0;

			MethodName = "SANUVEPEXHis";
			ActualDataClassFormat = DataClassFormat.NoFormat;
			MethodComment = "";

			await base.OnActivateAsync(cancellationToken);
		}

		/// <summary>
		/// Keeps only the file name for display, then uploads and logs the event on a separate
		/// task. This method returns without waiting for the upload.
		/// </summary>
		protected override void AddResultsToRecord(FormattedResult formattedResult, string fullPath)
		{
			_resultFileName = Path.GetFileName(fullPath);

			Task.Run
			(
				async () =>
				{
					await SendServiceEvent(_resultFileName);
				}
			);
		}

		public async Task GetFile()
		{
			// The flag is set before the step runs, so a fetch that fails still counts as
			// performed. CanGetFile turns false either way.
			_historyExportPerformed = true;

			// A fetch that throws ends in the error state, so Finish reports it as failed.
			try
			{
				await Proceed();
			}
			catch (Exception exception)
			{
				Logger.Error(exception.Message);

				Result = ExecutorResult.Failed;

				OsmanthusExecutorState = OsmanthusExecutorState.ErrorState;
			}
		}

		public async Task Finish()
		{
			switch (OsmanthusExecutorState)
			{
				// In a prepare state, the activity is closed here instead of advancing the
				// executor. Failures from cancelling or cleaning up the device link are only
				// logged, so RaiseCompleted still runs.
				case OsmanthusExecutorState.PrepareMeasurementState:
				case OsmanthusExecutorState.PrepareMethodState:
					OsmanthusExecutorState = OsmanthusExecutorState.FinishedState;

					Result = _historyExportPerformed
						? ExecutorResult.Passed
						: ExecutorResult.Canceled;

					try
					{
						await _deviceCommunication.CancelAsync(CancellationTokenSource.Token);
						
						await _deviceCommunication.CleanUpAsync(CancellationTokenSource.Token);
					}
					catch (Exception exception)
					{
						Logger.Error(exception.Message);
					}

					RaiseCompleted();

					break;
				default:
					await Proceed();

					break;
			}
		}

		protected override void CreateCustomerReportEntry
		(
			string resultFileName,
			List<string> chartList = null
		)
		{
			var section = CreateReportSection();

			foreach
			(
				var item
				in OsmanthusTableHelper.GetMeasurementResultsTables
				(
					TestType,
					string.Empty,
					CertificateWorkflowSection.AsFound,
					out _
				)
			)
			{
				var asichild = item;

				section.addChild(ref asichild);
			}

			CustomerReportFileHandler.AddDataToFile(section);
		}

		/// <summary>
		/// Returns quietly when the file is not in the export folder. Otherwise it queues the file
		/// for upload under the "History_File" category and then adds a service event for the
		/// device's customer, serial number and current technician. Exceptions are written to the
		/// console and rethrown.
		/// </summary>
		private async Task SendServiceEvent(string fileName)
		{
			var category = "History_File";

			var documentLocation = $"{category}\\{fileName}";

			var outputPath = OsmanthusConstants.HistoryExportResultPath;

			var serviceEvent = new ServiceEvent
			{
				CustomerId = _core.Context.DsmDevice.DsmCustomer.Id,
				DocumentLocation = "",
				EventName = "LARS: " + category,
				File = $@"Lars3\{documentLocation}",
				Result = true,
				SerialNumber = _core.Context.DsmDevice.SerialNumber,
				TechnicianId = _core.Session.User.TechnicianId,
				TimeStamp = DateTime.Now
			};

			try
			{
				var filepath = Path.Combine(outputPath, fileName);

				if (!File.Exists(filepath))
				{
					Logger.Debug($"Filename does not exist:{filepath}");

					return;
				}

				await _armService.AddFileToUploadQueueAsync(ServiceTools.Lars3, filepath, category);

				await _armService.AddServiceEventAsync
				(
					serviceEvent.CustomerId,
					serviceEvent.SerialNumber,
					serviceEvent,
					true
				);
			}
			catch (Exception e)
			{
				Console.WriteLine(e);

				throw;
			}
		}
	}
}
