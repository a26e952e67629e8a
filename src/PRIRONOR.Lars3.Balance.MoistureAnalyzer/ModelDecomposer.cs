using System;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    /// <summary>
    /// Model designations of the moisture analyzers. The analyzer is its own bridge (its I14
    /// component is the "Moisture Analyzer") and, where it has one, its terminal carries the same
    /// designation, so both are the system model.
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
