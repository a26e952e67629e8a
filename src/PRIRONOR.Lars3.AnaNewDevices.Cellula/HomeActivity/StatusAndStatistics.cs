/*
 * Holds the device's service dates, memory and usage counters, and software versions as separate
 * read-only properties. Each one pairs a name key and value type with an address from
 * CellulaConstants. The constructor only builds these properties; their values stay unset until
 * InitializeDevice reads each address from the device through the injected communication object.
 * The home view model then binds to each property's CurrentValue and PropertyName.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.HomeActivity
{
    public class StatusAndStatistics
    {
        /// <summary>
        /// The only channel used to read values; each statistic is fetched by its own address.
        /// </summary>
        private readonly IDeviceCommunication _deviceCommunication;

        /// <summary>
        /// Public fields, assigned once in the constructor; callers reach values through these
        /// references after InitializeDevice has filled them.
        /// </summary>
        public StatSingleStringDeviceProperty LastServiceDateProperty;
        public StatSingleStringDeviceProperty NextServiceDateProperty;
        public StatSingleStringDeviceProperty FreeMemoryAvailableProperty;
        public StatSingleStringDeviceProperty TotalMemoryAvailableProperty;
        public StatSingleStringDeviceProperty TotalMeasurementsPerformedProperty;
        public StatSingleStringDeviceProperty TotalWorkingTimeOfBatteryProperty;
        public StatSingleStringDeviceProperty TotalWorkingTimeOfDeviceProperty;
        public StatSingleStringDeviceProperty TotalNumberOfFullChargingCyclesProperty;
        public StatSingleStringDeviceProperty TotalMeasurementsStoredProperty;

        /// <summary>
        /// Both application and algorithm versions reuse the same two name keys, so each pair shows
        /// the same label and differs only in device address.
        /// </summary>
        public StatSingleStringDeviceProperty SWApplicationVersionCellCountAndViabilityProperty;
        public StatSingleStringDeviceProperty SWApplicationVersionCellCountProperty;
        public StatSingleStringDeviceProperty SWAlgoVersionCellCountAndViabilityProperty;
        public StatSingleStringDeviceProperty SWAlgoVersionCellCountProperty;

        public StatSingleStringDeviceProperty SWPlatformVersionProperty;

        public StatusAndStatistics(IDeviceCommunication deviceCommunication)
        {
            // Required because InitializeDevice uses it for every read.
            if (deviceCommunication == null) throw new ArgumentNullException(nameof(deviceCommunication));
            _deviceCommunication = deviceCommunication;

            // Only this property is given the "ToShortDateString" format. The next service date is
            // built without one, so its PropertyFormat stays null.
            LastServiceDateProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Balance:LastServiceDate", typeof(DateTime), "ToShortDateString"), CellulaConstants.LastServiceDatePropertyAddress);
            NextServiceDateProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Balance:NextServiceDate", typeof(DateTime)), CellulaConstants.NextServiceDatePropertyAddress);
            // Memory and usage counters are typed as int, while their CurrentValue is still read
            // as a string by the view model.
            FreeMemoryAvailableProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Cellula:FreeMemoryAvailable", typeof(int)), CellulaConstants.FreeMemoryAvailableAddress);
            TotalMemoryAvailableProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Cellula:TotalMemoryExisting", typeof(int)), CellulaConstants.TotalMemoryAvailableAddress);
            TotalMeasurementsStoredProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Cellula:NumberOfMeasurementsStored", typeof(int)), CellulaConstants.NumberOfMeasurementsStoredAddress);
            TotalMeasurementsPerformedProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Cellula:TotalNumberOfMeasurementsPerformed", typeof(int)), CellulaConstants.TotalNumberMeasurementAddress);
            TotalWorkingTimeOfBatteryProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Cellula:TotalWorkingtimeOfBattery", typeof(int)), CellulaConstants.TotalWorkingTimeOfBatteryAddress);
            TotalWorkingTimeOfDeviceProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Cellula:TotalWorkingtimeOfDevice", typeof(int)), CellulaConstants.TotalWorkingTimeOfDeviceAddress);
            TotalNumberOfFullChargingCyclesProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Cellula:TotalNumberOfFullChargingCycles", typeof(int)), CellulaConstants.TotalNumberOfFullChargingCyclesAddress);

            SWApplicationVersionCellCountAndViabilityProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Cellula:CellCountAndViability", typeof(string)), CellulaConstants.SWApplicationVersionCellCountAndViabilityAddress);
            SWApplicationVersionCellCountProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Cellula:CellCount", typeof(string)), CellulaConstants.SWApplicationVersionCellCountAddress);
            SWAlgoVersionCellCountAndViabilityProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Cellula:CellCountAndViability", typeof(string)), CellulaConstants.SWAlgoVersionCellCountAndViabilityAddress);
            SWAlgoVersionCellCountProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Cellula:CellCount", typeof(string)), CellulaConstants.SWAlgoVersionCellCountAddress);

            // Exposed by the view model as FirmwareVersion.
            SWPlatformVersionProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Cellula:SoftwarePlattform", typeof(string)), CellulaConstants.SWPlatformVersionAddress);
        }

        /// <summary>
        /// Reads every property one after another, awaiting each request before sending the next,
        /// so at most one request is outstanding. The read order differs from the constructor order
        /// and does not depend on it. If a read throws or the token is cancelled, the properties
        /// already read keep their new values and the rest keep their old ones. The exception
        /// reaches the caller.
        /// </summary>
        public async Task InitializeDevice(CancellationToken cancellationToken)
        {
            // Each line fetches the raw value at the property's own address and hands it to the
            // property, which updates its CurrentValue.
            LastServiceDateProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, LastServiceDateProperty.PropertyAddress));
            NextServiceDateProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, NextServiceDateProperty.PropertyAddress));
            FreeMemoryAvailableProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, FreeMemoryAvailableProperty.PropertyAddress));
            TotalMemoryAvailableProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, TotalMemoryAvailableProperty.PropertyAddress));
            TotalMeasurementsPerformedProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, TotalMeasurementsPerformedProperty.PropertyAddress));
            TotalNumberOfFullChargingCyclesProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, TotalNumberOfFullChargingCyclesProperty.PropertyAddress));
            TotalMeasurementsStoredProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, TotalMeasurementsStoredProperty.PropertyAddress));
            TotalWorkingTimeOfBatteryProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, TotalWorkingTimeOfBatteryProperty.PropertyAddress));
            TotalWorkingTimeOfDeviceProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, TotalWorkingTimeOfDeviceProperty.PropertyAddress));
            SWApplicationVersionCellCountAndViabilityProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, SWApplicationVersionCellCountAndViabilityProperty.PropertyAddress));
            SWApplicationVersionCellCountProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, SWApplicationVersionCellCountProperty.PropertyAddress));
            SWAlgoVersionCellCountAndViabilityProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, SWAlgoVersionCellCountAndViabilityProperty.PropertyAddress));
            SWAlgoVersionCellCountProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, SWAlgoVersionCellCountProperty.PropertyAddress));
            // Platform version is read last, so a failure in any earlier read leaves the displayed
            // firmware version unchanged.
            SWPlatformVersionProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, SWPlatformVersionProperty.PropertyAddress));
        }
    }
}
