namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// The applications of a balance, by the number the balance reports them with.
    /// </summary>
    public enum BalanceApplication
    {
        Weighing = 0,
        Statistics = 1,
        Formulation = 2,
        PieceCounting = 3,
        PercentWeighing = 4,
        Density = 5,
        DifferentialWeighing = 6,
        PipetteCheck = 7,
        DynamicWeighing = 8,
        Totaling = 9,
        Checkweighing = 10
    }
}
