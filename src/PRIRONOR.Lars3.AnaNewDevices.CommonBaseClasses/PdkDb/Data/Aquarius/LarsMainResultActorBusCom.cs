namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of one actor found on the actor bus.
	/// </summary>
	public class LarsMainResultActorBusCom : GenericRecord
	{
		private string actor_busField;

		private EAquariusStatus detectionField;

		private EAquariusStatus communicationField;

		private string chip_idField;

		private string snrField;

		private string actor_typeField;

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

		public EAquariusStatus detection
		{
			get
			{
				return detectionField;
			}
			set
			{
				detectionField = value;
			}
		}

		public EAquariusStatus communication
		{
			get
			{
				return communicationField;
			}
			set
			{
				communicationField = value;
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

		public string actor_type
		{
			get
			{
				return actor_typeField;
			}
			set
			{
				actor_typeField = value;
			}
		}
	}
}
