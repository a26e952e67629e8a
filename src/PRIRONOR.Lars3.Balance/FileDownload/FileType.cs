namespace PRIRONOR.Lars3.Balance.FileDownload
{
    /// <summary>
    /// The kinds of file that can be downloaded to the balance.
    /// </summary>
    public enum FileType
    {
        AnalogPcbDataFile,
        BridgeAudit,
        CellDataFile,
        ChargeData,
        DeviceConfigurationFile,
        UsageStatistics
    }
}
