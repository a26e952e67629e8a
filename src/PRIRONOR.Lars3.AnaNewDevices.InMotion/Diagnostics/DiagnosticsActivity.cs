/*
 * Runs a diagnostics checklist for a connected inMotion instrument. Activation is refused unless
 * the core is connected. Initialization then resets the mechanics on a worker task and probes the
 * hardware. It fills MainDeviceStatusList with the reported components and
 * OptionalDeviceStatusList with each optional stirrer, pump and module that answers as present.
 * Any failure during probing is caught and turned into FailedState plus a Failed result, and base
 * initialization still runs. OnReset supplies the single checklist item, Proceed finishes the
 * activity, and CreateRecord writes both device lists as two titled tables into a record; the view
 * model reads the public lists and ActDiagnosticsState.
 */
using inMotionService;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Data;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Record;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Diagnostics
{
    /// <summary>
    /// Task to control the inMotion Device.
    /// </summary>
    public class DiagnosticsActivity : ChecklistActivity
    {
        /// <summary>
        /// Used only for the connection check in OnActivateAsync.
        /// </summary>
        private readonly ICore _core;
        /// <summary>
        /// Backing field of ActDiagnosticsState; it keeps its default value unless initialization
        /// fails, when it becomes FailedState.
        /// </summary>
        private DiagnosticsState _actDiagnosticsState;
        /// <summary>
        /// The same service is passed to the base class; CreateRecord uses this reference directly
        /// to start, fill and finish the diagnostics record.
        /// </summary>
        private IRecordService _recordService;

        /// <summary>
        /// List of the Checks that could be done
        /// </summary>
        private ChecklistItem[] _items;

        /// <summary>
        /// Source of every hardware call here: the mechanics reset, the component detection and
        /// each presence check in GetDevices.
        /// </summary>
        private readonly IInMotionCommunication _inMotionCommunication;

        /// <summary>
        ///     Obejct that contains the result strings and the status value
        /// </summary>
        public struct DeviceStatusValue
        {
            /// <summary>
            ///     Key: DeviceName, Value: Status
            /// </summary>
            public KeyValuePair<string, string> DeviceStatusStrings { get; set; }
            /// <summary>
            ///     The Status of the device
            /// </summary>
            public EInMotionComponentStatus StatusValue { get; set; }
        }

        #region IChecklistActivity

        #region DiagnosticsOptions

        /// <summary>
        ///     Return the Pass/Fail/NA Options
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

        /// <summary>
        ///     the Name of the Activity
        /// </summary>
        public override string Name => InMotionText.DiagnosticsTitle;

        /// <summary>
        ///     Returns all items that are checked on this activity
        /// </summary>
        public override IEnumerable<IChecklistItem> Checklist => _items;

        /// <summary>
        /// Builds a fresh array of new option objects on every call, so ChecklistOptions and the
        /// item made in OnReset never share option instances.
        /// </summary>
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption
                {
                    // The options come in the order Pass, Fail, NA; only NA starts checked, so NA
                    // is the preselected answer.
                    Name = Text.ChecklistResultPass,
                    RelatedResult = ExecutorResult.Passed
                },
                new ChecklistItemOption
                {
                    Name = Text.ChecklistResultFail,
                    RelatedResult = ExecutorResult.Failed
                },
                new ChecklistItemOption
                {
                    Name = Text.NA,
                    RelatedResult = ExecutorResult.NotAvailable,
                    IsChecked = true
                }
            };
        }

        #endregion

        #endregion

        #region Device Connection Process

        /// <summary>
        ///     Gets or sets the current device connection state.
        /// </summary>
        /// <value>
        ///     The current device connection state.
        /// </value>
        public DiagnosticsState ActDiagnosticsState
        {
            get => _actDiagnosticsState;
            // Only this class changes the state, and each assignment raises PropertyChanged. The
            // view model uses that event to refresh its instruction, labels and proceed command.
            private set
            {
                _actDiagnosticsState = value;
                RaisePropertyChanged(nameof(ActDiagnosticsState));
            }
        }

        #endregion

        #region Public Actions

        /// <summary>
        ///     Proceeds the process.
        /// </summary>
        public async Task Proceed()
        {
            // The state is set to Finished before awaiting Finish, so listeners already see the
            // finished state while finishing is still running.
            State = ChecklistActivityState.Finished;
            await Finish();
        }
        #endregion

        #region To do Process
        /// <summary>
        ///     Contains the results for the automatic calibration.
        /// </summary>
        public readonly ObservableCollection<IInMotionTestStepResult> ResultsList = new ObservableCollection<IInMotionTestStepResult>();

        /// <summary>
        ///     Contains the Errors that could occurs after the Auto-Calib procedure started.
        /// </summary>
        public readonly ObservableCollection<IInMotionTestError> ErrorList = new ObservableCollection<IInMotionTestError>();

        /// <summary>
        /// Contains all present inMotion devices
        /// </summary>
        public readonly ObservableCollection<DeviceStatusValue> MainDeviceStatusList = new ObservableCollection<DeviceStatusValue>();
        /// <summary>
        /// Contains all present optional inMotion devices
        /// </summary>
        public readonly ObservableCollection<DeviceStatusValue> OptionalDeviceStatusList = new ObservableCollection<DeviceStatusValue>();

        #endregion

        #region Constructor
        /// <summary>
        /// Diagnostics activity constructor
        /// </summary>
        /// <param name="recordService"></param>
        /// <param name="core"></param>
        /// <param name="inMotionCommunication"></param>
        public DiagnosticsActivity(IRecordService recordService, ICore core, IInMotionCommunication inMotionCommunication) : base(ChecklistActivityState.Started, recordService)
        {
            _core = core;
            _inMotionCommunication = inMotionCommunication;
            _recordService = recordService;
        }

        #endregion

        #region Cancelation and Reset

        /// <summary>
        /// Cancellation of the activity
        /// </summary>
        /// <returns></returns>
        protected override async Task OnCancelAsync()
        {
            // Adds nothing to the base cancellation; it only delegates.
            await base.OnCancelAsync();
        }

        /// <summary>
        ///     On Reset the activity, creates the checklist items
        /// </summary>
        protected override void OnReset()
        {
            // Checklist returns _items, which stays null until the first reset. The single item
            // gets empty texts and its own Pass/Fail/NA option set, with NA checked.
            List<ChecklistItem> items = new List<ChecklistItem>
            {
                new ChecklistItem("","","",CreateOptions(),true)
            };
            _items = items.ToArray();

            // _items is replaced before the base reset runs, so anything the base reset reads
            // through Checklist already sees the new item.
            base.OnReset();
        }

        #endregion

        #region Activate

        /// <summary>
        ///     Activates the device activity.
        /// </summary>
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        ///     Activates the device activity.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Initialization talks to the instrument, so activation throws
            // ConnectionRequiredException when the core is not connected, before the base
            // activation runs.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            await base.OnActivateAsync(cancellationToken);
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Asynchronous method to initialize the activity.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // The hardware work runs on a thread-pool task. The passed token goes to Task.Run and
            // to the mechanics reset, while GetDevices uses the activity's own
            // CancellationTokenSource.Token.
            await Task.Run(async () =>
            {
                try
                {
                    // The mechanics are reset before detection. If either step throws, the
                    // remaining probes are skipped and the lists keep whatever was already added.
                    await _inMotionCommunication.ResetMechanicsAsync(cancellationToken);
                    await GetDevices();
                }
                catch (Exception)
                {
                    // The exception is swallowed and the failure shows only as FailedState and a
                    // Failed result; base initialization below still runs.
                    ActDiagnosticsState = DiagnosticsState.FailedState;
                    Result = ExecutorResult.Failed;
                }
            }, cancellationToken);
            await base.OnInitializeAsync(cancellationToken);
        }

        #endregion

        #region Private Methodes
        /// <summary>
        /// Entries are appended to the two lists and the lists are not cleared, so each run of this
        /// method adds its entries after any existing ones.
        /// </summary>
        private async Task GetDevices()
        {
            // Each entry of componentList becomes one row in MainDeviceStatusList. Its label is
            // the description of the error source, and its status text comes from GetDescription.
            InMotionHWDetectionResults instrumentInfo = await _inMotionCommunication.HwDetectionCheck(CancellationTokenSource.Token);
            foreach (KeyValuePair<EInMotionErrorSource, EInMotionComponentStatus> entry in instrumentInfo.componentList)
            {
                DeviceStatusValue item = new DeviceStatusValue
                {
                    DeviceStatusStrings = new KeyValuePair<string, string>(entry.Key.GetDescription(), GetDescription(entry.Value)),
                    StatusValue = entry.Value
                };

                MainDeviceStatusList.Add(item);
            }
            // The six stirrers are probed one after another, with a separate awaited call for
            // each.
            List<EInMotionStirrer> stirrers = new List<EInMotionStirrer> { EInMotionStirrer.EInMotionStirrer1, EInMotionStirrer.EInMotionStirrer2, EInMotionStirrer.EInMotionStirrer3, EInMotionStirrer.EInMotionStirrer4, EInMotionStirrer.EInMotionStirrer5, EInMotionStirrer.EInMotionStirrer6 };
            //GetOptionalStirrer
            int loopCounter = 1;
            foreach (EInMotionStirrer stirrer in stirrers)
            {
                bool stirrerPresent = await _inMotionCommunication.IsStirrerPresentAsync(CancellationTokenSource.Token, stirrer);
                if (stirrerPresent)
                {
                    // Every optional entry is given optionalDetected, because only present devices
                    // are added; a missing optional device produces no entry at all.
                    DeviceStatusValue statusValue = new DeviceStatusValue
                    {
                        DeviceStatusStrings = new KeyValuePair<string, string>("Stirrer " + loopCounter.ToString(),
                            InMotionText.Optional + ", " + InMotionText.Detected),
                        StatusValue = EInMotionComponentStatus.optionalDetected
                    };
                    OptionalDeviceStatusList.Add(statusValue);
                }
                // loopCounter counts positions, not detections, and increments whether or not the
                // stirrer answered. Labels therefore match the list position: if only the second
                // and fifth stirrers are present, the entries read Stirrer 2 and Stirrer 5.
                loopCounter++;
            }
            List<EInMotionPump> normalPump = new List<EInMotionPump>
            {
                EInMotionPump.EInMotionPump1,
                EInMotionPump.EInMotionPump2,
                EInMotionPump.EInMotionPump3,
                EInMotionPump.EInMotionPump4,
                EInMotionPump.EInMotionPump5,
                EInMotionPump.EInMotionPump6
            };
            //GetOptionalPump
            loopCounter = 1;
            // Pumps follow the stirrer pattern: six probes through IsNormalPumpPresentAsync, with
            // position-based Pump N labels from the reset counter.
            foreach (EInMotionPump pump in normalPump)
            {
                bool pumpPresent = await _inMotionCommunication.IsNormalPumpPresentAsync(CancellationTokenSource.Token, pump);
                if (pumpPresent)
                {
                    DeviceStatusValue statusValue = new DeviceStatusValue
                    {
                        DeviceStatusStrings =
                            new KeyValuePair<string, string>("Pump " + loopCounter.ToString(),
                                InMotionText.Optional + ", " + InMotionText.Detected),
                        StatusValue = EInMotionComponentStatus.optionalDetected
                    };
                    OptionalDeviceStatusList.Add(statusValue);
                }
                loopCounter++;
            }
            //GetOptionalModules
            bool stopValveKf = await _inMotionCommunication.IsStopValveKfAvailable(CancellationTokenSource.Token);
            // The three optional modules are checked once each, in the order stop valve, heating
            // tube, air pump. Each one that is available adds one entry, and their labels end with
            // a space.
            if (stopValveKf == true)
            {
                DeviceStatusValue statusValue = new DeviceStatusValue
                {
                    DeviceStatusStrings = new KeyValuePair<string, string>("Stop valve ",
                            InMotionText.Optional + ", " + InMotionText.Detected),
                    StatusValue = EInMotionComponentStatus.optionalDetected
                };
                OptionalDeviceStatusList.Add(statusValue);
            }
            bool heatingTubeKf = await _inMotionCommunication.IsHeatingTubeKfAvailable(CancellationTokenSource.Token);
            if (heatingTubeKf == true)
            {
                DeviceStatusValue statusValue = new DeviceStatusValue
                {
                    DeviceStatusStrings = new KeyValuePair<string, string>("Heating tube ",
                            InMotionText.Optional + ", " + InMotionText.Detected),
                    StatusValue = EInMotionComponentStatus.optionalDetected
                };
                OptionalDeviceStatusList.Add(statusValue);
            }
            bool airpumpKf = await _inMotionCommunication.IsAirPumpKfAvailable(CancellationTokenSource.Token);
            if (airpumpKf == true)
            {
                DeviceStatusValue statusValue = new DeviceStatusValue
                {
                    DeviceStatusStrings = new KeyValuePair<string, string>("Air pump ",
                            InMotionText.Optional + ", " + InMotionText.Detected),
                    StatusValue = EInMotionComponentStatus.optionalDetected
                };
                OptionalDeviceStatusList.Add(statusValue);
            }
        }


        /// <summary>
        /// Writes two tables, main devices and then optional devices. Each table sits under its own
        /// title with the Device and Status header keys, and each row holds the label and status
        /// text from DeviceStatusStrings.
        /// </summary>
        protected override void CreateRecord()
        {
            try
            {
                // The record is named by this class's full type name, and the RecordHelper
                // conversion dictionary is added before any part is built.
                _recordService.StartRecord(GetType().FullName);

                _recordService.AddConversionDictionary(RecordHelper.ConversionDictionary);

                FormattedResult tableResult = new FormattedResult();

                tableResult.AppendTitle(new Title
                {
                    Key = "InMotion:MainDevices"
                });

                tableResult.AppendTableHeader(new TableHeader
                {
                    Keys = new[]
                    {
                        "InMotion:Device",
                        "InMotion:Status"
                    }
                });

                // An exception while adding main rows is caught here, so the optional title,
                // header and rows are still written after a partial main table.
                try
                {
                    foreach (var item in MainDeviceStatusList)
                    {
                        tableResult.AppendTableRow(new TableRow
                        {
                            Values = new[]
                            {
                                item.DeviceStatusStrings.Key,
                                item.DeviceStatusStrings.Value

                            }
                        });
                    }
                }
                catch (Exception)
                {
                }

                tableResult.AppendTitle(new Title
                {
                    Key = "InMotion:OptionalDevices"
                });

                tableResult.AppendTableHeader(new TableHeader
                {
                    Keys = new[]
                    {
                        "InMotion:Device",
                        "InMotion:Status"
                    }
                });

                // Same guard for the optional rows, so a failing row still lets the part be
                // appended below.
                try
                {
                    foreach (var item in OptionalDeviceStatusList)
                    {
                        tableResult.AppendTableRow(new TableRow
                        {
                            Values = new[]
                            {
                                item.DeviceStatusStrings.Key,
                                item.DeviceStatusStrings.Value

                            }
                        });
                    }
                }
                catch (Exception)
                {
                }

                // The whole table result is appended as one part only after both tables are built;
                // an exception in the title or header steps skips this append.
                _recordService.AppendPart(tableResult);
            }
            catch
            {

            }
            // FinishRecord sits after the outer catch, so it runs even when building or appending
            // the part threw.
            _recordService.FinishRecord();

        }

        /// <summary>
        /// Private methode to create the checklist-status string 
        /// </summary>
        /// <param name="status">inMotion status</param>
        /// <returns></returns>
        private string GetDescription(EInMotionComponentStatus status)
        {
            // optionalDetected and optionalMissing describe optional parts, requiredDetected and
            // requiredMissing required ones. For example, requiredMissing gives Required + ", " +
            // Missing.
            string value = "";
            // A status outside these four cases leaves the empty string, so its row shows a blank
            // status text.
            switch (status)
            {
                case EInMotionComponentStatus.optionalDetected:
                    value = InMotionText.Optional + ", " + InMotionText.Detected;
                    break;
                case EInMotionComponentStatus.optionalMissing:
                    value = InMotionText.Optional + ", " + InMotionText.Missing;
                    break;
                case EInMotionComponentStatus.requiredDetected:
                    value = InMotionText.Required + ", " + InMotionText.Detected;
                    break;
                case EInMotionComponentStatus.requiredMissing:
                    value = InMotionText.Required + ", " + InMotionText.Missing;
                    break;
            }

            return value;
        }
        #endregion
    }
}
