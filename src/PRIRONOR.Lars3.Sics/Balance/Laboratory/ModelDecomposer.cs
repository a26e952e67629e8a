using System;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// Reads the model designations of the laboratory balances. Their weighing bridge and terminal
    /// carry the model designation of the balance, under which their type data are kept.
    /// </summary>
    public class ModelDecomposer : IModularBalanceModelDecomposer, ISharedExtension
    {
        /// <summary>
        /// Approved models are those whose name ends in /A or /M.
        /// </summary>
        public bool IsApprovedModel(string systemModel)
        {
            if (string.IsNullOrEmpty(systemModel))
            {
                throw new ArgumentNullException(nameof(systemModel));
            }

            return systemModel.EndsWith("/A") || systemModel.EndsWith("/M");
        }

        public string GetBridgeModelByBalanceModel(string systemModel)
        {
            return systemModel;
        }

        public string GetTerminalModelByBalanceModel(string systemModel)
        {
            return systemModel;
        }
    }
}
