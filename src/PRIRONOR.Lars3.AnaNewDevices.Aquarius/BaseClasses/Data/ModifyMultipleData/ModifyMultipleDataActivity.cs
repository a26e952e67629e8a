/*
 * Base for activities that read a set of device properties, allow edits while Ready, and write the
 * new values back over the device connection. Initialization requires a connected core, reads each
 * property's current value, runs the two registration checks and ends in Ready. Execute then moves
 * through Downloading to ReadyToFinish, or to Error on any exception, and writes a record.
 * Subclasses supply the property lists and activity name, and can narrow what is read or written,
 * mark themselves as the main device, or give the address of their serial number.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData
{
    public abstract class ModifyMultipleDataActivity : BaseActivity
    {
        private readonly ICore _core;
        private readonly IDeviceCommunication _deviceCommunication;
        private readonly IRecordService _recordService;
        private readonly IArmService _armService;

        private ModifyMultipleDataState _state;

        public abstract string ActivityNameTextId { get; }
        public sealed override string Name => LocalizationManager.Translate(ActivityNameTextId);

        public abstract IReadOnlyList<IDevicePropertiesBaseList> PropertiesToModify { get; }

        /// <summary>
        /// Edits are allowed only in Ready, so they are blocked while writing and after an error or
        /// a finished run.
        /// </summary>
        public bool CanEdit => State == ModifyMultipleDataState.Ready;

        public ModifyMultipleDataState State
        {
            get => _state;
            protected set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }


        private Logger _logger = new Logger();

        /// <summary>
        /// Filled by the two registration checks from the device's serial number property and used
        /// by CreateRecord; it stays empty when IsMainDevice is true or no serial address is given.
        /// </summary>
        private string _serialNumber = string.Empty;

        protected virtual bool IsMainDevice => false;
        protected virtual string SerialNumberPropertyAddress => string.Empty;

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

        /// <summary>
        /// Both start true, so a check that throws or never runs leaves its flag true.
        /// </summary>
        private bool _modulesAreInDsm = true;
        private bool _modulesHaveSameCustomerIdAsEva = true;

        public ModifyMultipleDataActivity([NotNull] ICore core,
            [NotNull] IDeviceCommunication deviceCommunication,
            [NotNull] IRecordService recordService,
            [NotNull] IArmService armService)
        {
            if (core == null) throw new ArgumentNullException(nameof(core));
            if (deviceCommunication == null) throw new ArgumentNullException(nameof(deviceCommunication));
            if (recordService == null) throw new ArgumentNullException(nameof(recordService));
            if (armService == null) throw new ArgumentNullException(nameof(armService));

            _recordService = recordService;
            _core = core;
            _deviceCommunication = deviceCommunication;
            _armService = armService;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            foreach (var propertyList in PropertiesToModify)
            {
                foreach (var property in GetPropertiesToRead(propertyList))
                {
                    // A failed read is swallowed per property, so the remaining properties are
                    // still read and the failed one is neither updated nor reset.
                    try
                    {
                        var deviceResult = await _deviceCommunication.GetProperty(cancellationToken,
                            property.PropertyAddress);
                        property.UpdateCurrentValueFromDevice(deviceResult);
                        property.Reset();
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }

            //Check requirements for being able to save record and send to EVA
            try
            {
                // The second check runs only if the first returns normally; if the first throws,
                // both flags keep their earlier values.
                ModulesAreInDsm = await AllModulesAreInDsm(cancellationToken);
                ModulesHaveSameCustomerIdAsEva = await AllModulesHaveSameCustomerIdAsEva(cancellationToken);
            }
            catch
            {
                // ignored
            }

            await base.OnInitializeAsync(cancellationToken);
            // Ready is set last, after the base initialization, so subclasses that change State
            // after awaiting this method override it.
            State = ModifyMultipleDataState.Ready;
        }

        public virtual async Task Execute()
        {
            // Calling Execute again after an error or a finished run only raises completion and
            // writes nothing.
            if (State == ModifyMultipleDataState.Error || State == ModifyMultipleDataState.ReadyToFinish)
            {
                RaiseCompleted();
                return;
            }

            try
            {
                State = ModifyMultipleDataState.Downloading;
                await UpdateProperties(CancellationTokenSource.Token);
                Result = ExecutorResult.Passed;
                CreateRecord();
                State = ModifyMultipleDataState.ReadyToFinish;
            }
            catch (Exception)
            {
                // Writes happen one by one, so when one throws, values already written stay on the
                // device and the rest are not sent.
                Result = ExecutorResult.Failed;
                State = ModifyMultipleDataState.Error;
            }
        }

        /// <summary>
        /// Hook for subclasses to limit which properties are read at initialization;
        /// GetPropertiesToModify below does the same for the properties Execute writes, and both
        /// default to the whole list.
        /// </summary>
        protected virtual IReadOnlyList<SingleStringBaseDeviceProperty> GetPropertiesToRead(
            IDevicePropertiesBaseList propertiesList)
        {
            return propertiesList.List;
        }

        protected virtual IReadOnlyList<SingleStringBaseDeviceProperty> GetPropertiesToModify(
            IDevicePropertiesBaseList propertiesList)
        {
            return propertiesList.List;
        }

        /// <summary>
        /// Looks up the ARM device by customer id and the serial number found by the checks, unless
        /// this is the main device; the main-device case or a failed lookup passes a null device to
        /// FinishRecord, and the record is still written.
        /// </summary>
        protected virtual async void CreateRecord()
        {
            string customerId = _core.Context.DsmDevice.DsmCustomer.Id;
            Device device = null;

            if (!IsMainDevice)
            {
                try
                {
                    device = await _armService.GetDeviceAsync(customerId, _serialNumber);
                }
                catch
                {
                    // ignored
                }
            }

            _recordService.StartRecord(GetType().FullName);
            var formattedResult = new FormattedResult();
            formattedResult.AppendTitle(new Title { Key = ActivityNameTextId });
            AddResultsToRecord(formattedResult);
            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord(device);
        }

        protected virtual void AddResultsToRecord(FormattedResult formattedResult)
        {
            // Only the first list is recorded, with each property's name key and new value; First
            // throws when PropertiesToModify is empty.
            foreach (var propertyData in PropertiesToModify.First().List)
            {
                formattedResult.AppendParameter(new TranslatableParameter
                {
                    Key = propertyData.PropertyNameKey,
                    Value = propertyData.NewValue
                });
            }

        }

        protected virtual async Task UpdateProperties(CancellationToken cancellationToken)
        {
            foreach (var propertyList in PropertiesToModify)
            {
                foreach (var property in GetPropertiesToModify(propertyList))
                {
                    await SetPropertyValue(property, cancellationToken);
                }
            }
        }


        private async Task SetPropertyValue(SingleStringBaseDeviceProperty property, CancellationToken cancellationToken)
        {
            _logger.Debug($"Set property address: {property.PropertyAddress}, value: {property.NewValue}");
            // The text value is converted by PropertyType: int and double are parsed, a string is
            // sent as is, and any other type writes nothing. A parse failure throws and ends
            // Execute in Error.
            if (property.PropertyType == typeof(int))
            {
                await _deviceCommunication.SetProperty(cancellationToken, property.PropertyAddress, int.Parse(property.NewValue));
            }

            else if (property.PropertyType == typeof(double))
            {
                // Parsed with the current culture, so under a culture with a comma decimal
                // separator the text "2,5" becomes 2.5.
                await _deviceCommunication.SetProperty(cancellationToken, property.PropertyAddress, double.Parse(property.NewValue, CultureInfo.CurrentCulture));
            }

            else if (property.PropertyType == typeof(string))
            {
                await _deviceCommunication.SetProperty(cancellationToken, property.PropertyAddress, property.NewValue);
            }
        }

        protected virtual async Task<bool> AllModulesAreInDsm(CancellationToken cancellationToken)
        {
            // Nothing is checked for the main device or when no serial address is given, and the
            // check passes.
            if (IsMainDevice ||
                string.IsNullOrEmpty(SerialNumberPropertyAddress))
            {
                return true;
            }

            // Reads the serial number from the device and keeps it for CreateRecord; an empty ARM
            // result for that serial gives false.
            _serialNumber = (string)await _deviceCommunication.GetProperty(cancellationToken, SerialNumberPropertyAddress);
            var result = await _armService.GetDevicesAsync(_serialNumber);
            if (result.Length == 0)
            {
                return false;
            }
            return true;
        }

        protected virtual async Task<bool> AllModulesHaveSameCustomerIdAsEva(CancellationToken cancellationToken)
        {
            if (IsMainDevice ||
                string.IsNullOrEmpty(SerialNumberPropertyAddress))
            {
                return true;
            }

            // Reads the serial again, then fetches the customer's devices of the two model types;
            // false when no returned device has that serial, which includes an empty result.
            _serialNumber = (string)await _deviceCommunication.GetProperty(cancellationToken, SerialNumberPropertyAddress);

            var customerId = _core.Context.DsmDevice.DsmCustomer.Id;
            var result = await _armService.GetDevicesByCustomerIdAndModelTypesAsync(customerId, new string[] { "Titrator","Accessories" }, false);
            if (result.All(x => x.SerialNumber != _serialNumber))
            {
                return false;
            }
            return true;
        }
    }
}
