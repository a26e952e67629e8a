/*
 * Drives the home screen for a connected InMotion instrument. It reads hardware detection, board,
 * rack, tower, service date and statistics data through the instrument communication object, fills
 * observable lists and properties for display, and decides which menu entries the core context
 * hides. OnInitializeAsync subscribes to instrument error notifications. OnActivateAsync
 * subscribes to core state changes, reads and possibly resets the last error, then calls
 * UpdateContent, and OnActivatedAsync turns LastError into the error dialog text. OnDeactivate and
 * the closing handler undo the subscriptions, and records go to the record service after the first
 * update and on closing while connected.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.HomeActivity
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.Linq;
    using Activity;
    using System.Collections.ObjectModel;
    using CommonBaseClasses;
    using Connectors.InMotionServiceUsbConnector;
    using inMotionService;
    using Logging;
    using Properties;
    using Record;

    /// <inheritdoc cref="BaseActivity"/>
    /// <seealso cref="BaseActivity"/>
    public class HomeActivity : BaseActivity
    {
        /// <summary>
        /// Whether the error dialog is shown
        /// </summary>
        private bool showErrorDialog;

        /// <summary>
        /// The core
        /// </summary>
        private readonly ICore _core;

        /// <summary>
        /// Gets the name of the activity.
        /// </summary>
        /// <value>The name.</value>
        public override string Name => "";

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        public bool IsConnected => _core.CoreState == CoreState.Connected;

        /// <summary>
        /// Gets or sets a value indicating whether this instance has kf board.
        /// </summary>
        /// <value><c>true</c> if this instance has kf board; otherwise, <c>false</c>.</value>
        public bool HasKfBoard { get; set; }

        /// <summary>
        /// Set from the instrument in UpdateContent, or set when the device model name contains
        /// "PX" if the core became disconnected during activation. When true, UpdateContent hides
        /// the stirrer and pump test entries and fills the extra statistics rows.
        /// </summary>
        public bool HasPxBoard { get; set; }

        /// <summary>
        /// Also gates the rack row in the statistics table, the RackRows parameter in the record
        /// and the arm rack adjustment menu entry.
        /// </summary>
        public bool HasRackDrive { get; set; }

        /// <summary>
        /// Bound flag for the error dialog, which OnActivatedAsync sets after filling
        /// ConcatedErrorMsg. The setter raises the change notification on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        public bool ShowErrorDialog
        {
            get { return this.showErrorDialog; }
            set
            {
                this.showErrorDialog = value;
                RaisePropertyChanged("ShowErrorDialog");
            }
        }

        /// <summary>
        ///     Date of last service
        /// </summary>
        public DateTime? LastServiceDate { get; protected set; }

        /// <summary>
        ///     Date of next service
        /// </summary>
        public DateTime? NextServiceDate { get; set; }

        /// <summary>
        ///     Beaker height
        /// </summary>
        public string BeakerHeight { get; set; }

        /// <summary>
        ///     Rack type
        /// </summary>
        public string RackType { get; set; }

        /// <summary>
        /// Four lines for code, message, source and detail, each prefixed with its localized label
        /// and joined by newlines. It raises no change notification of its own, so it is filled
        /// before ShowErrorDialog is set to true.
        /// </summary>
        public string ConcatedErrorMsg { get; set; }

        /// <summary>
        ///     Operating hours
        /// </summary>
        private int OperatingHours { get; set; }

        /// <summary>
        /// Number of rows reported with the rack type by GetRackTypeAndInfo. It is written to the
        /// record only when a rack drive is present.
        /// </summary>
        public int RackRows { get; set; }


        /// <summary>
        /// These counters are read only in the PX branch of UpdateContent and feed the lift, arm
        /// and rack statistics rows. Without a PX board they keep whatever value they had before.
        /// </summary>
        private int NrOfArmCycles { get; set; }

        private int NrOfLiftCycles { get; set; }

        private int NrOfRackMovements { get; set; }

        /// <summary>
        /// Tower flags, types and orientations come from the instrument diagnostics results. Types
        /// and orientations are stored as the enum names from ToString, and the record includes a
        /// tower's pair only when its flag is true.
        /// </summary>
        public bool HasTowerA { get; set; }

        public bool HasTowerB { get; set; }

        public string TowerAType { get; set; }

        public string TowerBType { get; set; }

        public string TowerAOrientation { get; set; }

        public string TowerBOrientation { get; set; }

        /// <summary>
        /// Channel for the instrument queries, the mechanics reset and the error-notification
        /// subscription used throughout this class.
        /// </summary>
        private readonly IInMotionCommunication _inMotionCommunication;

        /// <summary>
        /// Name of the service technician that is logged in
        /// </summary>
        public string ServiceTechnicianName { get; set; }


        /// <summary>
        /// Rows for hardware detection components, filled by GetDevices from HwDetectionCheck.
        /// UpdateContent clears it before calling GetDevices, so repeated updates do not duplicate
        /// rows.
        /// </summary>
        public readonly ObservableCollection<DeviceStatusValue> MainDeviceStatusList =
            new ObservableCollection<DeviceStatusValue>();

        /// <summary>
        /// Rows for the statistics table. After UpdateContent clears it, the overall instrument row
        /// comes first, and the lift, arm, rack, pump and valve rows follow only when a PX board is
        /// present.
        /// </summary>
        public readonly ObservableCollection<InMotionPxDeviceStatistic> PxDeviceStatistics = new ObservableCollection<InMotionPxDeviceStatistic>();

        /// <summary>
        /// Rows for optional hardware found by GetDevices: stirrers, pumps, stop valve, heating
        /// tube, air pump, cover ups and data readers. Each row added there has the status
        /// optionalDetected.
        /// </summary>
        public readonly ObservableCollection<DeviceStatusValue> OptionalDeviceStatusList =
            new ObservableCollection<DeviceStatusValue>();
       
        /// <summary>
        /// The instrument information
        /// </summary>
        private InMotionInstrumentInfo instrumentInfo;

        /// <summary>
        /// Whether the content has been updated.
        /// </summary>
        private bool _isUpdated;

        /// <summary>
        /// The record service
        /// </summary>
        private readonly IRecordService _recordService;

        /// <summary>
        /// Gets or sets the instrument information.
        /// </summary>
        /// <value>
        /// The instrument information.
        /// </value>
        public InMotionInstrumentInfo InstrumentInfo
        {
            get { return this.instrumentInfo; }
            set
            {
                // Set from GetInstrumentInfoAsync in UpdateContent. CreateRecord reads the serial
                // number, software and hardware versions, platform, device type and device id from
                // it.
                this.instrumentInfo = value;
                RaisePropertyChanged("InstrumentInfo");
            }
        }

        /// <summary>
        /// True only after UpdateContent has run to its end without an exception. It is reset at
        /// the start of every update, on a CommandFailedException and in OnDeactivate, and the
        /// error handler uses it to decide whether to hide the menu before disconnecting.
        /// </summary>
        public bool IsUpdated
        {
            get { return this._isUpdated; }
            private set
            {
                this._isUpdated = value;
                RaisePropertyChanged("IsUpdated");
            }
        }

        private IInMotionTestError lastError;

        /// <summary>
        /// Holds the last instrument error as text: ItemText2 is the code, ItemText3 the message,
        /// ItemText4 the source and ItemText5 the detail, while ItemText1 is left empty. It is
        /// created in OnInitializeAsync, which therefore has to run before activation writes or
        /// reads it.
        /// </summary>
        public IInMotionTestError LastError
        {
            get { return this.lastError; }
            set
            {
                this.lastError = value;
                RaisePropertyChanged("LastError");
            }
        }      

        /// <summary>
        /// Display row that pairs a label and a readable status text with the raw status. Because
        /// it is a struct, each row is copied into the collections by value.
        /// </summary>
        public struct DeviceStatusValue
        {
            public KeyValuePair<string, string> DeviceStatusStrings { get; set; }
            public EInMotionComponentStatus StatusValue{ get; set; }
        }
        
       

        /// <summary>
        /// Ensures the Base:Connect record is written once per instance. It is written after the
        /// first UpdateContent, whether or not that update succeeded.
        /// </summary>
        private bool _connectRecordCreated;

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeActivity"/> class.
        /// </summary>
        /// <param name="core">The core.</param>
        /// <param name="recordService">The record service.</param>
        /// <param name="inMotionCommunication">Communication with instrument</param>
        /// <exception cref="System.ArgumentNullException">
        /// core
        /// or
        /// recordService
        /// or
        /// inMotionCommunication
        /// </exception>
        public HomeActivity(ICore core, IRecordService recordService, IInMotionCommunication inMotionCommunication)
        {
            // Each dependency is checked before any field is set, so a failed construction never
            // registers the closing handler.
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            if (recordService == null)
            {
                throw new ArgumentNullException(nameof(recordService));
            }
            if (inMotionCommunication == null)
            {
                throw new ArgumentNullException(nameof(inMotionCommunication));
            }
            _core = core;
            _inMotionCommunication = inMotionCommunication;
            // Assigns ClosingHandler as the core context's closing handler. That handler removes
            // the error subscription and writes the disconnect record.
            _core.Context.ClosingHandler = ClosingHandler;
            _recordService = recordService;            
        }

        /// <summary>
        /// Handles error notifications pushed by the instrument service. Only code 410 is acted on,
        /// and nothing happens while the active activity's type is named
        /// DeviceTypeRackTypeActivity. Otherwise the core is disconnected on a background task, and
        /// the menu is hidden first if the content had been filled.
        /// </summary>
        private void OnevtInMotionErrorNotifReceived(object sender, InMotionError e)
        {
            if (e.errorCode == 410)
            {
                if (_core.GetActActivity().GetType().Name != "DeviceTypeRackTypeActivity")
                {
                    try
                    {
                        // The disconnect is started without being awaited, so the notification
                        // callback returns at once. The connected state is checked inside the task
                        // because it can change before the task runs.
                        Task.Run(async () =>
                        {
                            if (_core.CoreState == CoreState.Connected)
                            {
                                if (IsUpdated)
                                    RemoveMenu();
                                
                                await _core.DisconnectAsync(CancellationTokenSource.Token);
                            }
                        });
                    }
                    catch (Exception )
                    {
                   
                    }
                }
            }
        }

        /// <summary>
        /// Removes the error subscription added in OnInitializeAsync. While still connected, it
        /// writes a Base:Disconnect record using the values from the last update, and all of its
        /// work runs synchronously.
        /// </summary>
        private async Task ClosingHandler(CancellationToken cancellationToken)
        {
            if (_inMotionCommunication.GetInMotionConnection() != null)
            {
                _inMotionCommunication.GetInMotionConnection().GetInMotionService().evtInMotionErrorNotifReceived -=
                    OnevtInMotionErrorNotifReceived;
            }
            if (_core.CoreState == CoreState.Connected)
            {
                CreateRecord("Base:Disconnect");
            }
            // Task.FromResult(0) is already complete, so this await finishes immediately.
            await Task.FromResult(0);
        }
        
        /// <summary>
        /// Event handlers must be async void, so exceptions are caught and logged here. Without the
        /// catch they would be rethrown on the synchronization context.
        /// </summary>
        private async void _core_CoreStateChanged(object sender, EventArgs e)
        {
            try
            {
                await CheckCoreState();
                await Task.FromResult(0);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Only notifies bindings that IsConnected may have changed. IsConnected reads the core
        /// state on each access, so there is no cached value to refresh.
        /// </summary>
        private async Task CheckCoreState()
        {
            await Task.FromResult(0);
            RaisePropertyChanged("IsConnected");
        }

        /// <summary>
        /// LastError is created before anything else, so OnActivateAsync and OnActivatedAsync
        /// always find an object to write and read. The error subscription is made only if a
        /// connection exists at this point.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            LastError = new InMotionTestError();
            if (_inMotionCommunication.GetInMotionConnection() != null)
            {
                _inMotionCommunication.GetInMotionConnection().GetInMotionService().evtInMotionErrorNotifReceived +=
                    OnevtInMotionErrorNotifReceived;
            }
            // Base initialization runs after the subscription is in place.
            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Fills MainDeviceStatusList from the hardware detection check, then adds a row to
        /// OptionalDeviceStatusList for each optional part the instrument reports present. It
        /// appends without clearing, so callers clear both lists first, as UpdateContent does. Its
        /// calls use the activity's own CancellationTokenSource.
        /// </summary>
        private async Task GetDevices()
        {
            foreach (
                var componentList in (await this._inMotionCommunication.HwDetectionCheck(CancellationTokenSource.Token))
                    .componentList)
            {
                // The label comes from the component enum's description and the status text from
                // GetDescription. For example, requiredMissing becomes the Required and Missing
                // texts joined by a comma.
                var item = new DeviceStatusValue()
                {
                    DeviceStatusStrings =
                        new KeyValuePair<string, string>(componentList.Key.GetDescription(),
                            GetDescription(componentList.Value)),
                    StatusValue = componentList.Value
                };
                this.MainDeviceStatusList.Add(item);
            }


            var listStirrerAreas = new List<EInMotionStirrer>()
            {
                EInMotionStirrer.EInMotionStirrer1,
                EInMotionStirrer.EInMotionStirrer2,
                EInMotionStirrer.EInMotionStirrer3,
                EInMotionStirrer.EInMotionStirrer4,
                EInMotionStirrer.EInMotionStirrer5,
                EInMotionStirrer.EInMotionStirrer6,
            };

            // Numbering follows the position in the list, not the count found. If only stirrers 1
            // and 3 are present, the rows read Stirrer 1 and Stirrer 3.
            var loopCounter = 1;
            foreach (var stirrerArea in listStirrerAreas)
            {
                if (await _inMotionCommunication.IsStirrerPresentAsync(CancellationTokenSource.Token, stirrerArea))
                {
                    var item = new DeviceStatusValue()
                    {
                        DeviceStatusStrings =
                            new KeyValuePair<string, string>("Stirrer " + loopCounter.ToString(),
                                InMotionText.Optional + ", " +
                                InMotionText.Detected),
                        StatusValue = EInMotionComponentStatus.optionalDetected
                    };

                    this.OptionalDeviceStatusList.Add(item);
                }
                loopCounter++;
            }

            var listPumps = new List<EInMotionPump>()
            {
                EInMotionPump.EInMotionPump1,
                EInMotionPump.EInMotionPump2,
                EInMotionPump.EInMotionPump3,
                EInMotionPump.EInMotionPump4,
                EInMotionPump.EInMotionPump5,
                EInMotionPump.EInMotionPump6,
            };

            // Reset so pump labels restart at 1, with the same position-based numbering as the
            // stirrers.
            loopCounter = 1;
            foreach (var pump in listPumps)
            {
                if (await _inMotionCommunication.IsNormalPumpPresentAsync(CancellationTokenSource.Token, pump))
                {
                    var item = new DeviceStatusValue()
                    {
                        DeviceStatusStrings =
                            new KeyValuePair<string, string>("Pump " + loopCounter.ToString(),
                                InMotionText.Optional + ", " +
                                InMotionText.Detected),
                        StatusValue = EInMotionComponentStatus.optionalDetected
                    };
                    this.OptionalDeviceStatusList.Add(item);
                }
                loopCounter++;
            }

            // Each of the next three checks adds at most one row with a fixed label.
            if (await _inMotionCommunication.IsStopValveKfAvailable(CancellationTokenSource.Token))
            {
                var value = new DeviceStatusValue()
                {
                    DeviceStatusStrings =
                            new KeyValuePair<string, string>("Stop valve ",
                                InMotionText.Optional + ", " +
                                InMotionText.Detected),
                    StatusValue = EInMotionComponentStatus.optionalDetected
                };
                OptionalDeviceStatusList.Add(value);
            }

            if (await _inMotionCommunication.IsHeatingTubeKfAvailable(CancellationTokenSource.Token))
            {
                var value = new DeviceStatusValue()
                {
                    DeviceStatusStrings =
                        new KeyValuePair<string, string>("Heating tube ",
                            InMotionText.Optional + ", " +
                            InMotionText.Detected),
                    StatusValue = EInMotionComponentStatus.optionalDetected
                };
                OptionalDeviceStatusList.Add(value);
            }

            if (await _inMotionCommunication.IsAirPumpKfAvailable(CancellationTokenSource.Token))
            {
                var value = new DeviceStatusValue()
                {
                    DeviceStatusStrings =
                        new KeyValuePair<string, string>("Air pump ",
                            InMotionText.Optional + ", " +
                            InMotionText.Detected),
                    StatusValue = EInMotionComponentStatus.optionalDetected
                };
                OptionalDeviceStatusList.Add(value);
            }

            var listCoverUps = new List<EInMotionCoverUp>()
            {
                EInMotionCoverUp.eInMotionCoverUp_coverUp1,
                EInMotionCoverUp.eInMotionCoverUp_coverUp2,
                EInMotionCoverUp.eInMotionCoverUp_coverUp3, 
                EInMotionCoverUp.eInMotionCoverUp_coverUp4,
            };

            // Cover ups are counted rather than listed. The counter starts at 0 and rises once per
            // present cover up, so three present give a single row "Cover up (3)", and none gives
            // no row.
            loopCounter = 0;
            foreach (var coverUp in listCoverUps)
            {
                if (await _inMotionCommunication.IsCoverUpPresent(CancellationTokenSource.Token, coverUp))
                {
                    loopCounter++;
                }
            }

            if (loopCounter > 0)
            {
                var item = new DeviceStatusValue()
                {
                    DeviceStatusStrings =
                        new KeyValuePair<string, string>("Cover up (" + loopCounter.ToString() + ")",
                            InMotionText.Optional + ", " +
                            InMotionText.Detected),
                    StatusValue = EInMotionComponentStatus.optionalDetected
                };
                this.OptionalDeviceStatusList.Add(item);
            }


            // Each of the four data reader checks adds at most one row. Rfid1 and Barcode1 are
            // labeled Outer, and Rfid2 and Barcode2 are labeled Inner.
            if (await _inMotionCommunication.IsDataReaderPresent(CancellationTokenSource.Token,
                EInMotionDataOptionReader.eInMotionDataOptionReader_Rfid1))
            {
                var item = new DeviceStatusValue()
                {
                    DeviceStatusStrings =
                        new KeyValuePair<string, string>("SmartSample (Outer) ",
                            InMotionText.Optional + ", " +
                            InMotionText.Detected),
                    StatusValue = EInMotionComponentStatus.optionalDetected
                };
                this.OptionalDeviceStatusList.Add(item);
            }

            if (await _inMotionCommunication.IsDataReaderPresent(CancellationTokenSource.Token,
                EInMotionDataOptionReader.eInMotionDataOptionReader_Rfid2))
            {
                var item = new DeviceStatusValue()
                {
                    DeviceStatusStrings =
                        new KeyValuePair<string, string>("SmartSample (Inner) ",
                            InMotionText.Optional + ", " +
                            InMotionText.Detected),
                    StatusValue = EInMotionComponentStatus.optionalDetected
                };
                this.OptionalDeviceStatusList.Add(item);
            }

            if (await _inMotionCommunication.IsDataReaderPresent(CancellationTokenSource.Token,
                EInMotionDataOptionReader.eInMotionDataOptionReader_Barcode1))
            {
                var item = new DeviceStatusValue()
                {
                    DeviceStatusStrings =
                        new KeyValuePair<string, string>("Barcode reader (Outer) ",
                            InMotionText.Optional + ", " +
                            InMotionText.Detected),                   
                    StatusValue = EInMotionComponentStatus.optionalDetected
                };
                this.OptionalDeviceStatusList.Add(item);
            }

            if (await _inMotionCommunication.IsDataReaderPresent(CancellationTokenSource.Token,
                EInMotionDataOptionReader.eInMotionDataOptionReader_Barcode2))
            {
                var item = new DeviceStatusValue()
                {
                    DeviceStatusStrings =
                        new KeyValuePair<string, string>("Barcode reader (Inner) ",
                            InMotionText.Optional + ", " +
                            InMotionText.Detected),
                    StatusValue = EInMotionComponentStatus.optionalDetected
                };
                this.OptionalDeviceStatusList.Add(item);
            }
        }

        /// <summary>
        /// Maps a component status to the localized Required or Optional text and the Detected or
        /// Missing text, joined by a comma. Any status not matched by the switch yields an empty
        /// string.
        /// </summary>
        private string GetDescription(EInMotionComponentStatus status)
        {
            var description = "";
            switch (status)
            {
                case EInMotionComponentStatus.optionalDetected:
                    description = InMotionText.Optional + ", " + InMotionText.Detected;
                    break;
                case EInMotionComponentStatus.optionalMissing:
                    description = InMotionText.Optional + ", " + InMotionText.Missing;
                    break;
                case EInMotionComponentStatus.requiredDetected:
                    description = InMotionText.Required + ", " + InMotionText.Detected;
                    break;
                case EInMotionComponentStatus.requiredMissing:
                    description = InMotionText.Required + ", " + InMotionText.Missing;
                    break;
            }

            return description;
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);

            // ItemText2 holds the error code as text. Both "0" and empty mean no error, and the
            // dialog is shown only for a real code while the core is not disconnected.
            if (LastError.ItemText2 != "0" && LastError.ItemText2 != "" && _core.CoreState != CoreState.Disconnected)
            {
                // Waits 500 ms before filling the dialog. Cancellation during the delay throws, so
                // the dialog is then not shown and the flag is left unchanged.
                await Task.Delay(500, cancellationToken);
                ConcatedErrorMsg = InMotionText.Code + ": " + LastError.ItemText2 + "\n" + InMotionText.Message + ": " + LastError.ItemText3 + "\n" + InMotionText.Source + ": " + LastError.ItemText4 + "\n" + InMotionText.Detail + ": " + LastError.ItemText5;
                ShowErrorDialog= true;
            }
            else
            {
                // Any other case clears the flag, so a dialog from an earlier activation does not
                // reappear.
                ShowErrorDialog = false;
            }
        }

        /// <summary>
        /// When disconnected, it only reduces the menu and makes no instrument call. Otherwise it
        /// subscribes to core state changes, reads the last error, asks for a mechanics reset if
        /// the code is non-zero, and reads the error again, so LastError reflects what remains
        /// after the reset. Exceptions from the instrument calls or the update set Result to
        /// Failed, and exceptions elsewhere are logged.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState == CoreState.Disconnected)
            {
                RemoveMenu();
            }
            else
            {
                // Removed again in OnDeactivate. Each activation adds one subscription, so
                // activation and deactivation must alternate to avoid duplicate handlers.
                _core.CoreStateChanged += _core_CoreStateChanged;
                try
                {
                    await CheckCoreState();
                    if (_core.CoreState != CoreState.Disconnected)
                    {
                        try
                        {
                            InMotionError resultError =
                                await this._inMotionCommunication.GetLastError(cancellationToken);
                            // The second read decides what is shown, so an error cleared by the
                            // reset produces no dialog. Only a positive code is stored; zero or a
                            // negative code clears the text fields.
                            if (resultError.errorCode != 0)
                            {
                                await this._inMotionCommunication.ResetMechanicsAsync(cancellationToken);
                            }
                            resultError =
                                await this._inMotionCommunication.GetLastError(cancellationToken);
                            if (resultError.errorCode > 0)
                            {
                                LastError.ItemText1 = "";
                                LastError.ItemText2 = resultError.errorCode.ToString();
                                // An empty message, source or detail becomes "-" so that its line
                                // in the dialog is not blank.
                                LastError.ItemText3 = resultError.errorMessage.Length > 0 ? resultError.errorMessage : "-";
                                LastError.ItemText4 = resultError.errorSource.Length > 0 ? resultError.errorSource : "-";
                                LastError.ItemText5 = resultError.errorDetail.Length > 0 ? resultError.errorDetail : "-";

                            }
                            else
                            {
                                // An empty ItemText2 makes OnActivatedAsync hide the dialog.
                                LastError.ItemText1 = "";
                                LastError.ItemText2 = "";
                                LastError.ItemText3 = "";
                                LastError.ItemText4 = "";
                                LastError.ItemText5 = "";
                            }

                            // The state is checked again because the awaits above may have let the
                            // core become disconnected.
                            if (_core.CoreState != CoreState.Disconnected)
                            {                              
                                await UpdateContent(cancellationToken); 
                            }                            
                        }
                        catch (Exception)
                        {
                                Result = ExecutorResult.Failed; 
                        }
                    }
                    else
                    {
                        // This is reached when the core became disconnected during CheckCoreState. The
                        // board flags are then taken from the device model name, e.g. a name
                        // containing "KF" sets HasKfBoard, and no instrument call is made.
                        if (_core.Context.DsmDevice.ModelName.Contains("KF"))
                        {
                            HasKfBoard = true;
                        }
                        if (_core.Context.DsmDevice.ModelName.Contains("PX"))
                        {
                            HasPxBoard = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Updating content threw an exception", ex);
                }
            }
        }

        /// <summary>
        /// Restricts the menu for a disconnected or disconnecting instrument. All earlier
        /// exclusions are cleared, then the workflow, functional test, adjustments, data, history
        /// and software update entries are hidden.
        /// </summary>
        private void RemoveMenu()
        {
            _core.Context.DeviceInfoExclusionList.ClearAllExclusions();
            _core.Context.DeviceInfoExclusionList.AddExclusion(Balance.Properties.Text.WorkflowMenuGroup);
            _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.FunctionalTestTitle);
            _core.Context.DeviceInfoExclusionList.AddExclusion(Balance.Properties.Text.AdjustmentsMenuGroup);
            _core.Context.DeviceInfoExclusionList.AddExclusion(Balance.Properties.Text.AdjustmentsMenuGroup);
            _core.Context.DeviceInfoExclusionList.AddExclusion(Balance.Properties.Text.DataMenuGroup);
            _core.Context.DeviceInfoExclusionList.AddExclusion(Balance.Properties.Text.HistoryMenuGroup);
            _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.SoftwareUpdateTitle);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed. Suppression is OK here.")]
        protected override void OnDeactivate()
        {
            // IsUpdated is reset so that a later activation shows content only after a fresh
            // update. The state handler is removed to match the subscription made in
            // OnActivateAsync.
            IsUpdated = false;
            _core.CoreStateChanged -= _core_CoreStateChanged;
        }

        /// <summary>
        /// Rebuilds all displayed data from the instrument. It clears the lists and exclusions and
        /// hides the maintenance entry, then reads the board flags and counters to choose more
        /// exclusions. Next it reads instrument info, devices, service dates, beaker height, hours,
        /// rack and tower data, and finally the PX statistics. IsUpdated becomes true only at the
        /// end, and the first call also writes the Base:Connect record.
        /// </summary>
        public async Task UpdateContent(CancellationToken cancellationToken)
        {
            try
            {
                OptionalDeviceStatusList.Clear();
                MainDeviceStatusList.Clear();
                IsUpdated = false;
                // Exclusions are rebuilt from scratch on each update, so an entry hidden by an
                // earlier update does not stay hidden.
                _core.Context.DeviceInfoExclusionList.ClearAllExclusions();
                _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.MaintenanceTitle);


                HasKfBoard = await _inMotionCommunication.HasKfFunctionBoardAsync(cancellationToken);
                HasPxBoard = await _inMotionCommunication.HasPxFunctionBoardAsync(cancellationToken);
                HasRackDrive = await _inMotionCommunication.IsRackDriveAvailable(cancellationToken);

                if (!HasRackDrive)
                {
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.ArmRackAdjustmentTitle);
                }
                
                // The cover up test is hidden when the function board counter is 0 or when either
                // a KF or a PX board is present.
                if (await _inMotionCommunication.GetFunctionBoardCounterAsync(cancellationToken) == 0 || HasKfBoard || HasPxBoard)
                {
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.CoverUpTestTitle);
                }
                
                    
                if (await _inMotionCommunication.GetDataBoardCounterAsync(cancellationToken) == 0)
                {
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.OptionsTestsTitle);
                }
                
                // With HasKfBoard, the manual pump and stirrer tests are hidden. Without it, the
                // KF-specific manual tests and gas flow adjustment are hidden.
                if (!HasKfBoard)
                {
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.KfSpecificTestsManualTitle);
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.GasFlowAdjustmentTitle);
                }

                if (HasKfBoard)
                {
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.PumpTestTitleManual);
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.StirrerTestTitleManual);
                }

                // A pump counter of 0 or a PX board hides the manual pump test, independently of
                // the KF check above. The stirrer check below works the same way.
                if (await _inMotionCommunication.GetPumpCounterAsync(cancellationToken) == 0 || HasPxBoard)
                {
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.PumpTestTitleManual);
                }

                if (await _inMotionCommunication.GetStirrerCounterAsync(cancellationToken) == 0 || HasPxBoard)
                {
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.StirrerTestTitleManual);
                }
                if (!HasKfBoard)
                {
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.RotationPositionAdjustmentTitle);
                }
                // Without a PX board, all five PX-related entries are hidden, including rinsing
                // station adjustment and statistics reset.
                if (!HasPxBoard)
                {
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.PxManualValveTestsTitle);
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.PxPumpsManualTestTitle);
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.PxPressureLeakageTestsTitle);
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.RinsingStationAdjustmentTitle);
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.ResetStatisticsTitle);

                }
    
                InstrumentInfo = await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken);

                // GetDevices appends to the two lists that were cleared at the start of this
                // method.
                await GetDevices();

                // Service dates arrive as day.month.year text. "00.00.0000" would fail ParseExact,
                // so it is mapped to the 1970-01-01 default first, and any other text that fails
                // to parse also falls back to that date in the catch.
                const string format = "dd.MM.yyyy";

                var nextMaintenanceDate = await _inMotionCommunication.GetNextServiceDateAsync(cancellationToken);
                if (nextMaintenanceDate == "00.00.0000")
                {
                    nextMaintenanceDate = "01.01.1970";
                }
                
                try
                {
                    NextServiceDate = DateTime.ParseExact(
                        nextMaintenanceDate,
                        format,
                        CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    NextServiceDate = new DateTime(1970, 1, 1);
                }

                var latestServiceDate = await _inMotionCommunication.GetLastServiceDateAsync(cancellationToken);

                if (latestServiceDate == "00.00.0000")
                {
                    latestServiceDate = "01.01.1970";
                }
                try
                {
                    LastServiceDate = DateTime.ParseExact(latestServiceDate, format, CultureInfo.InvariantCulture);

                }
                catch (Exception)
                {
                    LastServiceDate = new DateTime(1970, 1, 1);
                }
                var beakerHeight = await _inMotionCommunication.GetBeakerHeightInMmAsync(cancellationToken);
                // Stored as display text: the number, a space and the mm unit text.
                BeakerHeight = beakerHeight + " " + InMotionText.MmUnitNoBrackets;


                var operatingHours = await _inMotionCommunication.GetOperatingHours(cancellationToken);
                // Operating hours are shown only in the overall instrument row of the statistics
                // table.
                OperatingHours = operatingHours;


                var rackType = await _inMotionCommunication.GetRackTypeAndInfo(cancellationToken);
                // The row count and the rack type enum's description are kept for display and for
                // the record.
                RackRows = rackType.nrOfRows;
                RackType = rackType.type.GetDescription();

                PxDeviceStatistics.Clear();

                // The overall instrument row has no cycle count, so "-" fills that column. The
                // rows added below use "-" for hours instead.
                PxDeviceStatistics.Add(new InMotionPxDeviceStatistic()
                {
                    DeviceName = InMotionText.InstrumentOverall,
                    OperatingCycles = "-",
                    OperatingHours = OperatingHours.ToString()
                });

                var towerTypes = await this._inMotionCommunication.GetInstrumentDiagnosticsResultsAsync(cancellationToken);

                HasTowerA = towerTypes.towerAType.towerAvailable;            
                HasTowerB = towerTypes.towerBType.towerAvailable;
                TowerAType = towerTypes.towerAType.towerType.ToString();
                TowerBType = towerTypes.towerBType.towerType.ToString();
                TowerAOrientation = towerTypes.towerAType.towerOrientation.ToString();
                TowerBOrientation = towerTypes.towerBType.towerOrientation.ToString();
               

                // PX instruments also hide the stirrer and pump test entries and get per-component
                // statistics rows.
                if (HasPxBoard)
                {
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.StirrerTestTitle);
                    _core.Context.DeviceInfoExclusionList.AddExclusion(InMotionText.PumpTestTitle);
                    var nrOfArmCycles = await _inMotionCommunication.GetNrOfArmCycles(cancellationToken);
                    NrOfArmCycles = nrOfArmCycles;

                    var nrOfLiftCycles = await _inMotionCommunication.GetNrOfLiftCycles(cancellationToken);
                    NrOfLiftCycles = nrOfLiftCycles;

                    var nrOfRackMovements = await _inMotionCommunication.GetNrOfRackMovements(cancellationToken);
                    NrOfRackMovements = nrOfRackMovements;

                    InMotionPXStats pxStats =
                        await this._inMotionCommunication.GetPxStatistics(cancellationToken);

                    // The lift row is added when IsArmAvailable reports true for tower A or,
                    // failing that, for tower B. Tower B is queried only when tower A gives false.
                    var towerAvailable =
                        await _inMotionCommunication.IsArmAvailable(CancellationTokenSource.Token,
                            EInMotionTower.eInMotionTower_TowerA);

                    if (!towerAvailable)
                    {
                        towerAvailable = await _inMotionCommunication.IsArmAvailable(CancellationTokenSource.Token,
                            EInMotionTower.eInMotionTower_TowerB);
                    }

                    if (towerAvailable)
                    {
                        PxDeviceStatistics.Add(new InMotionPxDeviceStatistic()
                        {
                            DeviceName = InMotionText.Lift,
                            OperatingCycles = NrOfLiftCycles.ToString(),
                            OperatingHours = "-"
                        });
                    }

                    // The arm row uses IsTowerAvailable in the same way, checking tower A first
                    // and tower B only when tower A gives false.
                    var armAvailable =
                        await _inMotionCommunication.IsTowerAvailable(CancellationTokenSource.Token,
                            EInMotionTower.eInMotionTower_TowerA);

                    if (!armAvailable)
                    {
                        armAvailable = await _inMotionCommunication.IsTowerAvailable(CancellationTokenSource.Token,
                            EInMotionTower.eInMotionTower_TowerB);
                    }

                    if (armAvailable)
                    {
                        PxDeviceStatistics.Add(new InMotionPxDeviceStatistic()
                        {
                            DeviceName = InMotionText.Arm,
                            OperatingCycles = NrOfArmCycles.ToString(),
                            OperatingHours = "-"
                        });
                    }

                    if (HasRackDrive)
                    {
                        PxDeviceStatistics.Add(new InMotionPxDeviceStatistic()
                        {
                            DeviceName = InMotionText.Rack,
                            OperatingCycles = NrOfRackMovements.ToString(),
                            OperatingHours = "-"
                        });
                    }

                    // One row per PX pump entry, with the start count as cycles and the operating
                    // time divided by 3600 as hours. For example, 7200 gives 2.
                    foreach (KeyValuePair<EInMotionPXPump, InMotionPXPumpStats> pxPumpStat in pxStats.pxPumpStats)
                    {
                        InMotionPXPumpStats pumpStat = pxPumpStat.Value;
                        PxDeviceStatistics.Add(new InMotionPxDeviceStatistic()
                        {
                            DeviceName = pxPumpStat.Key.GetDescription(),
                            OperatingCycles = pumpStat.nrOfPumpStarts.ToString(),
                            OperatingHours = (pxPumpStat.Value.pumpOperatingTime / 3600).ToString()
                        });

                    }

                    // Valves have only a count, shown as cycles, with "-" in the hours column.
                    foreach (KeyValuePair<EInMotionPXValve, int> pxValveStat in pxStats.pxValveStats)
                    {
                        PxDeviceStatistics.Add(new InMotionPxDeviceStatistic()
                        {
                            DeviceName = pxValveStat.Key.GetDescription(),
                            OperatingCycles = pxValveStat.Value.ToString(),
                            OperatingHours = "-"
                        });
                    }
                }
                // Taken from the current session user. It is set only when every step above has
                // succeeded.
                ServiceTechnicianName = _core.Session.User.DisplayName;
                IsUpdated = true;
            }
            catch (CommandFailedException)
            {
                // A command failure leaves IsUpdated false. Any other exception is swallowed with
                // the same effect, because IsUpdated was already set false near the start.
                IsUpdated = false;
            }
            catch (Exception) { }

            // Runs after the try block, so the first call writes Base:Connect even when the update
            // failed partway.
            if (!_connectRecordCreated)
            {
                CreateRecord("Base:Connect");
                _connectRecordCreated = true;
            }
        }

        /// <summary>
        /// Builds a formatted result with service dates, instrument identity, rack, towers, beaker
        /// height, both device tables and the statistics table. It then starts, fills and finishes
        /// a record named after the concrete type, with taskName as the finishing name. Any
        /// exception is logged and not passed on.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed. Suppression is OK here.")]
        private void CreateRecord(string taskName)
        {
            try
            {

                var result = new FormattedResult();
                result.AppendTitle(new Title { Key = "Balance:GeneralTitle" });

                // The dates stay null until UpdateContent reaches them. After that they hold
                // either a parsed date or the 1970-01-01 default.
                if (LastServiceDate != null)
                {
                    result.AppendParameter(new Parameter
                    {
                        Key = "Balance:LastServiceDate",
                        Value = LastServiceDate.Value.ToShortDateString()
                    });
                }

                if (NextServiceDate != null)
                {
                    result.AppendParameter(new Parameter
                    {
                        Key = "Balance:NextServiceDate",
                        Value = NextServiceDate.Value.ToShortDateString()
                    });
                }

                result.AppendTitle(new Title { Key = "Balance:InstrumentTitle" });
                result.AppendParameter(new Parameter { Key = "Balance:SerialNumber", Value = InstrumentInfo.serialNumber });
                result.AppendParameter(new Parameter { Key = "InMotion:SwVersion", Value = InstrumentInfo.softwareVersion });
                result.AppendParameter(new Parameter { Key = "InMotion:HwVersion", Value = InstrumentInfo.hardwareVersion });

                result.AppendParameter(new Parameter { Key = "InMotion:RackType", Value = this.RackType });
                // Rack rows are written only with a rack drive, matching the rack row in the
                // statistics table.
                if (HasRackDrive)
                {
                    result.AppendParameter(new Parameter { Key = "InMotion:RackRows", Value = RackRows.ToString() });
                }
                if (HasTowerA)
                {
                    result.AppendParameter(new Parameter { Key = "InMotion:TowerAType", Value = TowerAType });
                    result.AppendParameter(new Parameter { Key = "InMotion:TowerAOrientation", Value = TowerAOrientation });
                }
                if (HasTowerB)
                {
                    result.AppendParameter(new Parameter { Key = "InMotion:TowerBType", Value = TowerBType });
                    result.AppendParameter(new Parameter { Key = "InMotion:TowerBOrientation", Value = TowerBOrientation });
                }

                result.AppendParameter(new Parameter { Key = "CommonBaseClasses:DevicePlatform", Value = InstrumentInfo.devicePlatform.ToString() });
                result.AppendParameter(new Parameter { Key = "CommonBaseClasses:DeviceType", Value = InstrumentInfo.deviceType.GetDescription() });
                result.AppendParameter(new Parameter { Key = "CommonBaseClasses:ChipId", Value = InstrumentInfo.deviceId });

                result.AppendParameter(new Parameter { Key = "InMotion:BeakerHeight", Value = BeakerHeight });

                result.AppendTitle(new Title { Key = "InMotion:MainDevices" });
                result.AppendTableHeader(new TableHeader() { Keys = new[] { "InMotion:Device", "InMotion:Status" } });
                // Each device table has its own try, so a failure while adding its rows still lets
                // the later sections be written.
                try
                {
                    foreach (DeviceStatusValue deviceStatus in this.MainDeviceStatusList)
                    {
                        result.AppendTableRow(new TableRow { Values = new[] { deviceStatus.DeviceStatusStrings.Key, deviceStatus.DeviceStatusStrings.Value } });
                    }
                }
                catch (Exception)
                {
                }
                result.AppendTitle(new Title { Key = "InMotion:OptionalDevices" });
                result.AppendTableHeader(new TableHeader() { Keys = new[] { "InMotion:Device", "InMotion:Status" } });
                try
                {
                    foreach (DeviceStatusValue deviceStatus in this.OptionalDeviceStatusList)
                    {
                        result.AppendTableRow(new TableRow { Values = new[] { deviceStatus.DeviceStatusStrings.Key, deviceStatus.DeviceStatusStrings.Value } });
                    }
                }
                catch (Exception)
                {
                }

                result.AppendTitle(new Title { Key = "Balance:StatusAndStatisticsTitle" });
                result.AppendTitle(new Title { Key = "Activities:Components" });

                result.AppendTableHeader(new TableHeaderFixedEqualWidth() { Keys = new[] { "InMotion:DeviceName", "InMotion:OperatingCycles", "InMotion:OperatingHours" } });
           
                  foreach (InMotionPxDeviceStatistic statistics in PxDeviceStatistics)
                    {
                        result.AppendTableRow(new TableRowFixedEqualWidth() { Values = new[] { statistics.DeviceName, statistics.OperatingCycles, statistics.OperatingHours } });
                    }
                // Start, append and finish are called in this order. The finishing name is the
                // taskName passed in, such as Base:Connect or Base:Disconnect.
                _recordService.StartRecord(GetType().FullName);
                _recordService.AppendPart(result);
                _recordService.FinishRecord(taskName);

            }
            catch (Exception ex)
            {
                Logger.Error("Record creation threw an exception", ex);
            }
        }

        /// <summary>
        /// Unloads the device and then connects again. The calls are awaited in sequence, so the
        /// connect does not begin until the unload has completed.
        /// </summary>
        public async Task ReconnectAsync(CancellationToken cancellationToken)
        {
                await _core.UnloadDeviceAsync(cancellationToken);
                await _core.ConnectAsync(cancellationToken);
        }
        /// <summary>
        /// Static logger shared by all instances. It logs errors from the state handler, activation
        /// and record creation.
        /// </summary>
        private static readonly ILogger Logger = new Logger();
        
           
    }
}
