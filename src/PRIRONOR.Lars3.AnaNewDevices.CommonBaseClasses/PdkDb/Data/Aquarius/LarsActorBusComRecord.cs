namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the actor bus communication test of the titrator.
	/// </summary>
	public class LarsActorBusComRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsMainResultActorBusCom[] sequence_main_resultField;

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

		public LarsMainResultActorBusCom[] sequence_main_result
		{
			get
			{
				return sequence_main_resultField;
			}
			set
			{
				sequence_main_resultField = value;
			}
		}
	}
}
