using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.Logging;
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.DataExport.Data
{
    /// <summary>
    /// Gathers what the data export writes: the instrument's identification and system overview
    /// (Initialize), then the service dates, the adjustment values of each dDrive and the counters
    /// of the device family's status and statistics (GetData). A value that cannot be read keeps
    /// its default (adjustments, counters) or falls back to today (service dates).
    /// </summary>
    public class DataExportData : IDataExportData
    {
        private static readonly ILogger Logger = new Logger();

        private readonly IDeviceCommunication _deviceCommunication;
        private readonly ISystemOverview _systemOverview;
        private readonly IStatusAndStatisticsBase _statusAndStatistics;
        private readonly IConnectedModuleManager _moduleManager;

        private List<IDevicePropertiesList> _adjustmentData = new List<IDevicePropertiesList>();
        private List<ModuleType> _adjustmentDataModuleTypes = new List<ModuleType>();
        private List<IDevicePropertiesList> _countersData = new List<IDevicePropertiesList>();

        public DataExportData(IDeviceCommunication deviceCommunication, ISystemOverview systemOverview,
            IStatusAndStatisticsBase statusAndStatistics, IConnectedModuleManager moduleManager)
        {
            _deviceCommunication = deviceCommunication ?? throw new ArgumentNullException(nameof(deviceCommunication));
            _systemOverview = systemOverview ?? throw new ArgumentNullException(nameof(systemOverview));
            _statusAndStatistics = statusAndStatistics ?? throw new ArgumentNullException(nameof(statusAndStatistics));
            _moduleManager = moduleManager ?? throw new ArgumentNullException(nameof(moduleManager));
        }

        /// <inheritdoc />
        public IInstrumentInfo InstrumentInfo { get; private set; }

        /// <inheritdoc />
        public IAquariusDevices AquariusDevices => _systemOverview.AquariusDevices;

        /// <summary>
        /// The adjustment lists followed by the counter lists.
        /// </summary>
        public IReadOnlyList<IDevicePropertiesList> PropertiesToExport => _adjustmentData.Concat(_countersData).ToList();

        /// <inheritdoc />
        public IReadOnlyList<IDevicePropertiesList> AdjustmentData => _adjustmentData;

        /// <inheritdoc />
        public IReadOnlyList<ModuleType> AdjustmentDataModuleTypes => _adjustmentDataModuleTypes;

        /// <inheritdoc />
        public IReadOnlyList<IDevicePropertiesList> CountersData => _countersData;

        /// <inheritdoc />
        public DateTime LastServiceDate { get; private set; } = DateTime.Today;

        /// <inheritdoc />
        public DateTime NextServiceDate { get; private set; } = DateTime.Today;

        /// <summary>
        /// Reads the instrument's identification and builds the system overview.
        /// </summary>
        public async Task Initialize(CancellationToken cancellationToken)
        {
            InstrumentInfo = await _deviceCommunication.GetInstrumentInfoAsync(cancellationToken);
            await _moduleManager.Initialize(cancellationToken);
            await _systemOverview.Initialize(cancellationToken);
        }

        /// <summary>
        /// Reads the service dates, the dDrive adjustments and the counters.
        /// </summary>
        public async Task GetData(CancellationToken cancellationToken)
        {
            LastServiceDate = await ReadDate(AquariusConstants.LastServiceDatePropertyAddress, cancellationToken);
            NextServiceDate = await ReadDate(AquariusConstants.NextServiceDatePropertyAddress, cancellationToken);

            _adjustmentData = new List<IDevicePropertiesList>();
            _adjustmentDataModuleTypes = new List<ModuleType>();
            var dDrives = await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DDrive, cancellationToken);
            var number = 1;
            foreach (var dDrive in dDrives)
            {
                var list = new DevicePropertiesList(new List<SingleStringBaseDeviceProperty>
                {
                    new SingleStringDeviceProperty(new CounterDoubleProperty("Aquarius:PistonForceAdjustmentTitle"), string.Empty, AquariusConstants.GetDDrivePistonForceAdjustmentPropertyAddress),
                    new SingleStringDeviceProperty(new CounterDoubleProperty("Aquarius:SpindleCompensationTitle"), string.Empty, AquariusConstants.GetDDriveSpindleCompensationAdjustmentPropertyAddress),
                    new SingleStringDeviceProperty(new CounterDoubleProperty("Aquarius:PistonHomePositionTitle"), string.Empty, AquariusConstants.GetDDrivePistonHomeAdjustmentPropertyAddress)
                }, number, dDrive);
                // "dDrive <number>": the export takes the channel from the second word of the name.
                list.Name = dDrive.Name + " " + number;
                number++;
                await ReadValues(list, cancellationToken);
                _adjustmentData.Add(list);
            }
            if (_adjustmentData.Count > 0)
            {
                _adjustmentDataModuleTypes.Add(ModuleType.DDrive);
            }

            await _statusAndStatistics.Initialize(cancellationToken);
            _countersData = _statusAndStatistics.CountersList.ToList();
        }

        private async Task<DateTime> ReadDate(string propertyAddress, CancellationToken cancellationToken)
        {
            try
            {
                var reply = await _deviceCommunication.GetProperty(cancellationToken, propertyAddress);
                return reply is DateTime date ? date : DateTime.Today;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return DateTime.Today;
            }
        }

        private async Task ReadValues(IDevicePropertiesList list, CancellationToken cancellationToken)
        {
            foreach (var property in list.List)
            {
                try
                {
                    var value = await _deviceCommunication.GetProperty(cancellationToken, property.PropertyAddress);
                    property.UpdateCurrentValueFromDevice(value);
                    property.Reset();
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    // A value the device does not hold keeps the property's default value.
                    Logger.Error(e);
                }
            }
        }
    }
}
