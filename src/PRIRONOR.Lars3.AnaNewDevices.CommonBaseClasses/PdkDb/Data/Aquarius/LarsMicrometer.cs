namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Identity of the micrometer used by a test: its connection status, serial number and info
	/// text (model).
	/// </summary>
	public class LarsMicrometer : GenericRecord
	{
		private EAquariusStatus connectionField;

		private string snrField;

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
