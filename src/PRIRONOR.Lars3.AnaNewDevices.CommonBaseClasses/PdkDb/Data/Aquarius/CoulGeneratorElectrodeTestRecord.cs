namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the generator electrode test of a coulometric titrator.
	/// </summary>
	public class CoulGeneratorElectrodeTestRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsCoulBoard coul_boardField;

		private EAquariusStatus communication_statusField;

		private EAquariusStatus signal_check_statusField;

		public string method_id
		{
			get
			{
				return method_idField;
			}
			set
			{
				method_idField = value;
			}
		}

		public EAquariusStatus overall_status
		{
			get
			{
				return overall_statusField;
			}
			set
			{
				overall_statusField = value;
			}
		}

		public System.DateTime finished_date_time
		{
			get
			{
				return finished_date_timeField;
			}
			set
			{
				finished_date_timeField = value;
			}
		}

		public LarsCoulBoard coul_board
		{
			get
			{
				return coul_boardField;
			}
			set
			{
				coul_boardField = value;
			}
		}

		public EAquariusStatus communication_status
		{
			get
			{
				return communication_statusField;
			}
			set
			{
				communication_statusField = value;
			}
		}

		public EAquariusStatus signal_check_status
		{
			get
			{
				return signal_check_statusField;
			}
			set
			{
				signal_check_statusField = value;
			}
		}
	}
}
