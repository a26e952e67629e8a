using System;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// The model of the connected laboratory balance as the core identified it (the device
    /// record of the loaded device); approved models are told by the model decomposer.
    /// </summary>
    public class BalanceInfo : IBalanceInfo, ISharedExtension
    {
        private readonly ICore _core;
        private readonly IBalanceModelDecomposer _modelDecomposer;

        public BalanceInfo(ICore core, IBalanceModelDecomposer modelDecomposer)
        {
            if (core == null) throw new ArgumentNullException(nameof(core));
            if (modelDecomposer == null) throw new ArgumentNullException(nameof(modelDecomposer));
            _core = core;
            _modelDecomposer = modelDecomposer;
        }

        public string ModelName => _core.Context?.DsmDevice?.ModelName;

        public bool IsApprovedModel => !string.IsNullOrEmpty(ModelName) && _modelDecomposer.IsApprovedModel(ModelName);
    }
}
