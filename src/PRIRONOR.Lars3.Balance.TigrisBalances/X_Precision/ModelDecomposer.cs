
/*
 * Model decomposer whose bridge model is the balance model string itself, returned unchanged,
 * including null.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.X_Precision
{
  public class ModelDecomposer : TigrisBalances.ModelDecomposer
  {
    public ModelDecomposer(ICore core):base (core)
    {
    }

    public override string GetBridgeModelByBalanceModel(string systemModel)
    {
      return systemModel;
    }
  }
}
