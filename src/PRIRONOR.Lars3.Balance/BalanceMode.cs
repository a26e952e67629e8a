namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// The operating mode a balance is in or is switched to.
    /// </summary>
    public enum BalanceMode
    {
        Calibration,
        DosingMode,
        ExpertUser,
        ExternalUser,
        InTennsMode,
        Locked,
        Manual,
        Normal,
        NormalMode,
        OperatingMode,
        PhysicalCalibration,
        Remote,
        Repetition,
        Sensitivity,
        Service,
        // The balance reports its service mode under either name (XP0600 1).
        ServiceMode = Service,
        Sics,
        Stand_By,
        StepMode,
        User,
        Weigh,
        Weighing,
        WeighingMode
    }
}
