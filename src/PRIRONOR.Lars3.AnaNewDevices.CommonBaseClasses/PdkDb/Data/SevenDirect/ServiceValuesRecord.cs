namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.SevenDirect
{
    /// <summary>
    /// One certified value of a test equipment (e.g. a resistor of a calibration kit): its
    /// designation, the nominal and the certified value and the unit both are given in.
    /// </summary>
    public class ServiceValuesRecord : GenericRecord
    {
        private string resistor_designationField;

        private decfloat nominal_valueField;

        private decfloat certified_valueField;

        private EServiceResistorUnit unitField;

        public string resistor_designation
        {
            get
            {
                return resistor_designationField;
            }
            set
            {
                resistor_designationField = value;
            }
        }

        public decfloat nominal_value
        {
            get
            {
                return nominal_valueField;
            }
            set
            {
                nominal_valueField = value;
            }
        }

        public decfloat certified_value
        {
            get
            {
                return certified_valueField;
            }
            set
            {
                certified_valueField = value;
            }
        }

        public EServiceResistorUnit unit
        {
            get
            {
                return unitField;
            }
            set
            {
                unitField = value;
            }
        }
    }
}
