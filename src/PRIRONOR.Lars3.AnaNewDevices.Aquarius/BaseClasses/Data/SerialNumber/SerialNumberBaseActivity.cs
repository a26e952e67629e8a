/*
 * Reads a device's serial number, exposes it as an editable single-string property, checks it
 * against the ARM service and writes a record of the entered value. OnInitializeAsync runs first:
 * it reads the default and current values from PropertyAddress, builds the property through the
 * overridable GetSerialNumberProperty, resets to awaiting user modification and then fills the two
 * ARM check flags, which raise PropertyChanged for binding. Any failure there leaves an empty
 * property, a Failed result and the Error state. CreateRecord later records the edited value but
 * looks up the target device with the serial number read during initialization.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.SerialNumber
{
    public abstract class SerialNumberBaseActivity : ModifyDataActivity
    {
        private readonly ICore _core;
        private readonly IArmService _armService;
        private readonly IRecordService _recordService;
        /// <summary>
        /// Both flags start true, so they stay true if initialization fails before the ARM checks
        /// run.
        /// </summary>
        private bool _modulesAreInDsm = true;
        private bool _modulesHaveSameCustomerIdAsEva = true;
        private string _serialNumber = string.Empty;

        public override string Name
        {
            get { return AquariusText.LoadSerialNumberTitle; }
        }

        public override string PropertyName
        {
            get { return AquariusText.SerialNumber; }
        }

        protected override string RecordKeyPropertyName
        {
            get { return "Aquarius:SerialNumber"; }
        }

        /// <summary>
        /// When a subclass returns true, CreateRecord finishes the record without any ARM device
        /// lookup.
        /// </summary>
        protected virtual bool IsMainDevice
        {
            get { return false; }
        }

        public bool ModulesAreInDsm
        {
            get { return _modulesAreInDsm; }
            private set
            {
                _modulesAreInDsm = value;
                RaisePropertyChanged(nameof(ModulesAreInDsm));
            }
        }

        public bool ModulesHaveSameCustomerIdAsEva
        {
            get { return _modulesHaveSameCustomerIdAsEva; }
            private set
            {
                _modulesHaveSameCustomerIdAsEva = value;
                RaisePropertyChanged(nameof(ModulesHaveSameCustomerIdAsEva));
            }
        }

        public SerialNumberBaseActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService)
            : base(core, deviceCommunication, recordService)
        {
            // Only armService is checked here; the other arguments go to the base constructor.
            if(null == armService)
            {
                throw new ArgumentNullException(nameof(armService));
            }

            _core = core;
            _armService = armService;
            _recordService = recordService;
        }

        #region Protected methods

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            try
            {
                // By default GetDefaultValue reads the same PropertyAddress as the next line, so
                // default and current values are equal unless a subclass overrides it.
                var defaultValue = await GetDefaultValue(cancellationToken);
                var currentValue = await DeviceCommunication.GetProperty(cancellationToken, PropertyAddress);
                // The cast requires the device to return a string; any other type throws
                // InvalidCastException and takes the catch path below.
                _serialNumber = (string)currentValue;
                var serialNumberProperty = GetSerialNumberProperty(RecordKeyPropertyName, defaultValue, _serialNumber);
                this.SingleStringProperty = new SingleStringProperty(serialNumberProperty);
                // Reset must come after SingleStringProperty is assigned, because it calls Reset
                // on that property.
                Reset();

                // The ARM checks run inside the same try, so a failing ARM call still takes the
                // catch path and replaces the property just built with an empty one.
                ModulesAreInDsm = await AllModulesAreInDsm(_serialNumber);
                ModulesHaveSameCustomerIdAsEva = await AllModulesHaveSameCustomerIdAsEva(_serialNumber);

            }
            catch(Exception)
            {
                // On failure the property is labelled with PropertyName, not
                // RecordKeyPropertyName, and Reset is not called, so State stays Error instead of
                // AwaitingUserModification.
                var serialNumberProperty = GetSerialNumberProperty(PropertyName, string.Empty, string.Empty);
                this.SingleStringProperty = new SingleStringProperty(serialNumberProperty);
                Result = ExecutorResult.Failed;
                State = ModifyDataState.Error;
            }
        }

        public override void Reset()
        {
            SingleStringProperty.Reset();
            State = ModifyDataState.AwaitingUserModification;
        }

        public virtual async Task<string> GetDefaultValue(CancellationToken cancellationToken)
        {
            return (string)await DeviceCommunication.GetProperty(cancellationToken, PropertyAddress);
        }

        protected virtual DeviceBaseProperty GetSerialNumberProperty(string propertyName, string defaultValue, string currentValue)
        {
            return new SerialNumberProperty(propertyName, defaultValue, currentValue);
        }

        /// <summary>
        /// Returns true as soon as ARM returns at least one device for the serial number and false
        /// for an empty result; the device details themselves are not inspected.
        /// </summary>
        private async Task<bool> AllModulesAreInDsm(string serialNumber)
        {
            var devices = await _armService.GetDevicesAsync(serialNumber);

            if(!devices.Any())
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// Fetches the customer's devices of model types "Titrator" and "Accessories" and returns
        /// true when at least one has exactly this serial number (ordinal, case-sensitive
        /// comparison). An empty list makes All true and so returns false, e.g. no devices at all
        /// gives false.
        /// </summary>
        private async Task<bool> AllModulesHaveSameCustomerIdAsEva(string serialNumber)
        {
            // A missing context, DSM device or customer throws NullReferenceException here, which
            // during initialization lands in the catch of OnInitializeAsync.
            var customerId = _core.Context.DsmDevice.DsmCustomer.Id;
            var devicesWithModelTyperOfTheModuleList = await _armService.GetDevicesByCustomerIdAndModelTypesAsync(customerId, new[] { "Titrator", "Accessories" }, false);

            if(devicesWithModelTyperOfTheModuleList.All(x => x.SerialNumber != serialNumber))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Async void, so callers cannot await it and the record may be finished after control
        /// returns to them. The record starts with a title and one parameter holding the edited
        /// NewValue; for a main device it is finished at once without a target device.
        /// </summary>
        protected override async void CreateRecord()
        {
            var part = new FormattedResult();
            part.AppendTitle(new Title { Key = RecordKeyPropertyName });
            part.AppendParameter(new Parameter { Key = RecordKeyLabelName, Value = SingleStringProperty.NewValue });
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(part);

            if(IsMainDevice)
            {
                _recordService.FinishRecord();
                return;
            }

            var customerId = _core.Context.DsmDevice.DsmCustomer.Id;
            PRIRONOR.Lars3.DSM.Arm.V1.Device toDevice = null;

            // A failed lookup is swallowed and leaves toDevice null, so the record is still
            // finished, only without a target device.
            try
            {
                toDevice = await _armService.GetDeviceAsync(customerId, _serialNumber);
            }
            catch
            {
            }

            _recordService.FinishRecord(toDevice);
        }

        #endregion
    }
}
