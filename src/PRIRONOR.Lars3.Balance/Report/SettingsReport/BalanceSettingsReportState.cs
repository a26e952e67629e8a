namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// The step the weighing settings report is at.
    /// </summary>
    public enum BalanceSettingsReportState
    {
        AsFoundReportLoadSuspended,
        AsFoundReportOk,
        AsLeftFileLoaded,
        AsLeftReportOk,
        AwaitingAsFoundFile,
        AwaitingAsLeftFile,
        DeviceNotInDsm,
        DsmDeviceNotFound,
        EditAsFound,
        EditAsLeft,
        EditFinalAsLeft,
        EditModeNew,
        ExportFailed,
        ExportingReport,
        Finished,
        Initializing,
        ModeResume,
        NoRights,
        Ready,
        ReadyToFinish,
        ReportSaved,
        UserHasNoRights
    }
}
