/*
 * Prepares the model-type step for an Aquarius device. After base initialization it reads the
 * model name recorded in DSM, then the model type and serial number stored on the device, then the
 * customer's device list from the ARM service. The activity goes into an error state if the DSM
 * entry is missing, if the serial number is not among the customer's devices, or if the device
 * already holds a type other than the DSM one. In that case InitializeError exposes a
 * ModelTypeProperty defaulting to EvaV3 and sets an ErrorDetails value that the view model turns
 * into a message. Otherwise a ModelTypeProperty defaulting to the DSM model is exposed and Reset
 * is called; any exception also ends in the error state.
 */
using System;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModelType;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ModelType
{
    /// <summary>
    /// Load model type activity
    /// </summary>
    public class LoadModelTypeActivity : LoadModelTypeBaseActivity
    {
        /// <summary>
        /// Used only during initialization, to get the customer's device list.
        /// </summary>
        private readonly IArmService _armService;

        /// <inheritdoc />
        public override string Name => AquariusText.LoadModelTypeTitle;

        /// <inheritdoc />
        public override string PropertyName => AquariusText.ModelType;

        /// <inheritdoc />
        protected override string PropertyAddress => AquariusConstants.MainDeviceInstrumentTypePropertyAddress;

        /// <inheritdoc />
        protected override string RecordKeyPropertyName => "Aquarius:ModelType";

        /// <summary>
        /// Gets the LoadModelTypeErrorDetails.
        /// </summary>
        public LoadModelTypeErrorDetails ErrorDetails
        {
            get;
            // Only InitializeError assigns this; the view model reads it when State is Error.
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadModelTypeActivity"/> class.
        /// </summary>
        /// <param name="core">Core of aquarius.</param>
        /// <param name="deviceCommunication">The device communication to communicate with connected device.</param>
        /// <param name="armService">The arm service.</param>
        /// <param name="recordService">Record service to write to record.</param>
        public LoadModelTypeActivity(
            ICore core,
            IDeviceCommunication deviceCommunication,
            IArmService armService,
            IRecordService recordService)
            : base(core, deviceCommunication, recordService)
        {
            _armService = armService;
        }

        /// <inheritdoc />
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            try
            {
                // Model name from DSM, in the string form that AquariusModelType holds as its
                // values.
                var defaultValue = Core.Context.DsmDevice.ModelName;
                object currentModelReply = await DeviceCommunication.GetProperty(
                    cancellationToken,
                    PropertyAddress);
                // If the reply is not a string, the cast throws and the catch reports the error
                // with detail None.
                string currentModelType = (string)currentModelReply;

                // Reverse lookup: takes the enum key whose value equals the DSM name. If no value
                // matches, FirstOrDefault returns a default pair, so the key is
                // default(AquariusModel).
                var defaultEnumValue = AquariusConstants.AquariusModelType.FirstOrDefault(x => x.Value == defaultValue).Key;

                // The device counts as missing from DSM when its customer id is empty or its
                // device id is 0.
                if (Core.Context.DsmDevice.DsmCustomer.Id == string.Empty
                    || Core.Context.DsmDevice.Id == 0)
                {
                    InitializeError(
                        LoadModelTypeErrorDetails.DeviceNotInDsm,
                        currentModelType);
                    return;
                }

                // The serial number is read only after the DSM check passes.
                object serialNumberProperty = await DeviceCommunication.GetProperty(
                    cancellationToken,
                    AquariusConstants.MainDeviceSerialNumberPropertyAddress);
                string serialNumber = (string)serialNumberProperty;

                // All is true when no entry carries this serial number, including when the
                // customer has no devices at all.
                var deviceIsNotInArm = (await _armService.GetDevicesByCustomerIdAsync(Core.Context.DsmDevice.DsmCustomer.Id)).All(
                    x => x.SerialNumber != serialNumber);

                if (deviceIsNotInArm)
                {
                    // Uses the same detail as a missing DSM entry, so the view shows the same
                    // message.
                    InitializeError(
                        LoadModelTypeErrorDetails.DeviceNotInDsm,
                        currentModelType);
                    return;
                }

                // An empty type on the device is accepted against any DSM model; otherwise the two
                // must match exactly, using ordinal and case-sensitive comparison.
                if (currentModelType != string.Empty && defaultValue != currentModelType)
                {
                    InitializeError(LoadModelTypeErrorDetails.DeviceDoesNotMatchDsmEntry, currentModelType);
                    return;
                }

                var singleEnumProperty = new ModelTypeProperty(
                    PropertyName,
                    defaultEnumValue,
                    currentModelType);

                SingleStringProperty = new SingleEnumProperty(singleEnumProperty);

                Reset();
            }
            catch (Exception)
            {
                // Any failure lands here, whether the device reads, the cast or the ARM call. The
                // current value stays empty and the detail is None, so the view model falls back
                // to the base instruction.
                InitializeError(LoadModelTypeErrorDetails.None);
            }
        }

        /// <summary>
        /// Shared error path. It exposes a ModelTypeProperty with EvaV3 as default and the device's
        /// current value, marks the activity Failed and in Error state, and records which check
        /// failed.
        /// </summary>
        private void InitializeError(LoadModelTypeErrorDetails errorDetails, string currentValue = "")
        {
            var singleEnumProperty = new ModelTypeProperty(PropertyName, AquariusModel.EvaV3, currentValue);
            SingleStringProperty = new SingleEnumProperty(singleEnumProperty);
            Result = ExecutorResult.Failed;
            State = ModifyDataState.Error;
            ErrorDetails = errorDetails;
        }
    }
}
