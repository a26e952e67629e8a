namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// What is known about the connected balance once it has been read.
    /// </summary>
    public interface IBalanceInfo
    {
        string ModelName { get; }

        bool IsApprovedModel { get; }
    }
}
