namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the generator interface adjustment: one result per generator current.
	/// </summary>
	public class LarsCoulGeneratorAdjustmentResultRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsCoulBoard coul_boardField;

		private LarsDvm dvmField;

		private LarsTitrator titratorField;

		private LarsServiceTool service_toolField;

		private decfloat temperature1Field;

		private ECommonUnit temperature1_unitField;

		private decfloat temperature2Field;

		private ECommonUnit temperature2_unitField;

		private LarsCoulGeneratorAdjustmentLimitsRecord limitsField;

		private LarsCoulGeneratorAdjustmentResults[] adjustment_resultsField;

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

		public LarsDvm dvm
		{
			get
			{
				return dvmField;
			}
			set
			{
				dvmField = value;
			}
		}

		public LarsTitrator titrator
		{
			get
			{
				return titratorField;
			}
			set
			{
				titratorField = value;
			}
		}

		public LarsServiceTool service_tool
		{
			get
			{
				return service_toolField;
			}
			set
			{
				service_toolField = value;
			}
		}

		public decfloat temperature1
		{
			get
			{
				return temperature1Field;
			}
			set
			{
				temperature1Field = value;
			}
		}

		public ECommonUnit temperature1_unit
		{
			get
			{
				return temperature1_unitField;
			}
			set
			{
				temperature1_unitField = value;
			}
		}

		public decfloat temperature2
		{
			get
			{
				return temperature2Field;
			}
			set
			{
				temperature2Field = value;
			}
		}

		public ECommonUnit temperature2_unit
		{
			get
			{
				return temperature2_unitField;
			}
			set
			{
				temperature2_unitField = value;
			}
		}

		public LarsCoulGeneratorAdjustmentLimitsRecord limits
		{
			get
			{
				return limitsField;
			}
			set
			{
				limitsField = value;
			}
		}

		public LarsCoulGeneratorAdjustmentResults[] adjustment_results
		{
			get
			{
				return adjustment_resultsField;
			}
			set
			{
				adjustment_resultsField = value;
			}
		}
	}
}
