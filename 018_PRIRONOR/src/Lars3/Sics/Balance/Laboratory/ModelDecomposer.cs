using System;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// Reads the model designations of the laboratory balances.
    /// </summary>
    public class ModelDecomposer : IBalanceModelDecomposer, ISharedExtension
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
    }
}
