namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the internal stirrer test: the direction and the three speeds.
	/// </summary>
	public class LarsIntStirrerRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private bool usage_of_solventField;

		private EAquariusStatus direction_anti_clockwiseField;

		private EAquariusStatus speed_1Field;

		private EAquariusStatus speed_30Field;

		private EAquariusStatus speed_100Field;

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

		public bool usage_of_solvent
		{
			get
			{
				return usage_of_solventField;
			}
			set
			{
				usage_of_solventField = value;
			}
		}

		public EAquariusStatus direction_anti_clockwise
		{
			get
			{
				return direction_anti_clockwiseField;
			}
			set
			{
				direction_anti_clockwiseField = value;
			}
		}

		public EAquariusStatus speed_1
		{
			get
			{
				return speed_1Field;
			}
			set
			{
				speed_1Field = value;
			}
		}

		public EAquariusStatus speed_30
		{
			get
			{
				return speed_30Field;
			}
			set
			{
				speed_30Field = value;
			}
		}

		public EAquariusStatus speed_100
		{
			get
			{
				return speed_100Field;
			}
			set
			{
				speed_100Field = value;
			}
		}
	}
}
