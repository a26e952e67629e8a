namespace PRIRONOR.Lars3.Balance.DaVinci.MCP.Test.LiftingLever
{
    /// <summary>
    /// Steps of the lifting lever test.
    /// </summary>
    public enum LiftingLeverState
    {
        RemoveCover,
        TestLiftingLeverWeighingPos,
        TestLiftingLeverPipettingPos,
        MountCover,
        Running,
        Error
    }
}
