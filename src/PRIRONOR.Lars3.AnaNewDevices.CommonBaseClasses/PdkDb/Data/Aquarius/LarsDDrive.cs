namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Identity of a dDrive in a result record: the actor bus it is attached to, the connection
	/// status, its chip id and serial number.
	/// </summary>
	public class LarsDDrive : GenericRecord
	{
		private string actor_busField;

		private EAquariusStatus connectionField;

		private string chip_idField;

		private string snrField;

		public string actor_bus
		{
			get
			{
				return actor_busField;
			}
			set
			{
				actor_busField = value;
			}
		}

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
	}
}
