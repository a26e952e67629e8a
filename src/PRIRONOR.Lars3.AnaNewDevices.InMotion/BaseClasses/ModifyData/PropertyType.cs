namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.ModifyData
{
    /// <summary>
    /// The instrument property a modify-data step writes.
    /// </summary>
    public enum PropertyType
    {
        SerialNumber
    }
}
