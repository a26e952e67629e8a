/*
 * Exposes a read-only array of chart sections for output records.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Osmanthus
{
    public interface IOutputRecordWithCharts
    {
        ChartSectionRecord[] chart_section_list { get; }
    }
}
