namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Adjustment.Sensitivity.ExternalUser
{
    /// <summary>
    /// The first argument of the analyzer's XP0603 sensitivity adjustment: which weight it adjusts
    /// with. The standard adjustment sends the weight alone; the user adjustment says that the
    /// weight is the externally defined one and sends it after this code.
    /// </summary>
    public static class SensitivityAdjustmentWeight
    {
        public const int ExternallyDefined = 1;
    }
}
