namespace PRIRONOR.Lars3.Balance.DaVinci.MCP
{
    /// <summary>
    /// State of the MCP sample changer driven by McpDeviceCtrl.
    /// </summary>
    public enum McpDeviceCtrlState
    {
        Ready,
        Running,
        Error
    }
}
