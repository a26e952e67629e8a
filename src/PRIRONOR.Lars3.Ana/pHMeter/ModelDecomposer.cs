/*
 * Treats every model as not approved: IsApprovedModel returns false for any input, null included.
 */
namespace PRIRONOR.Lars3.Ana.pHMeter
{
    // ReSharper disable once RedundantNameQualifier
    public class ModelDecomposer : PRIRONOR.Lars3.Balance.IBalanceModelDecomposer
    {
       public bool IsApprovedModel(string systemModel)
        {
            return false;
        }
    }
}
