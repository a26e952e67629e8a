namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.HomeActivity
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;

	/// <summary>
	/// Holds the service dates and the store-results setting read from the device; each field pairs
	/// a resource key for its label with a device address.
	/// </summary>
	public class StatusAndStatistics
	{
		private readonly IDeviceCommunication _deviceCommunication;

		public StatSingleStringDeviceProperty LastServiceDateProperty;
		public StatSingleStringDeviceProperty NextServiceDateProperty;
		public StatSingleStringDeviceProperty StoreResultsOnOffProperty;

		public StatusAndStatistics(IDeviceCommunication deviceCommunication)
		{
			if (deviceCommunication == null) throw new ArgumentNullException(nameof(deviceCommunication));
			_deviceCommunication = deviceCommunication;

			LastServiceDateProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Balance:LastServiceDate", typeof(DateTime), "ToShortDateString"), NineFocusConstants.LastServiceDatePropertyAddress);
			NextServiceDateProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("Balance:NextServiceDate", typeof(DateTime)), NineFocusConstants.NextServiceDatePropertyAddress);
			StoreResultsOnOffProperty = new StatSingleStringDeviceProperty(new StatDeviceProperty("NineFocus:StoreResultsOnOffTitle", typeof(bool)), NineFocusConstants.StoreResultOnOffPropertyAddress);
		}

		/// <summary>
		/// Reads every property one at a time, each awaited before the next request.
		/// </summary>
		public async Task InitializeDevice(CancellationToken cancellationToken)
		{
			LastServiceDateProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, LastServiceDateProperty.PropertyAddress));
			NextServiceDateProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, NextServiceDateProperty.PropertyAddress));
			StoreResultsOnOffProperty.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, StoreResultsOnOffProperty.PropertyAddress));
		}
	}
}
