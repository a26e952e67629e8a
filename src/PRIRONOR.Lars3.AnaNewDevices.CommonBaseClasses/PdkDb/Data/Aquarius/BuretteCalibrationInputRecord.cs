namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// The calibration tools of a burette calibration: the reference burettes, the balance, the volume and
	/// the dDrive.
	/// </summary>
	public class BuretteCalibrationInputRecord : GenericRecord
	{
		private BuretteDataRecord Burette10MLDataRecordField;

		private BuretteDataRecord Burette5MLDataRecordField;

		private BuretteDataRecord Burette2MLDataRecordField;

		private BalanceRecord BalanceRecordField;

		private decfloat VolumeField;

		private string DDriveSerialNumberField;

		public BuretteDataRecord Burette10MLDataRecord
		{
			get
			{
				return Burette10MLDataRecordField;
			}
			set
			{
				Burette10MLDataRecordField = value;
			}
		}

		public BuretteDataRecord Burette5MLDataRecord
		{
			get
			{
				return Burette5MLDataRecordField;
			}
			set
			{
				Burette5MLDataRecordField = value;
			}
		}

		public BuretteDataRecord Burette2MLDataRecord
		{
			get
			{
				return Burette2MLDataRecordField;
			}
			set
			{
				Burette2MLDataRecordField = value;
			}
		}

		public BalanceRecord BalanceRecord
		{
			get
			{
				return BalanceRecordField;
			}
			set
			{
				BalanceRecordField = value;
			}
		}

		public decfloat Volume
		{
			get
			{
				return VolumeField;
			}
			set
			{
				VolumeField = value;
			}
		}

		public string DDriveSerialNumber
		{
			get
			{
				return DDriveSerialNumberField;
			}
			set
			{
				DDriveSerialNumberField = value;
			}
		}
	}
}
