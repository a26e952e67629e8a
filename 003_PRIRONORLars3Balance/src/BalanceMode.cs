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
        ServiceMode,
        Sics,
        Stand_By,
        StepMode,
        User,
        Weigh,
        Weighing,
        WeighingMode
    }
}
