namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Identity of the coulometer board (generator interface) in a result record.
	/// </summary>
	public class LarsCoulBoard : GenericRecord
	{
		private string actor_busField;

		private EAquariusStatus connectionField;

		private string chip_idField;

		private string snrField;

		private string board_snrField;

		private string board_revField;

		private string sw_versionField;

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

		public string board_snr
		{
			get
			{
				return board_snrField;
			}
			set
			{
				board_snrField = value;
			}
		}

		public string board_rev
		{
			get
			{
				return board_revField;
			}
			set
			{
				board_revField = value;
			}
		}

		public string sw_version
		{
			get
			{
				return sw_versionField;
			}
			set
			{
				sw_versionField = value;
			}
		}
	}
}
