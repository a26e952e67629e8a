namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb
{
    /// <summary>
    /// A record of the PDK database: the unit of data the instrument imports (e.g. test settings in
    /// import.xml) and exports (test results). Records are collected in <see cref="pdkdb.resources"/>.
    /// </summary>
    public interface IGenericRecord
    {
    }
}
