namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// How often an application of the balance was activated.
    /// </summary>
    public class ApplicationActivationCounter
    {
        public BalanceApplication Application { get; set; }

        public int Activations { get; set; }
    }
}
