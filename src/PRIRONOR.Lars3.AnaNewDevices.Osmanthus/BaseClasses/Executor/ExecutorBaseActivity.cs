using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.Executor
{
	/// <summary>
	/// Base of the steps that run a method on the instrument. Each Proceed moves one step on: from
	/// <see cref="OsmanthusExecutorState.PrepareMethodState"/> it sends the tool files and starts the
	/// method named <see cref="MethodName"/>; when the method has ended its result files are copied
	/// to <see cref="OsmanthusConstants.ResultPath"/>, and the next Proceed writes the record and
	/// completes the step.
	/// </summary>
	public abstract class ExecutorBaseActivity : BaseActivity, IReportActivity
	{
		private static readonly ILogger Logger = new Logger();

		private readonly object _sync = new object();
		private readonly ICore _core;
		private readonly IDeviceCommunication _deviceCommunication;
		private readonly IRecordService _recordService;
		private readonly List<string> _resultFiles = new List<string>();
		private IMethod _method;
		private OsmanthusExecutorState _osmanthusExecutorState = OsmanthusExecutorState.InitializeState;
		private string _errorMessageFromDevice = string.Empty;
		private string _fileName;
		private string _fullFileName;
		private string _fileName2;
		private string _fullFileName2;
		private string _fileName3;
		private string _fullFileName3;

		/// <summary>
		/// True once a customer report file handler was set; the finished method then adds its
		/// section to the customer report.
		/// </summary>
		protected bool _needsCustomerReportEntry;

		/// <summary>
		/// Number of tool files (FileName, FileName2, FileName3) sent to the instrument before the
		/// method starts.
		/// </summary>
		public int AmountOfToolFiles;

		public ExecutorBaseActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
		{
			if (core == null)
			{
				throw new ArgumentNullException(nameof(core));
			}
			if (deviceCommunication == null)
			{
				throw new ArgumentNullException(nameof(deviceCommunication));
			}
			if (recordService == null)
			{
				throw new ArgumentNullException(nameof(recordService));
			}
			_core = core;
			_deviceCommunication = deviceCommunication;
			_recordService = recordService;
		}

		#region Properties

		/// <summary>
		/// Translation key of the step's name; the record is finished under it.
		/// </summary>
		public abstract string ActivityNameTextId { get; }

		public override string Name => LocalizationManager.Translate(ActivityNameTextId);

		/// <summary>
		/// The test this step runs; its name is the id of the step's customer report section.
		/// </summary>
		protected abstract OsmanthusTest TestType { get; }

		/// <summary>
		/// The method run on the instrument.
		/// </summary>
		protected string MethodName { get; set; } = string.Empty;

		/// <summary>
		/// Comment handed to the instrument with the method; it shows up in the method's result.
		/// </summary>
		protected string MethodComment { get; set; } = string.Empty;

		protected DataClassFormat ActualDataClassFormat { get; set; }

		protected ICustomerReportFileHandler CustomerReportFileHandler { get; private set; }

		public bool IsConnected => _core.CoreState == CoreState.Connected;

		/// <summary>
		/// What the instrument answered when the method could not be started or run.
		/// </summary>
		public string ErrorMessageFromDevice => _errorMessageFromDevice;

		/// <summary>
		/// Local paths of the result files copied from the instrument by the last method.
		/// </summary>
		public IList<string> ResultFiles
		{
			get
			{
				lock (_sync)
				{
					return _resultFiles.ToList();
				}
			}
		}

		public OsmanthusExecutorState OsmanthusExecutorState
		{
			get { return _osmanthusExecutorState; }
			set
			{
				_osmanthusExecutorState = value;
				RaisePropertyChanged();
			}
		}

		public string FileName
		{
			get { return _fileName; }
			set
			{
				_fileName = value;
				RaisePropertyChanged();
			}
		}

		public string FullFileName
		{
			get { return _fullFileName; }
			set
			{
				_fullFileName = value;
				RaisePropertyChanged();
			}
		}

		public string FileName2
		{
			get { return _fileName2; }
			set
			{
				_fileName2 = value;
				RaisePropertyChanged();
			}
		}

		public string FullFileName2
		{
			get { return _fullFileName2; }
			set
			{
				_fullFileName2 = value;
				RaisePropertyChanged();
			}
		}

		public string FileName3
		{
			get { return _fileName3; }
			set
			{
				_fileName3 = value;
				RaisePropertyChanged();
			}
		}

		public string FullFileName3
		{
			get { return _fullFileName3; }
			set
			{
				_fullFileName3 = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// True while a method was started and its results are not yet recorded.
		/// </summary>
		public override bool HasUnsavedData =>
			OsmanthusExecutorState != OsmanthusExecutorState.InitializeState &&
			OsmanthusExecutorState != OsmanthusExecutorState.PrepareMethodState &&
			OsmanthusExecutorState != OsmanthusExecutorState.MethodCancelledState &&
			OsmanthusExecutorState != OsmanthusExecutorState.FinishedState;

		#endregion

		#region Lifecycle

		/// <summary>
		/// The step needs a connected instrument.
		/// </summary>
		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			if (_core.CoreState != CoreState.Connected)
			{
				throw new ConnectionRequiredException();
			}
			await _deviceCommunication.PerformConnectionCheck(cancellationToken);
			await base.OnInitializeAsync(cancellationToken);
		}

		protected override Task OnActivateAsync(CancellationToken cancellationToken)
		{
			OsmanthusExecutorState = OsmanthusExecutorState.InitializeState;
			return base.OnActivateAsync(cancellationToken);
		}

		/// <summary>
		/// The step is ready to start its method once it is shown.
		/// </summary>
		protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
		{
			await base.OnActivatedAsync(cancellationToken);
			OsmanthusExecutorState = OsmanthusExecutorState.PrepareMethodState;
		}

		protected override void OnDeactivate()
		{
			CleanupMethod();
		}

		/// <summary>
		/// Stops a running method; the section written to the customer report tells the step was
		/// aborted.
		/// </summary>
		protected override async Task OnCancelAsync()
		{
			CleanupMethod();
			Result = ExecutorResult.Canceled;
			if (_needsCustomerReportEntry)
			{
				CustomerReportFileHandler.AddDataToFile(CreateReportSection());
			}
			await base.OnCancelAsync();
		}

		#endregion

		/// <summary>
		/// One step per call: starts the method from PrepareMethodState; records and completes the
		/// step from MethodFinishedState; completes it without a record after a cancel or an error.
		/// Other states (the method is running) are left as they are.
		/// </summary>
		public virtual async Task Proceed()
		{
			switch (OsmanthusExecutorState)
			{
				case OsmanthusExecutorState.PrepareMethodState:
					await StartMethodAsync(CancellationTokenSource.Token);
					break;

				case OsmanthusExecutorState.MethodFinishedState:
					OsmanthusExecutorState = OsmanthusExecutorState.FinishedState;
					CleanupMethod();
					CreateRecord();
					RaiseCompleted();
					break;

				case OsmanthusExecutorState.MethodCancelledState:
					OsmanthusExecutorState = OsmanthusExecutorState.FinishedState;
					CleanupMethod();
					RaiseCompleted();
					break;

				case OsmanthusExecutorState.ErrorState:
				case OsmanthusExecutorState.StartMethodErrorState:
				case OsmanthusExecutorState.ExecuteMethodErrorState:
				case OsmanthusExecutorState.ReadingResultError:
					OsmanthusExecutorState = OsmanthusExecutorState.FinishedState;
					CleanupMethod();
					RaiseCompleted();
					break;
			}
		}

		/// <summary>
		/// Adds what the result file says to the record; fullPath is the local copy of the method's
		/// first result file.
		/// </summary>
		protected abstract void AddResultsToRecord(FormattedResult formattedResult, string fullPath);

		/// <summary>
		/// Adds the step's section to the customer report: the tool files sent and the result file.
		/// </summary>
		protected virtual void CreateCustomerReportEntry(string resultFileName, List<string> chartList = null)
		{
			var section = CreateReportSection();
			ICustomerReportItem item;
			if (AmountOfToolFiles > 0 && !string.IsNullOrEmpty(FileName))
			{
				item = new Text("ConfigFileName1", "", FileName);
				section.addChild(ref item);
			}
			if (AmountOfToolFiles > 1 && !string.IsNullOrEmpty(FileName2))
			{
				item = new Text("ConfigFileName2", "", FileName2);
				section.addChild(ref item);
			}
			if (AmountOfToolFiles > 2 && !string.IsNullOrEmpty(FileName3))
			{
				item = new Text("ConfigFileName3", "", FileName3);
				section.addChild(ref item);
			}
			item = new Text("ResultFileName", "", resultFileName);
			section.addChild(ref item);
			if (chartList != null)
			{
				for (var i = 0; i < chartList.Count; i++)
				{
					item = new Text($"ResultChartFileName{i}", "", chartList[i]);
					section.addChild(ref item);
				}
			}
			CustomerReportFileHandler.AddDataToFile(section);
		}

		/// <summary>
		/// The step's customer report section, named after the test and holding the step's result.
		/// </summary>
		protected Section CreateReportSection()
		{
			return new Section(TestType.ToString(), "", Result.ToString());
		}

		/// <summary>
		/// A null handler turns the customer report entry off.
		/// </summary>
		public void SetCustomerReportFileHandler(ICustomerReportFileHandler customerReportFileHandler)
		{
			_needsCustomerReportEntry = customerReportFileHandler != null;
			CustomerReportFileHandler = customerReportFileHandler;
		}

		private async Task StartMethodAsync(CancellationToken cancellationToken)
		{
			if (_core.CoreState != CoreState.Connected)
			{
				_errorMessageFromDevice = OsmanthusText.ConnectionFailed;
				OsmanthusExecutorState = OsmanthusExecutorState.ErrorState;
				return;
			}

			OsmanthusExecutorState = OsmanthusExecutorState.PrepareMeasurementState;
			CleanupMethod();
			lock (_sync)
			{
				_resultFiles.Clear();
			}

			var toolFiles = new[] { Tuple.Create(FileName, FullFileName), Tuple.Create(FileName2, FullFileName2), Tuple.Create(FileName3, FullFileName3) };
			for (var i = 0; i < AmountOfToolFiles && i < toolFiles.Length; i++)
			{
				OsmanthusExecutorState = OsmanthusExecutorState.OpenAndSendConfigFileState;
				try
				{
					await _deviceCommunication.PushFile(cancellationToken, DeviceFileSystem.Local, toolFiles[i].Item1, toolFiles[i].Item2);
				}
				catch (Exception ex)
				{
					Logger.Error(ex);
					_errorMessageFromDevice = OsmanthusText.MessageFromTheDevice + ": " + ex.Message;
					OsmanthusExecutorState = OsmanthusExecutorState.ErrorState;
					return;
				}
			}

			try
			{
				// The record is started with the method and finished when the results are recorded.
				_recordService.StartRecord(GetType().FullName);
				var method = await _deviceCommunication.ExecuteMethodAsync(cancellationToken, MethodName, MethodComment);
				lock (_sync)
				{
					_method = method;
					OsmanthusExecutorState = OsmanthusExecutorState.RunningState;
				}
				method.RegisterEventHandler(Method_StateChanged);
				// A method that ended before the handler was registered is caught up here.
				OnMethodState(method, method.GetState());
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				_errorMessageFromDevice = OsmanthusText.MessageFromTheDevice + ": " + ex.Message;
				Result = ExecutorResult.Failed;
				OsmanthusExecutorState = OsmanthusExecutorState.StartMethodErrorState;
			}
		}

		private void Method_StateChanged(object sender, MethodStateEventArgs e)
		{
			OnMethodState(sender as IMethod, e.State);
		}

		/// <summary>
		/// Leaves RunningState once, when the method has ended: a finished method has its results
		/// read, a cancelled or failed one ends the run.
		/// </summary>
		private void OnMethodState(IMethod method, MethodState state)
		{
			lock (_sync)
			{
				if (method == null || method != _method || OsmanthusExecutorState != OsmanthusExecutorState.RunningState)
				{
					return;
				}
				switch (state)
				{
					case MethodState.Finished:
						OsmanthusExecutorState = OsmanthusExecutorState.ReadingResultState;
						break;
					case MethodState.CANCELLED:
						Result = ExecutorResult.Canceled;
						OsmanthusExecutorState = OsmanthusExecutorState.MethodCancelledState;
						return;
					case MethodState.FAILED:
					case MethodState.ERROR:
						_errorMessageFromDevice = OsmanthusText.MethodFailedOnTheDevice;
						Result = ExecutorResult.Failed;
						OsmanthusExecutorState = OsmanthusExecutorState.ExecuteMethodErrorState;
						return;
					default:
						return;
				}
			}
			Task.Run(() => ReadResultsAsync(method, CancellationTokenSource.Token));
		}

		/// <summary>
		/// Copies the method's result files from the instrument to the test's result folder.
		/// </summary>
		private async Task ReadResultsAsync(IMethod method, CancellationToken cancellationToken)
		{
			try
			{
				var error = method.GetError();
				if (error != MethodError.None)
				{
					Result = error == MethodError.Cancelled ? ExecutorResult.Canceled : ExecutorResult.Failed;
					_errorMessageFromDevice = OsmanthusText.MethodFailedOnTheDevice;
					OsmanthusExecutorState = error == MethodError.Cancelled
						? OsmanthusExecutorState.MethodCancelledState
						: OsmanthusExecutorState.ExecuteMethodErrorState;
					return;
				}

				var folder = OsmanthusConstants.ResultPath(TestType);
				if (!Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}
				var files = new List<string>();
				foreach (var result in method.GetResults())
				{
					var localPath = Path.Combine(folder, result.FileName);
					await _deviceCommunication.PullFile(cancellationToken, DeviceFileSystem.Temp, result.FileName, localPath);
					files.Add(localPath);
				}
				lock (_sync)
				{
					_resultFiles.AddRange(files);
				}
				Result = ExecutorResult.Passed;
				OsmanthusExecutorState = OsmanthusExecutorState.MethodFinishedState;
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				_errorMessageFromDevice = OsmanthusText.MessageFromTheDevice + ": " + ex.Message;
				Result = ExecutorResult.Failed;
				OsmanthusExecutorState = OsmanthusExecutorState.ReadingResultError;
			}
		}

		/// <summary>
		/// Finishes the record started with the method; the subclass adds what the result says, and
		/// the step's section goes to the customer report when a handler is set.
		/// </summary>
		private void CreateRecord()
		{
			var formattedResult = new FormattedResult();
			var resultFile = ResultFiles.FirstOrDefault();
			if (resultFile != null)
			{
				AddResultsToRecord(formattedResult, resultFile);
			}
			if (!formattedResult.Items.Any())
			{
				formattedResult.AppendTitle(new Record.Title { Key = "Balance:Results" });
				formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:Result", Value = Result.GetKey() });
			}
			_recordService.AppendPart(formattedResult);
			_recordService.FinishRecord(ActivityNameTextId);

			if (_needsCustomerReportEntry)
			{
				CreateCustomerReportEntry(resultFile == null ? string.Empty : Path.GetFileName(resultFile));
			}
		}

		/// <summary>
		/// Releases the method on the instrument; errors are ignored so that the method is always
		/// dropped.
		/// </summary>
		private void CleanupMethod()
		{
			IMethod method;
			lock (_sync)
			{
				method = _method;
				_method = null;
			}
			if (method == null)
			{
				return;
			}
			method.DeregisterEventHandler(Method_StateChanged);
			try
			{
				if (method.GetState() == MethodState.Running || method.GetState() == MethodState.Preparing)
				{
					method.Cancel();
				}
				method.Cleanup();
			}
			catch (Exception ex)
			{
				Logger.Debug(ex);
			}
		}
	}
}
