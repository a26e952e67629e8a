namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx
{
  /// <summary>
  /// The model designations of the AX, MX and UMX balances (e.g. AX205), which the Tigris rules (a
  /// model beginning with X) do not take: their weighing bridge and terminal carry the model
  /// designation of the balance, under which their type data are kept. Approval is decided by the
  /// suffix, as for the Tigris balances.
  /// </summary>
  public class ModelDecomposer : TigrisBalances.ModelDecomposer
  {
    public ModelDecomposer(ICore core) : base(core)
    {
    }

    public override string GetBridgeModelByBalanceModel(string systemModel)
    {
      return systemModel;
    }

    public override string GetTerminalModelByBalanceModel(string systemModel)
    {
      return systemModel;
    }
  }
}
