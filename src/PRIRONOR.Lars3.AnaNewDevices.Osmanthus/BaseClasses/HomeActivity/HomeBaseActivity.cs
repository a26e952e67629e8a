/*
 * Reads identity and status values from the connected instrument, exposes them as properties for
 * the home view, and writes a record of them to the record service. OnActivateAsync subscribes to
 * core state changes and runs an immediate update if already connected, and OnDeactivate
 * unsubscribes. Each change to the connected state triggers UpdateContent through CheckCoreState.
 * The first UpdateContent call that returns normally, whether or not the device reads succeeded,
 * writes a single "Base:Connect" record. The closing handler, installed in the constructor, writes
 * a "Base:Disconnect" record if the core is still connected when it runs.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.HomeActivity
{
    /// <summary>
    /// Host for the HomeBaseActivityView.xaml window.
    /// 
    /// Displaying the component status and statistics.
    /// </summary>
    public abstract class HomeBaseActivity : BaseActivity
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of every derived activity.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        private readonly ICore _core;
        private readonly IDeviceCommunication _deviceCommunication;
        private readonly IRecordService _recordService;

        /// <summary>
        /// Set after the first connect record and never cleared in this class, so each instance
        /// writes at most one "Base:Connect" record.
        /// </summary>
        private bool _connectRecordCreated;

        private IInstrumentInfo _instrumentInfo;

        private bool _isUpdated;

        #region BaseActivity properties

        /// <summary>
        /// Name of the activity.
        /// </summary>
        public override string Name => "";

        #endregion

        /// <summary>
        /// Rejects null dependencies before anything is stored, so no partly built instance exists.
        /// </summary>
        public HomeBaseActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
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
            // Installed at construction rather than at activation, so the disconnect record can be
            // written even if the activity was never activated.
            _core.Context.ClosingHandler = ClosingHandler;
            _deviceCommunication = deviceCommunication;
            _recordService = recordService;
            _dsmDevice = core.Context?.DsmDevice;
        }

        public bool IsConnected => _core.CoreState == CoreState.Connected;

        private IDsmDevice _dsmDevice { get; set; }

        /// <summary>
        /// Lifted == on the two possibly null values yields true or false, never null; if both
        /// sides are null they compare equal.
        /// </summary>
        public bool? ModelDesignationIsOk => InstrumentInfo?.Type == _dsmDevice?.ModelName;

        public int FilterInitialization { get; private set; }

        public int GratingInitialization { get; private set; }

        public int WavelengthCalibration { get; private set; }

        public int LightSourceInitialization { get; private set; }

        public ELidStatus LidStatus { get; private set; }

        public EBarcodeStatus BarcodeStatus { get; private set; }

        public string SampleHolderPosition { get; private set; }

        public int FilterPosition { get; private set; }

        public string CurrentWavelength { get; private set; }

        public int CurrentSampleEnergy { get; private set; }

        public int CurrentReferenceEnergy { get; private set; }

        /// <summary>
        /// Only this property and IsUpdated raise change notifications; the status properties below
        /// are assigned without them.
        /// </summary>
        public IInstrumentInfo InstrumentInfo
        {
            get => _instrumentInfo;
            set
            {
                _instrumentInfo = value;
                RaisePropertyChanged();
            }
        }

        public bool IsUpdated
        {
            get => _isUpdated;
            private set
            {
                _isUpdated = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Holds the construction time until a device value is parsed successfully.
        /// </summary>
        public DateTime NextServiceDate { get; private set; } = DateTime.Now;

        public DateTime LastServiceDate { get; private set; } = DateTime.Now;

        /// <summary>
        /// Raw device strings, kept only as input to ParseExact.
        /// </summary>
        private string LastServiceDateString = "";
        private string NextServiceDateString = "";

        /// <summary>
        /// Writes the disconnect record from whatever values the last update left; the token is not
        /// used.
        /// </summary>
        private async Task ClosingHandler(CancellationToken cancellationToken)
        {
            if (_core.CoreState == CoreState.Connected)
            {
                CreateRecord("Base:Disconnect");
            }

            await Task.FromResult(0);
        }

        /// <summary>
        /// An async void event handler has no caller that can observe its exceptions, so every
        /// exception must be caught and logged here.
        /// </summary>
        private async void _core_CoreStateChanged(object sender, EventArgs e)
        {
            try
            {
                await CheckCoreState();
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Uses the activity's own token source, not a per-call token. IsConnected is raised on
        /// every state change, including disconnects.
        /// </summary>
        private async Task CheckCoreState()
        {
            if (_core.CoreState == CoreState.Connected)
            {
                try
                {
                    await UpdateContent(CancellationTokenSource.Token);
                }
                catch (Exception exception)
                {
                    IsUpdated = false;
                    Logger.Error("Updating content threw an exception", exception);
                }
            }

            RaisePropertyChanged(nameof(IsConnected));
        }

        /// <summary>
        /// Subscribing first means state changes that arrive during the initial update still
        /// trigger their own updates.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            _core.CoreStateChanged += _core_CoreStateChanged;

            try
            {
                if (_core.CoreState == CoreState.Connected)
                {
                    await UpdateContent(cancellationToken);
                }
            }
            catch (Exception exception)
            {
                IsUpdated = false;
                Logger.Error("Updating content threw an exception", exception);
            }
        }

        protected override void OnDeactivate()
        {
            _core.CoreStateChanged -= _core_CoreStateChanged;
        }

        /// <summary>
        /// Updates the "content" (activity properties) with values from the instrument.
        /// </summary>
        public async Task UpdateContent(CancellationToken cancellationToken)
        {
            // Properties are read one at a time in a fixed order. An unexpected result type fails
            // the explicit cast with an InvalidCastException, which, like a FormatException from
            // ParseExact, is not caught here; callers then log it and set IsUpdated to false, and
            // the connect record is skipped.
            Logger.Debug("Starting home activity content update");

            try
            {
                InstrumentInfo = await _deviceCommunication.GetInstrumentInfoAsync(cancellationToken);

                FilterInitialization =
                    (int)await _deviceCommunication.GetProperty(cancellationToken, OsmanthusConstants.FilterInitializationPropertyAddress);
                GratingInitialization =
                    (int)await _deviceCommunication.GetProperty(cancellationToken, OsmanthusConstants.GratingInitializationPropertyAddress);
                WavelengthCalibration =
                    (int)await _deviceCommunication.GetProperty(cancellationToken, OsmanthusConstants.WavelengthCalibrationPropertyAddress);
                LightSourceInitialization =
                    (int)await _deviceCommunication.GetProperty(cancellationToken, OsmanthusConstants.LightSourceInitializationPropertyAddress);


                LastServiceDateString =
                    (string)await _deviceCommunication.GetProperty(cancellationToken, OsmanthusConstants.LastServiceDatePropertyAddress);
                // The string must match exactly: four-digit year, two-digit month and day, then
                // 24-hour time with seconds; anything else throws FormatException.
                LastServiceDate =
                    DateTime.ParseExact(LastServiceDateString, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

                NextServiceDateString =
                    (string)await _deviceCommunication.GetProperty(cancellationToken, OsmanthusConstants.NextServiceDatePropertyAddress);
                NextServiceDate =
                    DateTime.ParseExact(NextServiceDateString, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);


                LidStatus =
                    (ELidStatus)(int)await _deviceCommunication.GetProperty(cancellationToken, OsmanthusConstants.LidStatusPropertyAddress);
                BarcodeStatus =
                    (EBarcodeStatus)(int)await _deviceCommunication.GetProperty(cancellationToken, OsmanthusConstants.BarcodePropertyAddress);

                SampleHolderPosition =
                    (string)await _deviceCommunication.GetProperty(cancellationToken, OsmanthusConstants.SampleHolderPositionPropertyAddress);
                FilterPosition =
                    (int)await _deviceCommunication.GetProperty(cancellationToken, OsmanthusConstants.FilterPositionPropertyAddress);
                CurrentWavelength =
                    (string)await _deviceCommunication.GetProperty(cancellationToken, OsmanthusConstants.CurrentWavelengthPropertyAddress);
                CurrentSampleEnergy =
                    (int)await _deviceCommunication.GetProperty(cancellationToken, OsmanthusConstants.CurrentSampleEnergyPropertyAddress);
                CurrentReferenceEnergy =
                    (int)await _deviceCommunication.GetProperty(cancellationToken,
                        OsmanthusConstants.CurrentReferenceEnergyPropertyAddress);

                // Reached only if every read and parse above succeeded.
                IsUpdated = true;
            }
            catch (CommandFailedException)
            {
                // On a failed device command the connection is dropped unless a disconnect is
                // already under way; any error from that disconnect is swallowed.
                try
                {
                    if (_core.CoreState != CoreState.Disconnecting)
                    {
                        await _deviceCommunication.DisconnectAsync(cancellationToken);
                    }
                }
                catch (Exception)
                {
                }

                IsUpdated = false;
            }

            // Runs after success or after a CommandFailedException, so the connect record may hold
            // default or stale values from an earlier update.
            if (!_connectRecordCreated)
            {
                CreateRecord("Base:Connect");
                _connectRecordCreated = true;
            }
        }

        /// <summary>
        /// Builds three sections: instrument identity, status values and a component table with one
        /// row per module. It then writes them as one record, logging any exception instead of
        /// rethrowing, so record failures never break updates or closing.
        /// </summary>
        private void CreateRecord(string taskName)
        {
            try
            {
                var detail = new FormattedResult();

                detail.AppendTitle(new Title { Key = "Balance:InstrumentTitle"});
                
                // A null InstrumentInfo throws here; the catch below logs it and no record is
                // written.
                detail.AppendParameter(new TranslatableParameter { Key = "Activities:Family", Value = InstrumentInfo.Family });
                detail.AppendParameter(new TranslatableParameter { Key = "Activities:Interface", Value = InstrumentInfo.Interface });
                // Appends " (Status Pass)" or " (Status Fail)" depending on whether the type
                // matches the DSM model name.
                detail.AppendParameter(new TranslatableParameter { Key = "Activities:Type", Value = InstrumentInfo.Type + StatusFromBool(ModelDesignationIsOk) });
                
                detail.AppendTitle(new Title { Key = "Osmanthus:StatusAndStatistics"});

                // Only the last service date goes into the record; the next service date does not.
                detail.AppendParameter(new TranslatableParameter { Key = "Balance:LastServiceDate", Value = LastServiceDate.ToShortDateString() });
                detail.AppendParameter(new TranslatableParameter { Key = "Osmanthus:FilterInitialization", Value = StatusFromInt(FilterInitialization) });
                detail.AppendParameter(new TranslatableParameter { Key = "Osmanthus:GratingInitialization", Value = StatusFromInt(GratingInitialization) });
                detail.AppendParameter(new TranslatableParameter { Key = "Osmanthus:WavelengthCalibration", Value = StatusFromInt(WavelengthCalibration) });
                detail.AppendParameter(new TranslatableParameter { Key = "Osmanthus:LightSourceInitialization", Value = StatusFromInt(LightSourceInitialization) });
                detail.AppendParameter(new TranslatableParameter { Key = "Osmanthus:LidStatus", Value = LidStatus.GetKey() });
                detail.AppendParameter(new TranslatableParameter { Key = "Osmanthus:Barcode", Value = BarcodeStatus.GetKey() });
                detail.AppendParameter(new TranslatableParameter { Key = "Osmanthus:SampleHolderPosition", Value = SampleHolderPosition });
                detail.AppendParameter(new TranslatableParameter { Key = "Osmanthus:FilterPosition", Value = $"{FilterPosition}" });
                detail.AppendParameter(new TranslatableParameter { Key = "Osmanthus:CurrentWavelength", Value = CurrentWavelength });
                detail.AppendParameter(new TranslatableParameter { Key = "Osmanthus:CurrentSampleEnergy", Value = $"{CurrentSampleEnergy}" });
                detail.AppendParameter(new TranslatableParameter { Key = "Osmanthus:CurrentReferenceEnergy", Value = $"{CurrentReferenceEnergy}" });

                detail.AppendTitle(new Title { Key = "Activities:Components"});
                detail.AppendTableHeader(new TableHeaderFixedEqualWidth
                {
                    Keys = new[] { "Activities:Name", "Activities:SerialNumber", "Activities:SwVersion", "Activities:HwVersion" }
                });
                foreach (var device in InstrumentInfo.ModuleInfos)
                {
                    detail.AppendTableRow(new TableRowFixedEqualWidth
                    {
                        Values = new[] { device.Name, device.SerialNumber, device.SoftwareVersion, device.HardwareVersion }
                    });
                }

                // Start, append and finish must run in this order; the record is keyed by the
                // runtime type, so derived activities get their own full type name.
                _recordService.StartRecord(GetType().FullName);
                _recordService.AppendPart(detail);
                _recordService.FinishRecord(taskName);
            }
            catch (Exception exception)
            {
                Logger.Error("Record creation threw an exception", exception);
            }
        }

        public async Task ReconnectAsync(CancellationToken cancellationToken)
        {
            await _deviceCommunication.ReconnectAsync(cancellationToken);
        }

        /// <summary>
        /// Produces the suffix appended to a value: null gives N/A, true gives Pass, false gives
        /// Fail.
        /// </summary>
        private static string StatusFromBool(bool? status)
        {
            if (status == null)
            {
                return " (Status N/A)";
            }

            return (bool)status ? " (Status Pass)" : " (Status Fail)";
        }

        /// <summary>
        /// Status codes: 0 gives " (Status Fail)", 1 gives " (Status Pass)", and any other value,
        /// such as 2 or -1, gives " (Status Warning)".
        /// </summary>
        private static string StatusFromInt(int? status)
        {
            if (status == null)
            {
                return " (Status N/A)";
            }

            return status == 0 ? " (Status Fail)" :
                    status == 1 ? " (Status Pass)" : " (Status Warning)";
        }
    }
}
