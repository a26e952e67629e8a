/*
 * Holds a set of polarized sensing adjustment values: an offset and a gain for the ipol and upol
 * DAC outputs and for ADC channels 0 and 1. Offsets are longs and gains are decfloat, and each
 * property stores whatever it is given.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius
{
	public class PolarizedDSensAdjustmentValues : GenericRecord
	{
		/// <summary>
		/// Each offset is declared next to the gain for the same output or channel, for example
		/// dac_adj_offset_ipol with dac_adj_gain_ipol_v.
		/// </summary>
		private long dac_adj_offset_ipolField;

		private decfloat dac_adj_gain_ipol_vField;

		private long dac_adj_offset_upolField;

		private decfloat dac_adj_gain_upol_vField;

		/// <summary>
		/// ADC values are kept per channel (ch0 and ch1), while the DAC values are kept per ipol
		/// and upol.
		/// </summary>
		private long adc_offset_ch0Field;

		private decfloat adc_gain_ch0Field;

		private long adc_offset_ch1Field;

		private decfloat adc_gain_ch1Field;

		public long dac_adj_offset_ipol
		{
			get
			{
				return dac_adj_offset_ipolField;
			}
			set
			{
				dac_adj_offset_ipolField = value;
			}
		}

		public decfloat dac_adj_gain_ipol_v
		{
			get
			{
				return dac_adj_gain_ipol_vField;
			}
			set
			{
				dac_adj_gain_ipol_vField = value;
			}
		}

		public long dac_adj_offset_upol
		{
			get
			{
				return dac_adj_offset_upolField;
			}
			set
			{
				dac_adj_offset_upolField = value;
			}
		}

		public decfloat dac_adj_gain_upol_v
		{
			get
			{
				return dac_adj_gain_upol_vField;
			}
			set
			{
				dac_adj_gain_upol_vField = value;
			}
		}

		public long adc_offset_ch0
		{
			get
			{
				return adc_offset_ch0Field;
			}
			set
			{
				adc_offset_ch0Field = value;
			}
		}

		public decfloat adc_gain_ch0
		{
			get
			{
				return adc_gain_ch0Field;
			}
			set
			{
				adc_gain_ch0Field = value;
			}
		}

		public long adc_offset_ch1
		{
			get
			{
				return adc_offset_ch1Field;
			}
			set
			{
				adc_offset_ch1Field = value;
			}
		}

		public decfloat adc_gain_ch1
		{
			get
			{
				return adc_gain_ch1Field;
			}
			set
			{
				adc_gain_ch1Field = value;
			}
		}
	}
}
