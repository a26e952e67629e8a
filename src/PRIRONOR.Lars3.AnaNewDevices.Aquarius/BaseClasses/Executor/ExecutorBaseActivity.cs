/*
 * Runs one device test as a state machine held in AquariusExecutorState. The user picks up to
 * three config files, and each Proceed call moves one step: it pushes the files, starts the device
 * method, and later closes the run and writes the record. A background loop polls for
 * ReadingResultState, pulls each result file into the certificate temp folder and passes it to the
 * subclass's AddResultsToRecord. The state is changed from four places: Proceed, method state
 * events, executor property-change events and the background task. All four share _method,
 * _stopWorker and _formattedResult. Subclasses supply the test type, the activity name text id and
 * how result files become record entries.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor
{
  using PRIRONOR.Lars3.Activity;
  using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
  using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
  using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
  using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
  using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
  using PRIRONOR.Lars3.Localization;
  using PRIRONOR.Lars3.Logging;
  using PRIRONOR.Lars3.Record;
  using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
  using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
  using Properties;
  using ServiceInterface;
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Xml.Serialization;
  using System.ComponentModel;

  /// <summary>
  /// Subclasses must provide ActivityNameTextId, TestType and AddResultsToRecord, and may override
  /// the tool texts and reference material types used for the config files.
  /// </summary>
  public abstract class ExecutorBaseActivity : BaseActivity, IReportActivity
  {
    /// <summary>
    /// Each file slot is a pair, a short name and a full path, and both are always passed together.
    /// PushFile receives them, and File.Copy reads the full path and writes a copy under the short
    /// name in the temp folder.
    /// </summary>
    private string _fileName;
    private string _fullFileName;
    private string _fileName2;
    private string _fullFileName2;
    private string _fileName3;
    private string _fullFileName3;
    /// <summary>
    /// Replaced with a fresh instance before each method start. AddResultsToRecord fills it per
    /// result file, and CreateRecord appends it to the record.
    /// </summary>
    private FormattedResult _formattedResult = new FormattedResult();
    /// <summary>
    /// Set by ExecuteMethodAsync when a run starts, and set back to null by CleanupMethod. The
    /// background loop only acts while it is non-null.
    /// </summary>
    private IMethod _method;
    /// <summary>
    /// Once true, the current background loop ends after its iteration. RestartBackgroundWorker
    /// clears it before starting a new loop.
    /// </summary>
    private bool _stopWorker;
    /// <summary>
    /// Number of config file slots in use, from 0 to 3. It controls setter validation, which files
    /// are pushed, the report entries and the config folder check. Any value above 3 behaves like
    /// 3.
    /// </summary>
    public int AmountOfToolFiles;
    private readonly ICore _core;
    private readonly IDeviceCommunication _deviceCommunication;
    private readonly IMethodExecutor _methodExecutor;
    private bool _connectRecordCreated;
    /// <summary>
    /// Starts as every value of AquariusMethods.
    /// </summary>
    private IList<AquariusMethods> _aquariusMethodCollection = Enum.GetValues(typeof(AquariusMethods)).Cast<AquariusMethods>().ToList();
    private IInstrumentInfo _instrumentInfo = null;
    private IRecordService _recordService;
    private static readonly ILogger Logger = new Logger();
    /// <summary>
    /// True only while SetCustomerReportFileHandler has been given a non-null handler.
    /// </summary>
    private bool _needsCustomerReportEntry;
    private AquariusExecutorState _aquariusExecutorState = AquariusExecutorState.InitializeState;
    /// <summary>
    /// Filled from the executor, a caught exception or a connection failure just before the state
    /// is set to an error state, so listeners of that state change can read it.
    /// </summary>
    private string _errorMessageFromDevice;
    private AquariusMethods _selectedAquariusMethod;
    private bool _areDataModified;

    public abstract string ActivityNameTextId { get; }

    protected string MethodName { get; set; } = "";

    protected string MethodComment { get; set; } = "";

    protected abstract AquariusTest TestType { get; }

    protected abstract void AddResultsToRecord(FormattedResult formattedResult, string fullPath);

    public sealed override string Name { get { return LocalizationManager.Translate(ActivityNameTextId); } }

    /// <summary>
    /// The setter raises PropertyChanged only when Equals reports a different list.
    /// </summary>
    public IList<AquariusMethods> AquariusMethodsList
    {
      get { return _aquariusMethodCollection; }
      protected set
      {
        if (!Equals(value, _aquariusMethodCollection))
        {
          _aquariusMethodCollection = value;
          RaisePropertyChanged();
        }
      }
    }

    public string FileName
    {
      get { return _fileName; }
      // The value is stored and PropertyChanged is raised before validation. For example, with
      // AmountOfToolFiles = 1, assigning "" stores "", notifies, then throws. A null value throws
      // too but leaves AreDataModified unchanged.
      set
      {
        _fileName = value;
        if (value != null)
        {
          AreDataModified = true;
        }

        RaisePropertyChanged();
        if (string.IsNullOrEmpty(value) && AmountOfToolFiles > 0)
        {
          throw new ArgumentException(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionCannotBeEmpty);
        }
      }
    }

    public string FullFileName
    {
      get { return _fullFileName; }
      // Same store-then-validate order as FileName. The check applies when at least one slot is in
      // use.
      set
      {
        _fullFileName = value;
        if (value != null)
        {
          AreDataModified = true;
        }

        RaisePropertyChanged();
        if (string.IsNullOrEmpty(value) && AmountOfToolFiles > 0)
        {
          throw new ArgumentException(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionCannotBeEmpty);
        }
      }
    }

    public string FileName2
    {
      get { return _fileName2; }
      // Validation starts at the second slot, so it throws only when AmountOfToolFiles is 2 or
      // more.
      set
      {
        _fileName2 = value;
        if (value != null)
        {
          AreDataModified = true;
        }

        RaisePropertyChanged();
        if (string.IsNullOrEmpty(value) && AmountOfToolFiles > 1)
        {
          throw new ArgumentException(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionCannotBeEmpty);
        }
      }
    }

    public string FullFileName2
    {
      get { return _fullFileName2; }
      // Rejects an empty or null value only when two or more slots are in use. The value is stored
      // first.
      set
      {
        _fullFileName2 = value;
        if (value != null)
        {
          AreDataModified = true;
        }

        RaisePropertyChanged();
        if (string.IsNullOrEmpty(value) && AmountOfToolFiles > 1)
        {
          throw new ArgumentException(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionCannotBeEmpty);
        }
      }
    }

    public string FileName3
    {
      get { return _fileName3; }
      // Validation applies only when all three slots are in use.
      set
      {
        _fileName3 = value;
        if (value != null)
        {
          AreDataModified = true;
        }

        RaisePropertyChanged();
        if (string.IsNullOrEmpty(value) && AmountOfToolFiles > 2)
        {
          throw new ArgumentException(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionCannotBeEmpty);
        }
      }
    }

    public string FullFileName3
    {
      get { return _fullFileName3; }
      // Rejects an empty or null value only when AmountOfToolFiles is 3 or more. The value is
      // stored first.
      set
      {
        _fullFileName3 = value;
        if (value != null)
        {
          AreDataModified = true;
        }

        RaisePropertyChanged();
        if (string.IsNullOrEmpty(value) && AmountOfToolFiles > 2)
        {
          throw new ArgumentException(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionCannotBeEmpty);
        }
      }
    }

    public virtual bool RunWithoutRefFile { get; set; }

    /// <summary>
    /// CheckCoreState raises the change notification for this property after every check.
    /// </summary>
    public bool IsConnected
    {
      get
      {
        return _core.CoreState == CoreState.Connected;
      }
    }

    protected DataClassFormat ActualDataClassFormat { get; set; }

    protected ICustomerReportFileHandler CustomerReportFileHandler { get; private set; }

    public string ErrorMessageFromDevice { get { return _errorMessageFromDevice; } }
    /// <summary>
    /// The three tool texts become the entries of MissingConfigFileList for slots with no matching
    /// file in the config folder.
    /// </summary>
    public virtual string ToolText1 { get { return "OsmanthusText.PhotometricAccuracy"; } }
    public virtual string ToolText2 { get { return "OsmanthusText.WavelengthAccuracy"; } }
    public virtual string ToolText3 { get { return "osmanthustext.straylight"; } }
    /// <summary>
    /// CheckIfConfigFilesExist wraps these patterns with wildcards. For example "*" + "*.xml" +
    /// "*.*" gives "**.xml**.*".
    /// </summary>
    public string FileSignature1 { get { return "*.xml"; } }
    public string FileSignature2 { get { return "*.xml"; } }
    public string FileSignature3 { get { return "*.xml"; } }
    public virtual EFilterType ReferenceMaterialType1 { get { return EFilterType.PhotometricAccuracy; } }
    public virtual EFilterType ReferenceMaterialType2 { get { return EFilterType.WavelengthAccuracy; } }
    public virtual EFilterType ReferenceMaterialType3 { get { return EFilterType.Straylight; } }
    public IList<string> MissingConfigFileList { get; private set; }

    /// <summary>
    /// Registers ClosingHandler on the core context and subscribes to executor property changes, so
    /// executor state flows into AquariusExecutorState from construction on.
    /// </summary>
    public ExecutorBaseActivity(
                                    ICore core,
                                    IDeviceCommunication deviceCommunication,
                                    IMethodExecutor methodExecutor,
                                    IRecordService recordService)
  {
      _core = core;
      _core.Context.ClosingHandler = ClosingHandler;
      _deviceCommunication = deviceCommunication;
      _methodExecutor = methodExecutor;
      _recordService = recordService;
      _methodExecutor.PropertyChanged += MethodExecutor_PropertyChanged;
    }
    /// <summary>
    /// Maps whichever executor state is current onto the AquariusExecutorState of the same meaning,
    /// whatever property changed. For the four error states the device message is copied first.
    /// Executor states not listed leave the current state untouched.
    /// </summary>
    private void MethodExecutor_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (_methodExecutor.MethodExecutorState)
      {
        case MethodExecutorState.InitializeState:
          {
            AquariusExecutorState = AquariusExecutorState.InitializeState;
            break;
          }

        case MethodExecutorState.SelectConfigFileState:
          {
            AquariusExecutorState = AquariusExecutorState.SelectConfigFileState;
            break;
          }

        case MethodExecutorState.PreparingDeviceBeforeExecuting:
          {
            AquariusExecutorState = AquariusExecutorState.PreparingDeviceBeforeExecuting;
            break;
          }

        case MethodExecutorState.OpenAndSendConfigFileState:
          {
            AquariusExecutorState = AquariusExecutorState.OpenAndSendConfigFileState;
            break;
          }

        case MethodExecutorState.RunningState:
          {
            AquariusExecutorState = AquariusExecutorState.RunningState;
            break;
          }

        case MethodExecutorState.ReadingResultState:
          {
            AquariusExecutorState = AquariusExecutorState.ReadingResultState;
            break;
          }

        case MethodExecutorState.FinishedState:
          {
            AquariusExecutorState = AquariusExecutorState.FinishedState;
            break;
          }

        case MethodExecutorState.MethodFinishedState:
          {
            AquariusExecutorState = AquariusExecutorState.MethodFinishedState;
            break;
          }

        case MethodExecutorState.MethodCancelledState:
          {
            AquariusExecutorState = AquariusExecutorState.MethodCancelledState;
            break;
          }

        case MethodExecutorState.ErrorState:
          {
            _errorMessageFromDevice = _methodExecutor.ErrorMessageFromDevice;
            AquariusExecutorState = AquariusExecutorState.ErrorState;
            break;
          }

        case MethodExecutorState.ExecuteMethodErrorState:
          {
            _errorMessageFromDevice = _methodExecutor.ErrorMessageFromDevice;
            AquariusExecutorState = AquariusExecutorState.ExecuteMethodErrorState;
            break;
          }

        case MethodExecutorState.StartMethodErrorState:
          {
            _errorMessageFromDevice = _methodExecutor.ErrorMessageFromDevice;
            AquariusExecutorState = AquariusExecutorState.StartMethodErrorState;
            break;
          }

        case MethodExecutorState.ReadingResultError:
          {
            _errorMessageFromDevice = _methodExecutor.ErrorMessageFromDevice;
            AquariusExecutorState = AquariusExecutorState.ReadingResultError;
            break;
          }
      }
    }

    /// <summary>
    /// Started moves to RunningState. Finished moves to ReadingResultState only when the run is
    /// still in RunningState, so a late Finished after an error or cancel does not start result
    /// reading. Exceptions are logged and not rethrown because this runs as an event callback from
    /// the method object.
    /// </summary>
    private void _method_StateChanged(object sender, MethodStateEventArgs e)
    {
      try
      {
        var state = e.State;
        Logger.Debug($"Method state changed to: {e.State}");

        switch (state)
        {
          case MethodState.Started:
            {
              AquariusExecutorState = AquariusExecutorState.RunningState;
              break;
            }

          case MethodState.Finished:
            {
              if (AquariusExecutorState == AquariusExecutorState.RunningState)
              {
                AquariusExecutorState = AquariusExecutorState.ReadingResultState;
              }

              break;
            }
        }
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }
    }

    /// <summary>
    /// Clears the stop flag first; otherwise the new loop would exit at once. Uses the activity's
    /// own token source.
    /// </summary>
    protected void RestartBackgroundWorker()
    {
      _stopWorker = false;
      BackgroundWorker(50, CancellationTokenSource.Token);
    }

    /// <summary>
    /// Fire-and-forget polling loop that checks every `milliseconds`. It does work only once per
    /// run: on reaching ReadingResultState with a live method, it sets _stopWorker so this pass is
    /// the last, even if reading fails.
    /// </summary>
    private void BackgroundWorker(int milliseconds, CancellationToken cancellationToken)
    {
      Task.Run(async () =>
        {
          while (!cancellationToken.IsCancellationRequested && !_stopWorker)
          {
            IMethodResult[] methodResults = null;
            try
            {
              if (_method != null && AquariusExecutorState == AquariusExecutorState.ReadingResultState)
              {
                _stopWorker = true;

                // Waits two seconds before asking the method for an error. A cancellation during
                // this wait is handled by the catch below.
                await Task.Delay(2000, cancellationToken);

                // A reported method error ends the run as cancelled, without pulling results.
                if (_method != null && _method.GetError() != MethodError.Nothing)
                {
                  CleanupMethod();
                  AquariusExecutorState = AquariusExecutorState.MethodCancelledState;
                  Result = ExecutorResult.Canceled;
                  break;
                }
                else
                {
                  if (_method != null)
                  {
                    // Each result is pulled into CertificateTempPath under its bare file name. For
                    // example "a/b/result.xml" becomes "result.xml" there, and that path is handed
                    // to the subclass. Two results with the same bare name would overwrite each
                    // other.
                    var results = _method.GetResults().ToArray();
                    methodResults = results;
                    Directory.CreateDirectory(CommonBaseConstants.CertificateTempPath);
                    foreach (var result in results)
                    {
                      var fullPath = Path.Combine(CommonBaseConstants.CertificateTempPath, Path.GetFileName(result.FileName));
                      await _deviceCommunication.PullFile(cancellationToken, DeviceFileSystem.Temp, result.FileName, fullPath);
                      AddResultsToRecord(_formattedResult, fullPath);
                    }
                  }

                  // Reached only after every result file was pulled and processed.
                  AquariusExecutorState = AquariusExecutorState.MethodFinishedState;
                }
              }
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
              break;
            }
            catch (Exception ex)
            {
              Logger.Debug($"last state = {AquariusExecutorState}");
              Logger.Error(ex);

              if (methodResults != null)
              {
                Logger.Debug($"Contents of results");
                for (int i = 0; i < methodResults.Length; i++)
                {
                  Logger.Debug($"{methodResults[i].FileName}");
                }
                Logger.Debug($"---End---");
              }
              else
              {
                Logger.Debug($"methodResults = null");
              }

              _errorMessageFromDevice = AquariusText.MessageFromTheDevice + ": " + ex.Message + ".";
              AquariusExecutorState = AquariusExecutorState.ErrorState;
              Result = ExecutorResult.Canceled;
              await _deviceCommunication.DisconnectAsync(CancellationToken.None);
            }

            // This delay sits outside the try, so a cancellation here ends the task through the
            // exception rather than through the loop condition.
            await Task.Delay(TimeSpan.FromMilliseconds(milliseconds), cancellationToken);
            methodResults = null;
          }
        },
        cancellationToken);
    }

    /// <summary>
    /// Takes the device method name from the TestType mapping and resets the format and comment
    /// before the connection check. Any failure ends in StartMethodErrorState with the exception
    /// text.
    /// </summary>
    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
      MethodName = AquariusConstants.MethodName[TestType];
      ActualDataClassFormat = DataClassFormat.NoFormat;

      MethodComment = "";

      try
      {
        AquariusExecutorState = AquariusExecutorState.InitializeState;
        await CheckCoreState();
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
        _errorMessageFromDevice = ex.Message + ".";
        AquariusExecutorState = AquariusExecutorState.StartMethodErrorState;
      }
    }

    /// <summary>
    /// Resets the selection and starts the polling loop on the activation token. It then enters
    /// SelectConfigFileState last, which is the state Proceed needs to start a run.
    /// </summary>
    protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
    {
      SelectedAquariusMethod = AquariusMethods.SpHSDNone;

      BackgroundWorker(50, cancellationToken);
      await base.OnActivatedAsync(cancellationToken);
      AquariusExecutorState = AquariusExecutorState.SelectConfigFileState;
    }

    /// <summary>
    /// Throws before base initialization when the core is not connected.
    /// </summary>
    protected override Task OnInitializeAsync(CancellationToken cancellationToken)
    {
      if (_core.CoreState != CoreState.Connected)
      {
        throw new ConnectionRequiredException();
      }

      _deviceCommunication.PerformConnectionCheck(cancellationToken);
      return base.OnInitializeAsync(cancellationToken);
    }

    #region Background worker methods

    /// <summary>
    /// Registered as the core context's closing handler. It reads the core state and completes at
    /// once, with no further action.
    /// </summary>
    private async Task ClosingHandler(CancellationToken cancellationToken)
    {
      var coreState = _core.CoreState;
      await Task.FromResult(0);
    }

    /// <summary>
    /// Event handler for CoreStateChanged
    /// </summary>
    protected async void _core_CoreStateChanged(object sender, EventArgs e)
    {
      try
      {
        await CheckCoreState();
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }
    }

    /// <summary>
    /// Updates content only when connected, and logs update failures instead of rethrowing. It
    /// raises IsConnected in either case so bindings follow both connects and disconnects.
    /// </summary>
    protected async Task CheckCoreState()
    {
      if (_core.CoreState == CoreState.Connected)
      {
        try
        {
          await UpdateContent(CancellationTokenSource.Token);
        }
        catch (Exception ex)
        {
          Logger.Error("Updating content threw an exception", ex);
        }
      }

      RaisePropertyChanged("IsConnected");
    }

    #endregion Background worker methods

    /// <summary>
    /// Removes the core state subscription and cleans up the executor.
    /// </summary>
    protected override void OnDeactivate()
    {
      _core.CoreStateChanged -= _core_CoreStateChanged;
      _methodExecutor.Cleanup();
    }

    /// <summary>
    /// Does nothing when no method is active. It stops the worker and deregisters the state handler
    /// before cancelling, so the cancel cannot trigger state transitions. Failures of Cancel and
    /// Cleanup are ignored so both are attempted and _method is always cleared.
    /// </summary>
    private void CleanupMethod()
    {
      if (_method != null)
      {
        _stopWorker = true;
        _method.DeregisterEventHandler(_method_StateChanged);
        try
        {
          _method.Cancel();
        }
        catch
        {
          // ignored
        }
        try
        {
          _method.Cleanup();
        }
        catch
        {
          // ignored
        }
        _method = null;
      }
    }

    /// <summary>
    /// The report section is built from Result as it stands before Result is set to Canceled a few
    /// lines below.
    /// </summary>
    protected override async Task OnCancelAsync()
    {
      if (_needsCustomerReportEntry)
      {
        var section = CreateReportSection();

        CustomerReportFileHandler.AddDataToFile(section);
      }

      _methodExecutor.Cleanup();
      Result = ExecutorResult.Canceled;
      await base.OnCancelAsync();
    }

    /// <summary>
    /// Only marks that the first update happened; later calls change nothing.
    /// </summary>
    public async Task UpdateContent(CancellationToken cancellationToken)
    {
      await Task.FromResult(0);

      if (!_connectRecordCreated)
      {
        _connectRecordCreated = true;
      }
    }

    /// <summary>
    /// One call per user step, chosen by the current state. From SelectConfigFileState it checks
    /// the connection, clears any earlier method, and pushes the config files. It then starts the
    /// record and the device method. The error, cancelled and finished states all move to
    /// FinishedState and raise Completed, but only MethodFinishedState writes the record.
    /// </summary>
    public async virtual Task Proceed()
    {
      switch (AquariusExecutorState)
      {
        case AquariusExecutorState.SelectConfigFileState:
          {
            if (_core.CoreState != CoreState.Connected)
            {
              _errorMessageFromDevice = AquariusText.ConnectionFailed;
              AquariusExecutorState = AquariusExecutorState.ErrorState;
              break;
            }

            AquariusExecutorState = AquariusExecutorState.PreparingDeviceBeforeExecuting;

            // Clears any method left from an earlier run so its handler and worker flag cannot
            // affect the new run.
            CleanupMethod();

            // open and send config file
            if (AmountOfToolFiles > 0)
            {
              AquariusExecutorState = AquariusExecutorState.OpenAndSendConfigFileState;

              try
              {
                await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.Local, FileName, FullFileName);
              }
              catch (Exception ex)
              {
                Logger.Error(ex);
                _errorMessageFromDevice = AquariusText.MessageFromTheDevice + ": " + ex.Message + ".";
                AquariusExecutorState = AquariusExecutorState.ErrorState;
                break;
              }
            }

            if (AmountOfToolFiles > 1)
            {
              AquariusExecutorState = AquariusExecutorState.OpenAndSendConfigFileState;

              try
              {
                await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.Local, FileName2, FullFileName2);                
              }
              catch (Exception ex)
              {
                Logger.Error(ex);
                _errorMessageFromDevice = AquariusText.MessageFromTheDevice + ": " + ex.Message + ".";
                AquariusExecutorState = AquariusExecutorState.ErrorState;
                break;
              }
            }

            if (AmountOfToolFiles > 2)
            {
              AquariusExecutorState = AquariusExecutorState.OpenAndSendConfigFileState;
              try
              {
                await _deviceCommunication.PushFile(CancellationTokenSource.Token, DeviceFileSystem.Local, FileName3, FullFileName3);
              }
              catch (Exception ex)
              {
                Logger.Error(ex);
                _errorMessageFromDevice = AquariusText.MessageFromTheDevice + ": " + ex.Message + ".";
                AquariusExecutorState = AquariusExecutorState.ErrorState;
                break;
              }
            }

            // start method execution
            try
            {
              // The result is reset and the record started before execution, so entries from a
              // previous run are not carried over.
              _method = null;
              _formattedResult = new FormattedResult();
              _recordService.StartRecord(GetType().FullName);

              _method = await _deviceCommunication.ExecuteMethodAsync(CancellationTokenSource.Token, MethodName, MethodComment);

              // RunningState is set before the handler is registered. A Started event arriving
              // afterwards sets the same state again.
              AquariusExecutorState = AquariusExecutorState.RunningState;
              _method.RegisterEventHandler(_method_StateChanged);
            }
            catch (Exception ex)
            {
              Logger.Error(ex.Message);
              _errorMessageFromDevice = AquariusText.MessageFromTheDevice + ": " + ex.Message + ".";

              // An exception whose message is exactly this text leads to ExecuteMethodErrorState,
              // and any other leads to ErrorState. Both are closed by the next Proceed call.
              if (ex.Message == "The operation failed on the device")
              {
                AquariusExecutorState = AquariusExecutorState.ExecuteMethodErrorState;
                break;
              }

              AquariusExecutorState = AquariusExecutorState.ErrorState;
            }

            break;
          }

        // The worker has already cleaned up the method on this path, so only completion is raised.
        case AquariusExecutorState.MethodCancelledState:
          {
            AquariusExecutorState = AquariusExecutorState.FinishedState;
            RaiseCompleted();
            break;
          }

        case AquariusExecutorState.ErrorState:
        case AquariusExecutorState.ReadingResultError:
        case AquariusExecutorState.StartMethodErrorState:
        case AquariusExecutorState.ExecuteMethodErrorState:
          {
            AquariusExecutorState = AquariusExecutorState.FinishedState;
            CleanupMethod();
            RaiseCompleted();
            break;
          }

        // The only path that writes the record, and it runs after the worker has processed every
        // result file.
        case AquariusExecutorState.MethodFinishedState:
          {
            AquariusExecutorState = AquariusExecutorState.FinishedState;
            CleanupMethod();
            CreateRecord();
            RaiseCompleted();
            break;
          }
      }
    }

    /// <summary>
    /// Adds the name of each config file in use to the section and copies the file into the temp
    /// folder, overwriting an earlier copy. Chart names are numbered from zero; for example, a list
    /// of two charts gives ResultChartFileName0 and ResultChartFileName1. It needs a handler set
    /// through SetCustomerReportFileHandler.
    /// </summary>
    protected virtual void CreateCustomerReportEntry(string resultFileName, List<string> chartList = null)
    {
      var section = CreateReportSection();

      ICustomerReportItem tmp;

      var tempFolder = CommonBaseConstants.CertificateTempPath;

      if (!Directory.Exists(tempFolder))
      {
        Directory.CreateDirectory(tempFolder);
      }

      if (AmountOfToolFiles > 0 && !string.IsNullOrEmpty(FileName))
      {
        tmp = new Text("ConfigFileName1", "", FileName);
        section.addChild(ref tmp);

        File.Copy(FullFileName, Path.Combine(tempFolder, FileName), true);
      }

      if (AmountOfToolFiles > 1 && !string.IsNullOrEmpty(FileName2))
      {
        tmp = new Text("ConfigFileName2", "", FileName2);
        section.addChild(ref tmp);

        File.Copy(FullFileName2, Path.Combine(tempFolder, FileName2), true);
      }

      if (AmountOfToolFiles > 2 && !string.IsNullOrEmpty(FileName3))
      {
        tmp = new Text("ConfigFileName3", "", FileName3);
        section.addChild(ref tmp);

        File.Copy(FullFileName3, Path.Combine(tempFolder, FileName3), true);
      }

      tmp = new Text("ResultFileName", "", resultFileName);
      section.addChild(ref tmp);

      if (chartList != null)
      {
        for (int i = 0; i < chartList.Count; i++)
        {
          tmp = new Text($"ResultChartFileName{i}", "", chartList[i]);
          section.addChild(ref tmp);
        }
      }

      CustomerReportFileHandler.AddDataToFile(section);
    }

    /// <summary>
    /// The section is keyed by the test type, and Result is stored as text.
    /// </summary>
    protected Section CreateReportSection()
    {
      return new Section(TestType.ToString(), "", Result.ToString());
    }

    /// <summary>
    /// When the subclass added nothing, a default title and the current Result are added so the
    /// record still has content. The record is finished with the untranslated text id as its title.
    /// </summary>
    private void CreateRecord()
    {
      var resultTitle = ActivityNameTextId;
      if (!_formattedResult.Items.Any())
      {
        _formattedResult.AppendTitle(new Title() { Key = "Balance:Results" });
        _formattedResult.AppendParameter(new TranslatableParameter { Key = "Balance:Result", Value = Result.ToString() });
      }

      _recordService.AppendPart(_formattedResult);

      _recordService.FinishRecord(resultTitle);
    }

    /// <summary>
    /// The file name is resolved against CertificateTempPath, where the worker stores pulled result
    /// files.
    /// </summary>
    private T ReadXml<T>(string fileName)
    {
      using (var reader = new StreamReader(Path.Combine(new[] {CommonBaseConstants.CertificateTempPath, fileName})))
      {
        var serializer = new XmlSerializer(typeof(T));
        return (T)serializer.Deserialize(reader);
      }
    }

    protected GenericResultClass<T> GetDataFromXmlFile<T>(string fileName)
    {
      return new GenericResultClass<T>(ReadXml<T>(fileName));
    }

    #region Test not saved

    /// <summary>
    /// Is true if any property is changed (set)
    /// </summary>
    public bool AreDataModified
    {
      get
      {
        return _areDataModified;
      }

      set
      {
        _areDataModified = value;
      }
    }

    /// <summary>
    /// Checks if the test has been finished or Cancelled and that none of the properties has been changed
    /// </summary>
    public override bool HasUnsavedData
    {
      get {
            return (AreDataModified ||
                  ((AquariusExecutorState != AquariusExecutorState.InitializeState) &&
                  (AquariusExecutorState != 0) &&
                  (AquariusExecutorState != AquariusExecutorState.SelectConfigFileState) &&
                  (AquariusExecutorState != AquariusExecutorState.MethodCancelledState)
                  ));
            }
    }
    #endregion

    /// <summary>
    /// Passing null turns off report entries on cancel.
    /// </summary>
    public void SetCustomerReportFileHandler(ICustomerReportFileHandler customerReportFileHandler)
    {
      _needsCustomerReportEntry = customerReportFileHandler != null;
      CustomerReportFileHandler = customerReportFileHandler;
    }

    public IInstrumentInfo InstrumentInfo
    {
      get { return _instrumentInfo; }
      set
      {
        _instrumentInfo = value;

        RaisePropertyChanged();
      }
    }

    public AquariusMethods SelectedAquariusMethod
    {
      get { return _selectedAquariusMethod; }
      set
      {
        _selectedAquariusMethod = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// Raises PropertyChanged on every assignment, even when the value is unchanged, so listeners
    /// see each transition.
    /// </summary>
    public AquariusExecutorState AquariusExecutorState
    {
      get { return _aquariusExecutorState; }
      set
      {
        _aquariusExecutorState = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// Checks one slot per tool file in use and creates the config folder if it is missing. The
    /// name of every tool with no matching file goes into MissingConfigFileList. It returns true
    /// only when all are found, so with AmountOfToolFiles = 0 it returns true with an empty list.
    /// </summary>
    private bool CheckIfConfigFilesExist()
    {
      bool fileExist = true;
      List<string> missingConfigFileList = new List<string>();

      List< KeyValuePair<string, string>> toolKeyValueList = new List<KeyValuePair<string, string>>();
      if (AmountOfToolFiles >= 1)
      {
        toolKeyValueList.Add(new KeyValuePair<string, string>(ToolText1, FileSignature1));
      }
      if (AmountOfToolFiles >= 2)
      {
        toolKeyValueList.Add(new KeyValuePair<string, string>(ToolText2, FileSignature2));
      }
      if (AmountOfToolFiles >= 3)
      {
        toolKeyValueList.Add(new KeyValuePair<string, string>(ToolText3, FileSignature3));
      }

      var configFileFolder = CommonBaseConstants.ConfigDataPath;

      if (!Directory.Exists(configFileFolder))
      {
        Directory.CreateDirectory(configFileFolder);
      }
      foreach (var toolKeyValue in toolKeyValueList)
      {
        bool fileExistsInsideFolder = (Directory.GetFiles(configFileFolder, "*" + toolKeyValue.Value + "*.*").Length != 0);
        fileExist &= fileExistsInsideFolder;
        if (!fileExistsInsideFolder)
        {
          missingConfigFileList.Add(toolKeyValue.Key);
        }
      }
      MissingConfigFileList = missingConfigFileList;
      return fileExist;
    }
  }
}
