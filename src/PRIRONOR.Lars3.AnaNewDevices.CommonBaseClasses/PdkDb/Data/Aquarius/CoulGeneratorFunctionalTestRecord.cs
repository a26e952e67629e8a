namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Result of the generator electrode (interface) functional test of a coulometric titrator.
	/// </summary>
	public class CoulGeneratorFunctionalTestRecord : GenericRecord, IAquariusResult
	{
		private string method_idField;

		private EAquariusStatus overall_statusField;

		private System.DateTime finished_date_timeField;

		private LarsCoulBoard coul_boardField;

		private LarsTitrator titratorField;

		private LarsServiceTool service_toolField;

		private decfloat impedanceField;

		private ECommonUnit impedance_unitField;

		private decfloat internal_generator_voltageField;

		private ECommonUnit internal_generator_voltage_unitField;

		private decfloat internal_supply_voltageField;

		private ECommonUnit internal_supply_voltage_unitField;

		private EAquariusStatus communication_statusField;

		private EAquariusStatus signal_check_statusField;

		private decfloat communication_test_durationField;

		private ECommonUnit communication_test_duration_unitField;

		private decfloat signal_check_test_durationField;

		private ECommonUnit signal_check_test_duration_unitField;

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

		public decfloat impedance
		{
			get
			{
				return impedanceField;
			}
			set
			{
				impedanceField = value;
			}
		}

		public ECommonUnit impedance_unit
		{
			get
			{
				return impedance_unitField;
			}
			set
			{
				impedance_unitField = value;
			}
		}

		public decfloat internal_generator_voltage
		{
			get
			{
				return internal_generator_voltageField;
			}
			set
			{
				internal_generator_voltageField = value;
			}
		}

		public ECommonUnit internal_generator_voltage_unit
		{
			get
			{
				return internal_generator_voltage_unitField;
			}
			set
			{
				internal_generator_voltage_unitField = value;
			}
		}

		public decfloat internal_supply_voltage
		{
			get
			{
				return internal_supply_voltageField;
			}
			set
			{
				internal_supply_voltageField = value;
			}
		}

		public ECommonUnit internal_supply_voltage_unit
		{
			get
			{
				return internal_supply_voltage_unitField;
			}
			set
			{
				internal_supply_voltage_unitField = value;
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

		public decfloat communication_test_duration
		{
			get
			{
				return communication_test_durationField;
			}
			set
			{
				communication_test_durationField = value;
			}
		}

		public ECommonUnit communication_test_duration_unit
		{
			get
			{
				return communication_test_duration_unitField;
			}
			set
			{
				communication_test_duration_unitField = value;
			}
		}

		public decfloat signal_check_test_duration
		{
			get
			{
				return signal_check_test_durationField;
			}
			set
			{
				signal_check_test_durationField = value;
			}
		}

		public ECommonUnit signal_check_test_duration_unit
		{
			get
			{
				return signal_check_test_duration_unitField;
			}
			set
			{
				signal_check_test_duration_unitField = value;
			}
		}
	}
}
