namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Osmanthus
{
    /// <summary>
    /// One chart section of an output record (see <see cref="IOutputRecordWithCharts"/>), named by
    /// its title.
    /// </summary>
    public class ChartSectionRecord : GenericRecord
    {
        private string titleField;

        public string title
        {
            get
            {
                return titleField;
            }
            set
            {
                titleField = value;
            }
        }
    }
}
