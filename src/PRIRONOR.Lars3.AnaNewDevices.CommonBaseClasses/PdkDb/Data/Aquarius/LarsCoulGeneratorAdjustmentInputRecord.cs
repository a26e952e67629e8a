namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	/// <summary>
	/// Settings of the generator interface adjustment: the board, the multimeter and the currents to adjust.
	/// </summary>
	public class LarsCoulGeneratorAdjustmentInputRecord : GenericRecord
	{
		private string coul_board_snrField;

		private string dvm_snrField;

		private LarsCoulGeneratorAdjustmentInputParameter[] adjustment_parametersField;

		public string coul_board_snr
		{
			get
			{
				return coul_board_snrField;
			}
			set
			{
				coul_board_snrField = value;
			}
		}

		public string dvm_snr
		{
			get
			{
				return dvm_snrField;
			}
			set
			{
				dvm_snrField = value;
			}
		}

		public LarsCoulGeneratorAdjustmentInputParameter[] adjustment_parameters
		{
			get
			{
				return adjustment_parametersField;
			}
			set
			{
				adjustment_parametersField = value;
			}
		}
	}
}
