/*
 * Runs a step-by-step workflow that loads cell parameter data from a file into a connected
 * balance. On activation it switches the balance on, ensures service mode when the balance asks
 * for it and reads the device's cell id. OpenFile reads and decrypts the file through the arm
 * service and takes a content type, a cell id and a command list from XML elements or plain text
 * lines. Each Proceed call moves State one step from its current value. The load step sends the
 * command list through the text command manager, records it and restarts the balance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;


namespace PRIRONOR.Lars3.Balance.LoadData
{
   
    /// <summary>
    /// All progress is expressed through State, and listeners learn of each step from the
    /// PropertyChanged events that the setters below raise.
    /// </summary>
    public class LoadCellDataActivity : BaseActivity
    {
        /// <summary>
        /// Content type that marks a cell data file: Proceed accepts a file only when ContentType
        /// equals it, and OpenFile assigns it itself on the plain-text path.
        /// </summary>
        private const string LoadCellText = "LoadCell";

        private readonly IRecordService _recordService;
        private readonly IArmService _armService;
        private readonly ITextCommandManager _textCommandManager;
        private readonly IBalance _balance;
        private string _fileName;
        /// <summary>
        /// Cell id reported by the balance during activation; Proceed compares it with XmlCellId.
        /// </summary>
        private string _actCellId;
        /// <summary>
        /// Cell id taken from the opened file, or empty when none was found.
        /// </summary>
        private string _xmlCellId;
        private string _contentType;

        private readonly ILogger _logger = new Logger();
        private readonly IBalanceModeManager _balanceModeManager;
        private readonly ICore _core;


        public override string Name => Text.LoadCellData;

        /// <summary>
        /// Number returned by the text command manager for the last load; anything above zero leads
        /// to LoadedWithWarnings instead of ReadyToFinish.
        /// </summary>
        public int ErrorCounter { get; private set; }

        public LoadCellDataState State
        {
            get => _state;
            set
            {
                // Re-assigning the current state raises nothing, so the view model's State
                // handler, which advances the activity, runs only on real transitions.
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                    RaisePropertyChanged(nameof(HasUnsavedData));
                }
            }
        }
        public string FileName
        {
            get => _fileName;

            // The value is stored and announced before the emptiness check, so a null or empty
            // name is still kept and seen by listeners before the ArgumentException is thrown.
            set
            {
                _fileName = value;
                RaisePropertyChanged(nameof(FileName));
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionCannotBeEmpty);
                }
            }     
        }

        /// <summary>
        /// A null name makes the comparison null, which counts as false.
        /// </summary>
        public override bool HasUnsavedData =>FileName?.Length > 0;

        public string ActCellId
        {
            get
            {
                return _actCellId;
            }
            set
            {
                if (_actCellId != value)
                {
                    _actCellId = value;
                    RaisePropertyChanged(nameof(ActCellId));
                }

            }

        }

        public string XmlCellId
        {
            get
            {
                return _xmlCellId;
            }
            set
            {
                if (_xmlCellId != value)
                {
                    _xmlCellId = value;
                    RaisePropertyChanged(nameof(XmlCellId));
                }

            }

        }

        public string ContentType
        {
            get
            {
                return _contentType;
            }
            set
            {
                if (_contentType != value)
                {
                    _contentType = value;
                    RaisePropertyChanged(nameof(ContentType));
                }

            }

        }
        private LoadCellDataState _state = LoadCellDataState.None;

        /// <summary>
        /// Command lines from the last opened file; OpenFile clears and refills it and
        /// LoadDataToBalance sends it to the balance.
        /// </summary>
        private List<string> _commandList = new List<string>();

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException naming it.
        /// </summary>
        public LoadCellDataActivity(IArmService armService, ITextCommandManager textCommandManager, IBalance balance, IRecordService recordService, IBalanceModeManager balanceModeManager, ICore core)
        {
            if (armService == null)
            {
                throw new ArgumentNullException(nameof(armService));
            }

            if (textCommandManager == null)
            {
                    throw new ArgumentNullException(nameof(textCommandManager));
            }
            if (balance == null)
            {
                throw new ArgumentNullException(nameof(balance));
            }

            if (recordService == null)
            {
                throw new ArgumentNullException(nameof(recordService));
            }
            if (balanceModeManager == null)
            {
                throw new ArgumentNullException(nameof(balanceModeManager));
            }
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            _armService = armService;
            _textCommandManager = textCommandManager;
            _balance = balance;
            _recordService = recordService;
            _balanceModeManager = balanceModeManager;
            _core = core;
        }

        /// <summary>
        /// The mode manager is asked for service mode only when the balance reports that a manual
        /// switch is needed. Its callback maps ApprovalRequired to AwaitingApprovedModeSwitch and
        /// every other manager state to SwitchingMode, so the view shows the matching instruction
        /// while it waits.
        /// </summary>
        private async Task TestAndSetCorrectBalanceMode(CancellationToken cancellationToken)
        {
            bool isSwitchingManualRequired = await _balance.IsManualSwitchingToServiceModeRequired(cancellationToken).ConfigureAwait(false);

            if (isSwitchingManualRequired)
            {
                await _balanceModeManager.EnsureModeAsync(BalanceMode.Service, 
                    state => State = state == BalanceModeManagerState.ApprovalRequired ? LoadCellDataState.AwaitingApprovedModeSwitch : LoadCellDataState.SwitchingMode,
                    cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The workflow cannot start without a connected core; ConnectionRequiredException is
        /// thrown before the base initialization runs.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            await base.OnInitializeAsync(cancellationToken).ConfigureAwait(false);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            State = LoadCellDataState.AwaitBalanceIsReady;
            // A failure to switch the balance on is ignored, and the mode check and id read still
            // run.
            try
            {
                await this._balance.SwitchBalanceOnAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }


            // Any failure in the mode switch or the cell id read leaves the workflow in
            // NotPossibleToContinue and passes the exception on to the caller.
            try
            {
                await TestAndSetCorrectBalanceMode(cancellationToken).ConfigureAwait(false);
                ActCellId = await _balance.GetCellIdAsync(cancellationToken).ConfigureAwait(false);



                State = LoadCellDataState.AwaitingFileName;

            }
            catch (Exception)
            {

                State = LoadCellDataState.NotPossibleToContinue;
                throw; 
            }
            
           
        }
        /// <summary>
        /// States without a case here, such as AwaitingFileName or SwitchingMode, are left
        /// unchanged. Example: in FileIsOpen with ContentType equal to LoadCellText, XmlCellId "A"
        /// and ActCellId "B", the first call gives AwaitingWrongIdConfirmation and the next gives
        /// AwaitingLoadFileConfirmation.
        /// </summary>
        public async void Proceed()
        {
            switch (State)
            {
                case LoadCellDataState.FileIsOpen:

                    if (LoadCellText != ContentType)
                    {
                        State = LoadCellDataState.AwaitingWrongFileTypeConfirmation;
                    }
                    else if (XmlCellId != ActCellId && ActCellId != "")
                    {
                        State = LoadCellDataState.AwaitingWrongIdConfirmation;
                    }
                    else
                    {
                        State = LoadCellDataState.AwaitingLoadFileConfirmation;
                    }
                    break;

                case LoadCellDataState.AwaitingWrongIdConfirmation:
                    State = LoadCellDataState.AwaitingLoadFileConfirmation;
                    break;

                case LoadCellDataState.AwaitingWrongFileTypeConfirmation:
                    // A rejected file sends the workflow back to file selection.
                    State = LoadCellDataState.AwaitingFileName;

                    break;

                case LoadCellDataState.AwaitingLoadFileConfirmation:
                    State = LoadCellDataState.AwaitingFinishLoadFile;
                    break;

                case LoadCellDataState.AwaitingFinishLoadFile:

                    // Marks that the command list was sent, so a failure that happens only during
                    // the restart still counts as a passed load.
                    bool isFileLoaded = false;

                    try
                    {
                        await LoadDataToBalance().ConfigureAwait(false);
                        isFileLoaded = true;
                       
                        await RestartBalance().ConfigureAwait(false);

                        Result = ExecutorResult.Passed;
                        State = LoadCellDataState.FileLoadedToDevice;
                    }
                    catch (Exception exception)
                    {
                        _logger.Error(exception);

                        if (isFileLoaded)
                        {
                            Result = ExecutorResult.Passed;
                            State = LoadCellDataState.FileLoadedToDevice;
                        }
                        else
                        {
                            Result = ExecutorResult.Failed;
                            State = LoadCellDataState.NotPossibleToContinue;
                        }
                    }
                    break;

                case LoadCellDataState.FileLoadedToDevice:

                    // The counter was set by LoadDataToBalance: for example 2 leads to
                    // LoadedWithWarnings and 0 leads to ReadyToFinish.
                    if (ErrorCounter > 0)
                    {
                        State = LoadCellDataState.LoadedWithWarnings;
                    }
                    else
                    {
                        State = LoadCellDataState.ReadyToFinish;
                    }
                    break;


                // Each of these ends the workflow, NotPossibleToContinue included, and
                // RaiseCompleted runs after Finished is set.
                case LoadCellDataState.ReadyToFinish:
                case LoadCellDataState.NotPossibleToContinue:
                case LoadCellDataState.LoadedWithWarnings:

                    State = LoadCellDataState.Finished;
                    RaiseCompleted();
                    break;
            }
        }

        /// <summary>
        /// Resets the results of any previously opened file first, then reads, decrypts and parses
        /// the file. It ends in FileIsOpen or AwaitingWrongFileTypeConfirmation, set through State.
        /// </summary>
        public  void OpenFile(string fileName)
        {
            ContentType = "";           
            XmlCellId = "";
            _commandList.Clear();
            if (String.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionCannotBeEmpty);
            }

            // The loop breaks after the first ReadLine, so only the first line of the file is
            // used; an empty file leaves the text empty.
            StreamReader returnReader = new StreamReader(fileName);
            string encryptedText = "";
            {    
                while (!returnReader.EndOfStream)
                {
                    encryptedText = (returnReader.ReadLine());
                    break;
                }
                returnReader.Close();
            }

            // A file the arm service cannot decrypt is treated as the wrong file type, with the
            // command list already empty.
            try
            {
                encryptedText = _armService.Decrypt(encryptedText);
            }
            catch (Exception)
            {
                State = LoadCellDataState.AwaitingWrongFileTypeConfirmation;
                return;
            }
               
            if (encryptedText != null)
            {
                try
                {
                    // ReadToFollowing only moves forward, so context, key and parameters are found
                    // only in that order. The Read after each match moves to the element's text
                    // node, whose Value is taken.
                    XmlReader xmlReader = XmlReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(encryptedText)));   

                    xmlReader.Read();

                    if (xmlReader.ReadToFollowing("context"))
                    {
                        xmlReader.Read();
                        ContentType = xmlReader.Value;
                    }

                    if (xmlReader.ReadToFollowing("key"))
                    {
                        xmlReader.Read();
                        XmlCellId = xmlReader.Value;
                    }
                    if (xmlReader.ReadToFollowing("parameters"))
                    {

                        xmlReader.Read();
                        string parameters = xmlReader.Value;

                        // Splits on any line ending and drops empty lines: "A\r\nB\n\nC" gives A,
                        // B and C.
                        _commandList = Regex.Split(parameters, "\r\n|\r|\n").Where(s => s != string.Empty).ToList();

                    }
                }
                catch (Exception)
                {
                    // When the text cannot be read as XML, it is split into command lines
                    // directly.
                    try
                    {
                        _commandList = Regex.Split(encryptedText, "\r\n|\r|\n").Where(s => s != string.Empty).ToList();
                    }
                    catch (Exception exc)
                    {
                        State = LoadCellDataState.AwaitingWrongFileTypeConfirmation;
                        Console.WriteLine(exc);
                        return;
                    }

                    if (_commandList.Count > 0)
                    {
                        // On this path the id comes from the first line that starts with the fixed
                        // prefix: the text from its first double quote on, with the quotes
                        // trimmed, so a line ending in "AB12" gives AB12. A line with no quote
                        // makes IndexOf return -1, Substring throw and the id empty.
                        if (!String.IsNullOrEmpty(_commandList.Find(x => x.StartsWith("XP0361"))))
                        {
                            try
                            {
                                string key = _commandList.Find(x => x.StartsWith("XP0361"));

                                key = key.Substring(key.IndexOf('"')).Trim('"');

                                XmlCellId = key;
                            }
                            catch (Exception)
                            {
                                XmlCellId = "";
                            }
                            ContentType = LoadCellText;
                        }
                    }                    
                }

                // Fewer than two command lines, from either path, counts as the wrong file type.
                if (_commandList.Count > 1)
                {
                    State = LoadCellDataState.FileIsOpen;
                }
                else
                {
                    State = LoadCellDataState.AwaitingWrongFileTypeConfirmation;
                }
            }
        }

        /// <summary>
        /// Writes one record around the load: balance and adjustment status before it, the command
        /// list sent through the text command manager, status after it and a part naming the file.
        /// The end-status reads use CancellationToken.None, so the activity token does not cancel
        /// them.
        /// </summary>
        private async Task LoadDataToBalance()
        {
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(await RecordHelper.GetBalanceStatusAtStartAsync(_balance, CancellationTokenSource.Token).ConfigureAwait(false));
            _recordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtStartAsync(_balance, CancellationTokenSource.Token).ConfigureAwait(false));

         
            // Reset first, so a load that throws leaves the counter at zero.
            ErrorCounter = 0;
            ErrorCounter = await _textCommandManager.LoadCommandListAsync(_commandList, CancellationTokenSource.Token).ConfigureAwait(false);

            _recordService.AppendPart(await RecordHelper.GetBalanceStatusAtEndAsync(_balance, CancellationToken.None).ConfigureAwait(false));
            _recordService.AppendPart(await RecordHelper.GetAdjustmentStatusAtEndAsync(_balance, CancellationToken.None).ConfigureAwait(false));

            FormattedResult record = new FormattedResult();

            record.AppendTitle(new Title() { Key = "Balance:LoadCellData" });
            record.AppendParameter(new Parameter() { Key = "Balance:FileToLoad", Value = FileName });

            _recordService.AppendPart(record);
            _recordService.FinishRecord(null);
        }

        /// <summary>
        /// A ConnectorException is logged and answered with a disconnect, if still connected, and
        /// then a reconnect that the activity token cannot cancel. Other exceptions reach Proceed,
        /// where the file already counts as loaded.
        /// </summary>
        private async Task RestartBalance()
        {
            try
            {
                await _balance.RestartAsync(CancellationTokenSource.Token, true).ConfigureAwait(false);
            }
            catch (ConnectorException ex)
            {
                // In case the balance restart takes longer than expected, it could be that the balance write queue is not empty yet and is still processing commands.
                // To force the execution update command, wait for next communication processing cycle and reconnect afterwards.
                _logger.Error(ex);
                if (_core.CoreState == CoreState.Connected)
                {
                    await _core.DisconnectAsync(CancellationTokenSource.Token).ConfigureAwait(false);
                }
                await _core.ReconnectAsync(CancellationToken.None).ConfigureAwait(false);
            }
        }
    }
}
