namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.HomeActivity
{
	using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
	using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;

	/// <summary>
	/// Single string device property used for the status and statistics
	/// </summary>
	public class StatSingleStringDeviceProperty : SingleStringDeviceProperty
	{
		/// <summary>
		/// Passes null and 1 as the remaining base arguments; the single-string handling itself
		/// comes from the base class.
		/// </summary>
		public StatSingleStringDeviceProperty(DeviceBaseProperty property, string propertyAddress)
			: base(property, propertyAddress, null, 1)
		{           
		}
    }
}
