namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// The digital multimeter used by a test or calibration.
	/// </summary>
	public class LarsDvm : GenericRecord
	{
		private EAquariusStatus connectionField;

		private string snrField;

		private string modelField;

		private string infoField;

		public EAquariusStatus connection
		{
			get
			{
				return connectionField;
			}
			set
			{
				connectionField = value;
			}
		}

		public string snr
		{
			get
			{
				return snrField;
			}
			set
			{
				snrField = value;
			}
		}

		public string model
		{
			get
			{
				return modelField;
			}
			set
			{
				modelField = value;
			}
		}

		public string info
		{
			get
			{
				return infoField;
			}
			set
			{
				infoField = value;
			}
		}
	}
}
