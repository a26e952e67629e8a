namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability
{
    /// <summary>
    /// Which weight a repeatability weighing is of: a test or pre-test weighing of the series
    /// tests, or the A, B and C (second A) readings of the ABA tests.
    /// </summary>
    public enum MeasurementType
    {
        None,
        Test,
        Pretest,
        A,
        B,
        C,
        CLast,
        Apretest,
        Bpretest,
        Cpretest,
        CpretestLast
    }
}
