namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// What the weighing settings report shows.
    /// </summary>
    public enum ReportMode
    {
        AsFound,
        AsFoundAndAsLeft,
        AsFoundOnly,
        AsLeft,
        AsLeftOnly,
        ModeNew,
        ModeNone,
        ModeResume,
        ResultsOnly,
        ResultsWithAsFoundValues,
        SaveDone
    }
}
