namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor
{
    /// <summary>
    /// Commands the device understands; members carry no parameters, which are supplied by
    /// configuration files.
    /// </summary>
    public enum AquariusMethods
    {
        // Define all commands known by the software - without any parameters.
        SpHSDNone,

        /// <summary>
        /// Added members must match a command name the device knows.
        /// </summary>
        SANTiEVAFTSTIR
    }
}
