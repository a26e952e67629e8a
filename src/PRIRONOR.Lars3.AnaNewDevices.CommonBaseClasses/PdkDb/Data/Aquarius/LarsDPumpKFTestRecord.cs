namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the fill and drain test of a dPump.
	/// </summary>
	public class LarsDPumpKFTestRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsDPumpKF dpumpkfField;

		private EAquariusStatus pumpField;

		private EAquariusStatus drainField;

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

		public LarsDPumpKF dpumpkf
		{
			get
			{
				return dpumpkfField;
			}
			set
			{
				dpumpkfField = value;
			}
		}

		public EAquariusStatus pump
		{
			get
			{
				return pumpField;
			}
			set
			{
				pumpField = value;
			}
		}

		public EAquariusStatus drain
		{
			get
			{
				return drainField;
			}
			set
			{
				drainField = value;
			}
		}
	}
}
