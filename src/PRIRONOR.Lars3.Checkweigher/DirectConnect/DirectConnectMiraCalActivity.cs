/*
 * Checks a directly connected balance against the device record held by the core before a
 * calibration-list update, and moves the activity's state according to the result. While the state
 * is Pending, SoftVerificationFailed or MiraCalListUpdateAvailable, RunStateMachine calls
 * Validation on each pass. Validation reads the serial number, model, inclination, current weight
 * and readability from the balance and compares them with the DSM device. GetUnitOfMeasure
 * supplies the expected unit, from the arm service or, if that has no weighing data, from the
 * device service client. InitializeService creates both the DirectConnectService and that client,
 * so it has to run before the client lookup can work.
 */
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.DirectConnect;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DirectConnect.v2;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.DSM.Device;
using PRIRONOR.Lars3.Record;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace PRIRONOR.Lars3.Checkweigher.DirectConnect
{
  /// <summary>
  /// Overrides the balance activity's service setup, validation, mode switching and state machine
  /// for the checkweigher. The state and status properties used here come from the base class.
  /// </summary>
  public class DirectConnectMiraCalActivity : Balance.DirectConnect.DirectConnectMiraCalActivity
    {
        #region Fields
        /// <summary>
        /// Remote file store that is handed to the DirectConnectService; the constructor requires
        /// it to be non-null.
        /// </summary>
        private IRemoteFileStore _fileStore;
        #endregion
        /// <summary>
        /// Client for automatic weighing device settings. It is created only in InitializeService
        /// and is read by GetUnitOfMeasure when the arm service has no weighing configuration for
        /// the device.
        /// </summary>
        public DeviceServiceClient _DeviceService;


        #region Constructors

        public DirectConnectMiraCalActivity(IDirectConnectServerV2 server, IArmService armService, 
            ICore core, IBalance balance, IBalanceModeManager balanceModeManager, 
            IEventNotifier eventNotifier, IRemoteFileStore fileStore, IWeightProvider weightProvider, IRecordService recordService)
            : base(server, armService, core, balance, balanceModeManager, eventNotifier, weightProvider, recordService)
        {
            // Only the file store is checked here; every other dependency is passed unchanged to
            // the base constructor.
            _fileStore = fileStore ?? throw new System.ArgumentNullException(nameof(fileStore));
        }
        #endregion

        #region BaseActivityOverrides

        protected override void InitializeService(CancellationToken cancellationToken)
        {
            // The service is built with the cancellation token given to this call, and the
            // activity then subscribes to its property changes.
            _service = new DirectConnectService(_balance, _core, _fileStore, _weightProvider, cancellationToken);
            _service.PropertyChanged += _service_PropertyChanged;
            try
            {
                // If the client constructor throws, only the message is logged and _DeviceService
                // is not assigned, so service setup itself still completes.
                _DeviceService = new DeviceServiceClient();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }

        protected override async Task Validation(CancellationToken cancellationToken)
        {
            // A serial number mismatch marks SoftVerificationFailed at once, but the State set
            // here is recomputed at the end of Validation.
            SerialNumberDSM = _core.Context.DsmDevice.SerialNumber;
            SerialNumberBal = await _balance.GetSerialNumberAsync(cancellationToken);

            if (SerialNumberDSM != SerialNumberBal)
            {
                SerialNumberStatus = VerifyStatus.Failed;
                State = DirectConnectMiraCalState.SoftVerificationFailed;
            }
            else
            {
                SerialNumberStatus = VerifyStatus.Passed;
            }

            ModelBal = await _balance.GetModelNameAsync(cancellationToken);
            ModelDsm = _core.Context.DsmDevice.ModelName;
            if (ModelDsm != ModelBal)
            {
                InstrumentTypeStatus = VerifyStatus.Failed;
                State = DirectConnectMiraCalState.SoftVerificationFailed;
            }
            else
            {
                InstrumentTypeStatus = VerifyStatus.Passed;
            }

            _measurementUnitStatus = VerifyStatus.None; // During Cal we will be leaving the measurement unit alone.

            var inclinationState = await _balance.GetInclinationState(cancellationToken);
            VerifyStatus levelStatus;
            // Yes maps to Passed, No maps to NotTested, and any other inclination value maps to
            // Failed.
            if ((inclinationState != InclinationState.Yes) && (inclinationState != InclinationState.No))
                levelStatus = VerifyStatus.Failed;
            else
                levelStatus = (inclinationState == InclinationState.No) ? VerifyStatus.NotTested : VerifyStatus.Passed;


            // The weight sample drives both the unit check and the readability check, and its load
            // range is also exposed as WeightStatus.
            var weightSample = await _weightProvider.GetCurrentWeight(cancellationToken);
            WeightStatus = weightSample.LoadRange;

            VerifyStatus measurementUnitStatus;
            VerifyStatus readabilityStatus;

            // When the load is out of range, unit and readability are reported NotTested and the
            // DSM unit lookup is skipped.
            if (weightSample.LoadRange == LoadRange.Underload || weightSample.LoadRange == LoadRange.Overload)
            {
                measurementUnitStatus = VerifyStatus.NotTested;
                readabilityStatus = VerifyStatus.NotTested;
                State = DirectConnectMiraCalState.SoftVerificationFailed;
            }
            else
            {
                await GetUnitOfMeasure((int)_core.Context.DsmDevice.Id); // sets the converted UnitDsm
                UnitBal = UnitMethods.LocaleInvariantAbbreviation(weightSample.DisplayUnit);
                
                // unit tared.
                if (weightSample.LoadRange == LoadRange.AboveTare)
                {
                    // With a tare active, the balance's own unit abbreviation replaces the display
                    // string from GetUnitOfMeasure, and the unit is reported NotTested instead of
                    // being compared.
                    UnitDisplaystring = UnitBal;
                    measurementUnitStatus = VerifyStatus.NotTested;
                }
                else if (UnitDsm != weightSample.DisplayUnit)
                {
                    measurementUnitStatus = VerifyStatus.Failed;
                }
                else
                {
                    measurementUnitStatus = VerifyStatus.Passed;
                }

                try
                {
                    // Readability passes only when the balance reports Display; any exception from
                    // the query yields NotTested instead of stopping validation.
                    ReadabilityBal = await _balance.GetReadability(cancellationToken);
                    readabilityStatus = ReadabilityBal == Readability.Display ? VerifyStatus.Passed : VerifyStatus.Failed;
                }
                catch (Exception)
                {
                    readabilityStatus = VerifyStatus.NotTested;
                }
            }

            // The three local results are written to the public status properties together, after
            // every await has completed.
            LevelStatus = levelStatus;
            MeasurementUnitStatus = measurementUnitStatus;
            ReadabilityStatus = readabilityStatus;

            // The final State depends only on serial number and model, so it replaces any
            // SoftVerificationFailed set above for load range. Level, unit and readability results
            // never block MiraCalListUpdateAvailable here.
            State = (SerialNumberStatus == VerifyStatus.Failed || InstrumentTypeStatus == VerifyStatus.Failed)
                ? DirectConnectMiraCalState.SoftVerificationFailed
                : DirectConnectMiraCalState.MiraCalListUpdateAvailable;
        }

        /// <summary>
        /// Sets UnitDsm and UnitDisplaystring for a DSM device id. It uses the arm service's
        /// weighing configuration when that exists, and otherwise the device service's mass unit.
        /// </summary>
        private async Task GetUnitOfMeasure(int deviceID)
        {
            var OperatorJob = await _armService.GetDeviceByIdAsync(deviceID);
            if (OperatorJob.DeviceConfigurationWeighingData != null)
            {
                UnitDisplaystring = OperatorJob.DeviceConfigurationWeighingData?.UnitOfMeasure;
                // The stored unit string is kept for display and converted to a Unit with
                // UnitMethods.ToUnit.
                UnitDsm = UnitMethods.ToUnit(UnitDisplaystring);
            }
            else
            {
                var mprSettings = await _DeviceService.GetAutomaticWeighingDeviceAsync(deviceID);
                switch (mprSettings.MassUnitOfMeasure)
                {
                    case MassUnitOfMeasure.Grams:
                        UnitDsm = Unit.Gram;
                        break;
                    case MassUnitOfMeasure.Kilograms:
                        UnitDsm = Unit.Kilogram;
                        break;
                    case MassUnitOfMeasure.Pounds:
                        UnitDsm = Unit.Pound;
                        break;
                    case MassUnitOfMeasure.Ounces:
                        UnitDsm = Unit.Ounce;
                        break;
                    case MassUnitOfMeasure.Grains:
                        UnitDsm = Unit.Grain;
                        break;
                    // US tons and long tons map to Unsupported, and any unlisted value maps to
                    // None.
                    case MassUnitOfMeasure.UsTons:
                        UnitDsm = Unit.Unsupported;
                        break;
                    case MassUnitOfMeasure.LongTons:
                        UnitDsm = Unit.Unsupported;
                        break;
                    default:
                        UnitDsm = Unit.None;
                        break;
                }
                // The display string is derived from the mapped unit, so it follows the
                // Unsupported and None cases as well.
                UnitDisplaystring = UnitMethods.LocaleInvariantAbbreviation(UnitDsm);
            }
        }

        /// <summary>
        /// No mode switch is performed; the balance is left as it is and success is reported.
        /// </summary>
        protected override Task<bool> SwitchBalanceMode(CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        protected override async Task RunStateMachine(CancellationToken cancellationToken)
        {
            if (_core.CoreState == CoreState.Connected)
            {
                // These three states run Validation again on every call, so a failed verification
                // is checked again each pass.
                if (State == DirectConnectMiraCalState.Pending ||
                    State == DirectConnectMiraCalState.SoftVerificationFailed ||
                    State == DirectConnectMiraCalState.MiraCalListUpdateAvailable)
                {
                    await Validation(cancellationToken);
                }
                else
                {
                    // Any other state while connected counts as updated: the unit status is
                    // cleared and the state is held at MiraCalListUpdated, assigned only when it
                    // differs.
                    MeasurementUnitStatus = VerifyStatus.None;

                    if (State != DirectConnectMiraCalState.MiraCalListUpdated)
                        State = DirectConnectMiraCalState.MiraCalListUpdated;
                }
            }
            else if (_core.CoreState == CoreState.Disconnected && State == DirectConnectMiraCalState.MiraCalListUpdated)
            {
                // Disconnected() is reached only when the core disconnects after the list was
                // marked updated; other core states do nothing here.
                Disconnected();
            }
        }
    }
        #endregion
}
