/*
 * Balance model decomposer for the pump module; it reports no system model as approved, whatever
 * string it gets.
 */
using Balance = PRIRONOR.Lars3.Balance;
using System.Runtime.CompilerServices;

namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule
{
    public class ModelDecomposer : Balance.IBalanceModelDecomposer, ISharedExtension
    {
        public bool IsApprovedModel(string systemModel)
        {
            return false;
        }
    }
}
