namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// Splits the model designation of a modular balance into its bridge and terminal models.
    /// </summary>
    public interface IModularBalanceModelDecomposer : IBalanceModelDecomposer
    {
        string GetBridgeModelByBalanceModel(string systemModel);

        string GetTerminalModelByBalanceModel(string systemModel);
    }
}
