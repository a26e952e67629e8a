namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// The service tool used by a test.
	/// </summary>
	public class LarsServiceTool : GenericRecord
	{
		private EAquariusStatus connectionField;

		private string chip_idField;

		private string snrField;

		private string type_infoField;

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

		public string chip_id
		{
			get
			{
				return chip_idField;
			}
			set
			{
				chip_idField = value;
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

		public string type_info
		{
			get
			{
				return type_infoField;
			}
			set
			{
				type_infoField = value;
			}
		}
	}
}
