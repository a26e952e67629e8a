/*
 * Read-only status and statistics property, built from a name key with empty values for the other
 * two base strings and writing disabled. The type defaults to string, and only the three-argument
 * constructor sets a format.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.HomeActivity
{
	using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
	using System;

	/// <summary>
	/// Read-only device property used for the status and statistics
	/// </summary>
	public class StatDeviceProperty : DeviceBaseProperty
	{
		/// <summary>
		/// Set only by the three-argument constructor; the other two leave it null.
		/// </summary>
		public string PropertyFormat { get; }

		public StatDeviceProperty(string propertyNameKey)
			: base(propertyNameKey, string.Empty, string.Empty, typeof(string), isWritable: false)
		{

		}
		public StatDeviceProperty(string propertyNameKey, Type propertyType)
			: base(propertyNameKey, string.Empty, string.Empty, propertyType, isWritable: false)
		{

		}
		public StatDeviceProperty(string propertyNameKey, Type propertyType, string propertyFormat)
			: base(propertyNameKey, string.Empty, string.Empty, propertyType, isWritable: false)
		{
			PropertyFormat = propertyFormat;
		}
	}
}
