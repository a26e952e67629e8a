namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb
{
    /// <summary>
    /// Content of a PDK database file (pdk-db): the records it holds, in file order.
    /// </summary>
    public class pdkdb
    {
        /// <summary>
        /// Gets or sets the records (<see cref="GenericRecord"/> instances).
        /// </summary>
        public object[] resources { get; set; }
    }
}
