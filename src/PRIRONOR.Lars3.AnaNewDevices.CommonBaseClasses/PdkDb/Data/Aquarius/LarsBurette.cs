namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Identity of a burette in a result record: its chip, serial number, volume and ports.
	/// </summary>
	public class LarsBurette : GenericRecord
	{
		private string actor_busField;

		private EAquariusStatus connectionField;

		private string chip_idField;

		private string snrField;

		private bool reference_buretteField;

		private decfloat volumeField;

		private ECommonUnit volume_unitField;

		private int number_of_portsField;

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

		public bool reference_burette
		{
			get
			{
				return reference_buretteField;
			}
			set
			{
				reference_buretteField = value;
			}
		}

		public decfloat volume
		{
			get
			{
				return volumeField;
			}
			set
			{
				volumeField = value;
			}
		}

		public ECommonUnit volume_unit
		{
			get
			{
				return volume_unitField;
			}
			set
			{
				volume_unitField = value;
			}
		}

		public int number_of_ports
		{
			get
			{
				return number_of_portsField;
			}
			set
			{
				number_of_portsField = value;
			}
		}
	}
}
