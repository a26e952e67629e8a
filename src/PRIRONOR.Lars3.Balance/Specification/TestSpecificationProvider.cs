/*
 * Builds test specification objects for the device in the current core context by fetching the
 * device record from the ARM service, then the model's weighing configurations, and mapping the
 * chosen configuration's repeatability, eccentricity, sensitivity or linearity section into the
 * matching specification class. All public methods except GetSpecification follow the same order:
 * fetch the device by the context's device id, call GetWeighingConfiguration with that device,
 * replace a device that has no model name with one built by CreateNewDevice, then construct the
 * result. An unreachable service endpoint surfaces as DsmNoServiceException.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.Balance.Specification
{
    public class TestSpecificationProvider : ITestSpecificationProvider, ISharedExtension
    {
        /// <summary>
        /// _core supplies the current context: the device id used for every lookup and the model
        /// name used when the fetched device has none.
        /// </summary>
        private readonly ICore _core;
        private readonly IArmService _armService;

        /// <summary>
        /// Manufacturer paired with the context's model name when the fetched device has no usable
        /// model name, both for the configuration lookup and for devices built by CreateNewDevice.
        /// </summary>
        protected readonly string _manufacturer = "Synerex Toledo";

        /// <summary>
        /// Both dependencies are required; a null one throws ArgumentNullException naming that
        /// parameter before any field is set.
        /// </summary>
        public TestSpecificationProvider(ICore core, IArmService armService)
        {
            if (core == null)
            {
                throw new ArgumentNullException("core");
            }
            if (armService == null)
            {
                throw new ArgumentNullException("armService");
            }

            _core = core;
            _armService = armService;
        }

        /// <summary>
        /// Returns only the stored device's range data (divisions, capacities, unit) without any
        /// test configuration. Unlike the other methods it has no replacement device, so the
        /// fetched device must carry DeviceConfigurationWeighingData for the TestSpecification
        /// constructor to read.
        /// </summary>
        public async Task<ITestSpecification> GetSpecification(CancellationToken cancellationToken)
        {
            try
            {
                var dsmDevice = await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
                return new TestSpecification(dsmDevice);
            }
            catch (EndpointNotFoundException e)
            {
                // Turns an unreachable service endpoint into the module's DsmNoServiceException,
                // passing the original exception to it; every method below handles this case the
                // same way.
                throw new DsmNoServiceException(e);
            }
        }

        /// <summary>
        /// Maps the configuration's standard repeatability section, including both fine-range
        /// values, through the six-argument constructor so that RepRefWtValueFineRange is kept on
        /// the result.
        /// </summary>
        public virtual async Task<IRepeatabilitySpecification> GetRepeatabilitySpecification(CancellationToken cancellationToken)
        {
            try
            {
                var device = await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
                // The configuration is looked up with the fetched device before any replacement,
                // because CreateNewDevice needs that configuration to build the replacement
                // device.
                var weighingConfiguration = await GetWeighingConfiguration(device);

                int points = weighingConfiguration.Repeatability.Points;
                var referenceWeight = new Weight(weighingConfiguration.Repeatability.ReferenceWeight);
                var toleranceWeight = new Weight(weighingConfiguration.Repeatability.Tolerance);
                var repRefWtValueFineRange = weighingConfiguration.Repeatability.RepRefWtValueFineRange;
                decimal? repTolWtValuePlusFineRange = weighingConfiguration.Repeatability.RepTolWtValuePlusFineRange;

                // Matches both a null device and one whose ModelName is null; an empty ModelName
                // passes, so such a device is kept even though GetWeighingConfiguration looked up
                // the context's model for it.
                if (device?.ModelName == null)
                {
                    device = CreateNewDevice(weighingConfiguration);
                }

                return new RepeatabilitySpecification(device, points, referenceWeight, toleranceWeight, repRefWtValueFineRange, repTolWtValuePlusFineRange);
            }
            catch (EndpointNotFoundException e)
            {
                throw new DsmNoServiceException(e);
            }
        }

        /// <summary>
        /// Builds the low-load repeatability specification around the fine-range reference weight.
        /// When RepRefWtValueFineRange is null, the result has reference 0, tolerance 0 and 0
        /// points; with a value of 10, Points 10 and Tolerance 0.1, it has reference 10, tolerance
        /// 0.1 and 10 points.
        /// </summary>
        public async Task<IRepeatabilitySpecification> GetRepeatabilityLowLoadSpecification(CancellationToken cancellationToken)
        {
            try
            {
                var device = await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
                var weighingConfiguration = await GetWeighingConfiguration(device);

                var referenceWeight = new Weight(weighingConfiguration.Repeatability.RepRefWtValueFineRange.GetValueOrDefault());
                var toleranceWeight = new Weight(weighingConfiguration.Repeatability.RepRefWtValueFineRange == null ? 0m : weighingConfiguration.Repeatability.Tolerance);
                int points = weighingConfiguration.Repeatability.RepRefWtValueFineRange == null ? 0 : weighingConfiguration.Repeatability.Points;
                decimal? repTolWtValuePlusFineRange = weighingConfiguration.Repeatability.RepTolWtValuePlusFineRange;

                if (device?.ModelName == null)
                {
                    device = CreateNewDevice(weighingConfiguration);
                }

                // Uses the five-argument constructor, so RepRefWtValueFineRange stays null on the
                // result; the fine-range reference is carried as ReferenceWeight instead.
                return new RepeatabilitySpecification(device, points, referenceWeight, toleranceWeight, repTolWtValuePlusFineRange);
            }
            catch (EndpointNotFoundException e)
            {
                throw new DsmNoServiceException(e);
            }
        }

        /// <summary>
        /// The reference weight and the ABA tolerance come from the Rep5ABA values when they are
        /// present and otherwise from the standard ReferenceWeight and Tolerance, so a
        /// configuration without ABA values yields identical normal and ABA tolerances.
        /// </summary>
        public async Task<IRepeatabilityAbaSpecification> GetRepeatabilityAbaSpecification(CancellationToken cancellationToken)
        {
            try
            {
                var device = await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
                var weighingConfiguration = await GetWeighingConfiguration(device);

                int points = weighingConfiguration.Repeatability.Points;
                var referenceWeight = new Weight(weighingConfiguration.Repeatability.Rep5ABARefWtValue ?? weighingConfiguration.Repeatability.ReferenceWeight);
                var toleranceWeight = new Weight(weighingConfiguration.Repeatability.Tolerance);
                var toleranceWeightAba = new Weight(weighingConfiguration.Repeatability.Rep5ABATolWtValuePlus ?? weighingConfiguration.Repeatability.Tolerance);
                // A missing stabilisation time defaults to 20. The later cast to int truncates any
                // fraction, so 12.9 becomes 12, and throws OverflowException for values outside
                // the int range.
                decimal mcStabilisationTime = weighingConfiguration.Repeatability.McStabilisationTimeValue.GetValueOrDefault(20);

                if (device?.ModelName == null)
                {
                    device = CreateNewDevice(weighingConfiguration);
                }

                return new RepeatabilityAbaSpecification(device, points, referenceWeight, toleranceWeight, toleranceWeightAba, (int) mcStabilisationTime);
            }
            catch (EndpointNotFoundException e)
            {
                throw new DsmNoServiceException(e);
            }
        }

        /// <summary>
        /// Chooses the result by test kind. LevelSensitivityAxWindowMC yields a
        /// SensitivitySpecification; every other value yields a RepeatabilityAbaSpecification whose
        /// reference weight comes from GetReferenceWeight, while the points, tolerances and
        /// stabilisation time are taken from the repeatability section as in
        /// GetRepeatabilityAbaSpecification.
        /// </summary>
        public virtual async Task<ITestSpecification> GetTestSpecification(CancellationToken cancellationToken, SpecificationTest specificationTest)
        {
            try
            {
                var device = await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
                var weighingConfiguration = await GetWeighingConfiguration(device);

                if (device?.ModelName == null)
                {
                    device = CreateNewDevice(weighingConfiguration);
                }

                // The device is replaced before this branch, so both result types receive the same
                // range data.
                if (specificationTest == SpecificationTest.LevelSensitivityAxWindowMC)
                {
                    // The tolerance and weight class still come from the Sensitivity section; only
                    // the reference weight goes through GetReferenceWeight.
                    return new SensitivitySpecification(device, GetReferenceWeight(weighingConfiguration, specificationTest), new Weight(weighingConfiguration.Sensitivity.Tolerance), weighingConfiguration.Sensitivity.WeightClass);
                }

                // For RepeatabilityAbaWindowMC this produces the same values as
                // GetRepeatabilityAbaSpecification, whereas RepeatabilityAbaMC uses the linearity
                // MaxCap as its reference.
                int points = weighingConfiguration.Repeatability.Points;
                var referenceWeight = GetReferenceWeight(weighingConfiguration, specificationTest);
                var toleranceWeight = new Weight(weighingConfiguration.Repeatability.Tolerance);
                var toleranceWeightAba = new Weight(weighingConfiguration.Repeatability.Rep5ABATolWtValuePlus ?? weighingConfiguration.Repeatability.Tolerance);
                decimal mcStabilisationTime = weighingConfiguration.Repeatability.McStabilisationTimeValue.GetValueOrDefault(20);
                return new RepeatabilityAbaSpecification(device, points, referenceWeight, toleranceWeight, toleranceWeightAba, (int) mcStabilisationTime);
            }
            catch (EndpointNotFoundException e)
            {
                throw new DsmNoServiceException(e);
            }
        }

        /// <summary>
        /// Maps a test kind to its reference weight, and any kind not listed falls back to the
        /// repeatability ReferenceWeight. For LevelSensitivityAxWindowMC, a configuration with
        /// Capacity2 = 200 gives 200 even when the sensitivity reference is 100; without Capacity2,
        /// the sensitivity reference is used.
        /// </summary>
        private Weight GetReferenceWeight(ConfigurationWeighing weighingConfiguration, SpecificationTest test)
        {
            if (test == SpecificationTest.RepeatabilityAbaWindowMC)
            {
                return new Weight(weighingConfiguration.Repeatability.Rep5ABARefWtValue ?? weighingConfiguration.Repeatability.ReferenceWeight);
            }
            else if (test == SpecificationTest.RepeatabilityAbaMC)
            {
                return new Weight(weighingConfiguration.Linearity.MaxCap);
            }
            else if (test == SpecificationTest.LevelSensitivityAxWindowMC)
            {
                return new Weight(weighingConfiguration.Capacity2 ?? weighingConfiguration.Sensitivity.ReferenceWeight);
            }
            return new Weight(weighingConfiguration.Repeatability.ReferenceWeight);
        }

        /// <summary>
        /// Reference and tolerance come from the Eccentricity section; no point count is read here
        /// because EccentricitySpecification always sets six.
        /// </summary>
        public virtual async Task<IEccentricitySpecification> GetEccentricitySpecification(CancellationToken cancellationToken)
        {
            try
            {
                var device = await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
                var weighingConfiguration = await GetWeighingConfiguration(device);

                if (device?.ModelName == null)
                {
                    device = CreateNewDevice(weighingConfiguration);
                }

                return new EccentricitySpecification(device, new Weight(weighingConfiguration.Eccentricity.ReferenceWeight),
                                                     new Weight(weighingConfiguration.Eccentricity.Tolerance));
            }
            catch (EndpointNotFoundException e)
            {
                throw new DsmNoServiceException(e);
            }
        }

        /// <summary>
        /// Works like GetEccentricitySpecification but also passes the stabilisation time, which is
        /// read from the Repeatability section rather than the Eccentricity section and is
        /// defaulted and truncated as in GetRepeatabilityAbaSpecification.
        /// </summary>
        public async Task<IMcEccentricitySpecification> GetMcEccentricitySpecification(CancellationToken cancellationToken)
        {
            try
            {
                var device = await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
                var weighingConfiguration = await GetWeighingConfiguration(device);

                decimal mcStabilisationTime = weighingConfiguration.Repeatability.McStabilisationTimeValue.GetValueOrDefault(20);

                if (device?.ModelName == null)
                {
                    device = CreateNewDevice(weighingConfiguration);
                }

                return new McEccentricitySpecification(device, new Weight(weighingConfiguration.Eccentricity.ReferenceWeight),
                                                       new Weight(weighingConfiguration.Eccentricity.Tolerance), (int) mcStabilisationTime);
            }
            catch (EndpointNotFoundException e)
            {
                throw new DsmNoServiceException(e);
            }
        }

        /// <summary>
        /// Maps the Sensitivity section; the weight class string passes through unchanged, and the
        /// reference weight also becomes the result's ConventionalWeight.
        /// </summary>
        public virtual async Task<ISensitivitySpecification> GetSensitivitySpecification(CancellationToken cancellationToken)
        {
            try
            {
                var device = await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
                var weighingConfiguration = await GetWeighingConfiguration(device);

                if (device?.ModelName == null)
                {
                    device = CreateNewDevice(weighingConfiguration);
                }

                return new SensitivitySpecification(device, new Weight(weighingConfiguration.Sensitivity.ReferenceWeight),
                                                    new Weight(weighingConfiguration.Sensitivity.Tolerance), weighingConfiguration.Sensitivity.WeightClass);
            }
            catch (EndpointNotFoundException e)
            {
                throw new DsmNoServiceException(e);
            }
        }

        /// <summary>
        /// Uses the same sensitivity values as GetSensitivitySpecification plus the stabilisation
        /// time, which is taken from the Repeatability section and defaults to 20.
        /// </summary>
        public async Task<IMcSensitivityTestSpecification> GetMcSensitivityTestSpecification(CancellationToken cancellationToken)
        {
            try
            {
                var device = await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
                var weighingConfiguration = await GetWeighingConfiguration(device);

                decimal mcStabilisationTime = weighingConfiguration.Repeatability.McStabilisationTimeValue.GetValueOrDefault(20);

                if (device?.ModelName == null)
                {
                    device = CreateNewDevice(weighingConfiguration);
                }

                return new McSensitivityTestSpecification(device, new Weight(weighingConfiguration.Sensitivity.ReferenceWeight), new Weight(weighingConfiguration.Sensitivity.Tolerance), weighingConfiguration.Sensitivity.WeightClass, (int) mcStabilisationTime);
            }
            catch (EndpointNotFoundException e)
            {
                throw new DsmNoServiceException(e);
            }
        }

        /// <summary>
        /// Maps the Linearity section: MaxCap becomes the result's MaxCapacity, and the Absolute
        /// flag passes through unchanged.
        /// </summary>
        public virtual async Task<ILinearitySpecification> GetLinearitySpecification(CancellationToken cancellationToken)
        {
            try
            {
                var device = await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
                var weighingConfiguration = await GetWeighingConfiguration(device);

                if (device?.ModelName == null)
                {
                    device = CreateNewDevice(weighingConfiguration);
                }

                return new LinearitySpecification(device, new Weight(weighingConfiguration.Linearity.ReferenceWeight), new Weight(weighingConfiguration.Linearity.Tolerance), new Weight(weighingConfiguration.Linearity.MaxCap), weighingConfiguration.Linearity.Absolute);
            }
            catch (EndpointNotFoundException e)
            {
                throw new DsmNoServiceException(e);
            }
        }

        /// <summary>
        /// Uses the same linearity values as GetLinearitySpecification plus the stabilisation time,
        /// which is taken from the Repeatability section and defaults to 20.
        /// </summary>
        public async Task<IMcLinearityDifferentialSpecification> GetMcLinearityDifferentialSpecification(CancellationToken cancellationToken)
        {
            try
            {
                var device = await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
                var weighingConfiguration = await GetWeighingConfiguration(device);

                decimal mcStabilisationTime = weighingConfiguration.Repeatability.McStabilisationTimeValue.GetValueOrDefault(20);

                if (device?.ModelName == null)
                {
                    device = CreateNewDevice(weighingConfiguration);
                }

                return new McLinearityDifferentialSpecification(device, new Weight(weighingConfiguration.Linearity.ReferenceWeight), new Weight(weighingConfiguration.Linearity.Tolerance), new Weight(weighingConfiguration.Linearity.MaxCap), weighingConfiguration.Linearity.Absolute, (int) mcStabilisationTime);
            }
            catch (EndpointNotFoundException e)
            {
                throw new DsmNoServiceException(e);
            }
        }

        /// <summary>
        /// Resolves the one configuration each specification is built from. The lookup uses the
        /// device's own model name and manufacturer when the model name is non-empty, and otherwise
        /// the context's model name with the fixed manufacturer. An empty result throws a general
        /// Exception carrying the localized no-specification text.
        /// </summary>
        protected async Task<ConfigurationWeighing> GetWeighingConfiguration(Device device)
        {
            try
            {
                ConfigurationWeighing[] weighingConfigurations;
                // Through the null-conditional chain, a null device, a null model name and an
                // empty model name all take the else branch, since comparing a null length with 0
                // is false.
                if (device?.ModelName?.Length > 0)
                {
                    weighingConfigurations = await _armService.GetModelWeighingConfigurationsAsync(device.ModelName, device.Manufacturer);
                }
                else
                {
                    weighingConfigurations = await _armService.GetModelWeighingConfigurationsAsync(_core.Context.DsmDevice.ModelName,
                                                                                _manufacturer);
                }

                if (weighingConfigurations.Length < 1)
                {
                    throw new Exception(Text.NoTestSpecificationFound);
                }

                // In case the service contains more than one valid configuration
                return weighingConfigurations.Last();
            }
            catch (EndpointNotFoundException e)
            {
                // Because this rethrows as DsmNoServiceException, the callers' own
                // EndpointNotFoundException handlers do not catch it a second time.
                throw new DsmNoServiceException(e);
            }
        }

        /// <summary>
        /// Builds a device record from the context's model name, the fixed manufacturer and the
        /// configuration's range data, with serial number, building and customer set to empty
        /// strings. It copies all four capacities, all four divisions and the unit, although
        /// TestSpecification reads only D1, D2, Capacity1, Capacity2 and the unit. The record is
        /// only returned here and is not sent to the service.
        /// </summary>
        protected Device CreateNewDevice(ConfigurationWeighing weighingConfiguration)
        {
            var result = new Device();
            result.ModelName = _core.Context.DsmDevice.ModelName;
            result.Manufacturer = _manufacturer;
            result.SerialNumber = "";
            result.Building = "";
            result.CustomerId = "";
            // The weighing data object must exist before its fields are assigned below, and
            // TestSpecification reads from it, so it cannot be left null.
            result.DeviceConfigurationWeighingData = new DeviceConfigurationWeighing();
            result.DeviceConfigurationWeighingData.Capacity1 = weighingConfiguration.Capacity1;
            result.DeviceConfigurationWeighingData.Capacity2 = weighingConfiguration.Capacity2;
            result.DeviceConfigurationWeighingData.Capacity3 = weighingConfiguration.Capacity3;
            result.DeviceConfigurationWeighingData.Capacity4 = weighingConfiguration.Capacity4;
            result.DeviceConfigurationWeighingData.D1 = weighingConfiguration.D1;
            result.DeviceConfigurationWeighingData.D2 = weighingConfiguration.D2;
            result.DeviceConfigurationWeighingData.D3 = weighingConfiguration.D3;
            result.DeviceConfigurationWeighingData.D4 = weighingConfiguration.D4;
            result.DeviceConfigurationWeighingData.UnitOfMeasure = weighingConfiguration.UnitOfMeasure;
            return result;
        }
    }
}
