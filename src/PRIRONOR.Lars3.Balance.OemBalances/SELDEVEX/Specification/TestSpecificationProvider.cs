/*
 * Builds repeatability, eccentricity, sensitivity and linearity specifications for this balance
 * family. Each query first tries the inherited lookup, which is backed by the ARM device service.
 * If that fails, the query logs the error and assembles a minimal specification from the device
 * record and a weight read from the balance itself. When no DSM device id is known, a device
 * record is synthesized from the balance's reported capacity and unit.
 */
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using Device = PRIRONOR.Lars3.DSM.Arm.V1.Device;

namespace PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Specification
{
    public class TestSpecificationProvider : global::PRIRONOR.Lars3.Balance.Specification.TestSpecificationProvider, ITestSpecificationProvider
    {
        /// <summary>
        /// A single static logger is shared by all instances.
        /// </summary>
        private static readonly ILogger Logger = new Logger();
        private readonly ICore _core;
        private readonly IArmService _armService;
        private readonly IBalance _balance;

        /// <summary>
        /// The base class receives core and armService as well; this class keeps its own references
        /// for its fallback paths.
        /// </summary>
        public TestSpecificationProvider(ICore core, IArmService armService, IBalance balance) : base(core, armService)
        {
            _core = core ?? throw new ArgumentNullException(nameof(core));
            _armService = armService ?? throw new ArgumentNullException(nameof(armService));
            _balance = balance ?? throw new ArgumentNullException(nameof(balance));
        }

        public async Task<IRepeatabilitySpecification> GetRepeatabilityTestSpecification(CancellationToken cancellationToken)
        {
            try {
                // This fetches the device and its weighing configuration directly rather than
                // through an inherited specification helper.
                Device device = await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
                DSM.Arm.V1.ConfigurationWeighing configurationWeighing = await GetWeighingConfiguration(device);
                int points = configurationWeighing.Repeatability.Points;
                Weight refWeight = new Weight(configurationWeighing.Repeatability.ReferenceWeight);
                Weight tolerance = new Weight(configurationWeighing.Repeatability.Tolerance);
                decimal? repTolWtValuePlusFineRange = configurationWeighing.Repeatability.RepTolWtValuePlusFineRange;
                decimal? repRefWtValueFineRange = configurationWeighing.Repeatability.RepRefWtValueFineRange;
                // If the service returned no device or a device without a model name, a device is
                // built from the weighing configuration instead.
                if (device?.ModelName == null)
                {
                    device = CreateNewDevice(configurationWeighing);
                }
                return new RepeatabilitySpecification(device, points, refWeight, tolerance, repRefWtValueFineRange, repTolWtValuePlusFineRange);
            }

            catch (EndpointNotFoundException e) {
                // An unreachable endpoint is rethrown as DsmNoServiceException instead of falling
                // back. Because this catch precedes the general one, a missing service is reported
                // rather than masked.
                throw new DsmNoServiceException(e);
            }
            catch (Exception e) {
                // Any other failure, including a cancellation raised inside the try, ends up here.
                // The fallback calls are outside any try, so their own exceptions propagate to the
                // caller.
                Logger.Error(e.Message);
                Device device = await GetDeviceById(_core.Context.DsmDevice.Id, cancellationToken);
                Weight testWeightOfBalance = await _balance.GetTestWeightAsync(cancellationToken);
                // The fallback uses 2 points, the balance's test weight, no tolerance and zero for
                // both fine-range values.
                return new RepeatabilitySpecification(device, 2, testWeightOfBalance, null, 0m, 0m);
            }
        }

        public async Task<IEccentricitySpecification> GetEccentricityTestSpecification(CancellationToken cancellationToken)
        {
            try {
                
                // Unlike the repeatability query, this query does not translate
                // EndpointNotFoundException; every exception leads to the fallback.
                return await GetEccentricitySpecification(cancellationToken);
            }
            catch (Exception e) {
                Logger.Error(e.Message);
                Device device = await GetDeviceById(_core.Context.DsmDevice.Id, cancellationToken);
                Weight testWeightOfBalance = await _balance.GetTestWeightAsync(cancellationToken);
                return new EccentricitySpecification(device, testWeightOfBalance, null);
            }
        }

        public async Task<ISensitivitySpecification> GetSensitivityAdjustmentSpecification(CancellationToken cancellationToken)
        {
            try {
                return await GetSensitivitySpecification(cancellationToken);
            }
            catch (Exception e) {
                Logger.Error(e.Message);
                Device device = await GetDeviceById(_core.Context.DsmDevice.Id, cancellationToken);
                Weight adjustmentWeightOfBalance = await _balance.GetAdjustmentWeightAsync(cancellationToken);
                // The adjustment variant falls back to the balance's adjustment weight, while the
                // test variant below uses its test weight; both take the class from the device's
                // weighing data.
                return new SensitivitySpecification(device, adjustmentWeightOfBalance, null,
                    device.DeviceConfigurationWeighingData.Class);
            }
        }

        public async Task<ISensitivitySpecification> GetSensitivityTestSpecification(CancellationToken cancellationToken)
        {
            try {
                return await GetSensitivitySpecification(cancellationToken);
            }
            catch (Exception e) {
                Logger.Error(e.Message);
                Device device = await GetDeviceById(_core.Context.DsmDevice.Id, cancellationToken);
                Weight testWeightOfBalance = await _balance.GetTestWeightAsync(cancellationToken);
                return new SensitivitySpecification(device, testWeightOfBalance, null,
                    device.DeviceConfigurationWeighingData.Class);
            }
        }

        public async Task<ILinearitySpecification> GetLinearityTestSpecification(CancellationToken cancellationToken)
        {
            try {
                return await GetLinearitySpecification(cancellationToken);
            }
            catch (Exception e) {
                Logger.Error(e.Message);
                Device device = await GetDeviceById(_core.Context.DsmDevice.Id, cancellationToken);
                Weight testWeightOfBalance = await _balance.GetTestWeightAsync(cancellationToken);
                // The fallback maximum weight is Capacity1 expressed in the device's own unit of
                // measure.
                return new LinearitySpecification(device, testWeightOfBalance, null,
                    new Weight(device.DeviceConfigurationWeighingData.Capacity1, UnitMethods.ToUnit(device.DeviceConfigurationWeighingData.UnitOfMeasure)), false);
            }
        }

        public async Task<ILinearitySpecification> GetLinearityAdjustmentSpecification(CancellationToken cancellationToken)
        {
            try
            {
                return await GetLinearitySpecification(cancellationToken);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                Device device = await GetDeviceById(_core.Context.DsmDevice.Id, cancellationToken);
                Weight adjustmentWeightOfBalance = await _balance.GetAdjustmentWeightAsync(cancellationToken);
                return new LinearitySpecification(device, adjustmentWeightOfBalance, null,
                    new Weight(device.DeviceConfigurationWeighingData.Capacity1, UnitMethods.ToUnit(device.DeviceConfigurationWeighingData.UnitOfMeasure)), false);
            }
        }
        private async Task<Device> GetDeviceById(long id, CancellationToken cancellationToken)
        {
            // Every caller passes _core.Context.DsmDevice.Id, and the lookup below reads that same
            // value again. A zero or negative id means no DSM device, so a device is synthesized
            // instead.
            if (id > 0) {
                return await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
            }

            KeyValuePair<string, decimal> balanceMaxCapacityAndWeightUnit = await _balance.GetBalanceMaxCapacityAndWeightUnitAsync(cancellationToken);
            // Invariant culture guarantees that "." is the decimal separator searched for below.
            string capacity = balanceMaxCapacityAndWeightUnit.Value.ToString(CultureInfo.InvariantCulture);
            // D1 is one unit in the last decimal place of the capacity text. For example, 220.0001
            // gives 4 digits after the dot, so D1 = 1/10^4 = 0.0001; 5000 has no dot, so D1 = 1;
            // 220.00 keeps its trailing zeros, so D1 = 0.01.
            Device device = new Device
            {
                ModelName = _core.Context.DsmDevice.ModelName,
                Manufacturer = _manufacturer,
                SerialNumber = "",
                Building = "",
                CustomerId = "",
                DeviceConfigurationWeighingData = new DSM.Arm.V1.DeviceConfigurationWeighing
                {
                    Capacity1 = balanceMaxCapacityAndWeightUnit.Value,
                    D1 = (decimal)(1 / Math.Pow(10, capacity.IndexOf(".", StringComparison.Ordinal) < 0 ? 0 : capacity.Substring(capacity.IndexOf(".", StringComparison.Ordinal) + 1).Length)),
                    UnitOfMeasure = balanceMaxCapacityAndWeightUnit.Key
                },
            };
            return device;
        }
    }
}
