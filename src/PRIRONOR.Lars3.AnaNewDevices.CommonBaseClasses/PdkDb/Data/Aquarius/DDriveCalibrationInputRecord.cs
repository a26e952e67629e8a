namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// The calibration tools of a dDrive calibration: the micrometer and its adaptor.
	/// </summary>
	public class DDriveCalibrationInputRecord : GenericRecord
	{
		private MicrometerDataRecord MicrometerDataRecordField;

		private MicrometerAdaptorDataRecord MicrometerAdaptorDataRecordField;

		public MicrometerDataRecord MicrometerDataRecord
		{
			get
			{
				return MicrometerDataRecordField;
			}
			set
			{
				MicrometerDataRecordField = value;
			}
		}

		public MicrometerAdaptorDataRecord MicrometerAdaptorDataRecord
		{
			get
			{
				return MicrometerAdaptorDataRecordField;
			}
			set
			{
				MicrometerAdaptorDataRecordField = value;
			}
		}
	}
}
