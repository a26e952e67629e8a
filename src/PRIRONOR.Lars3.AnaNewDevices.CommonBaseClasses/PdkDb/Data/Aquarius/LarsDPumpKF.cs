namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Identity of a dPump (Karl Fischer pump) in a result record.
	/// </summary>
	public class LarsDPumpKF : GenericRecord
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
