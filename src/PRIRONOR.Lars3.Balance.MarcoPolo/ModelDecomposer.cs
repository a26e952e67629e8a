/*
 * Decides whether a system model is approved by scanning its type data for an XP0335 command, and
 * caches the answer for the last model asked about. A repeated call with the same model returns
 * the cached value without touching the type data store, while a new model reinitialises the store
 * before the search.
 */
using System;
using System.Linq;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;

namespace PRIRONOR.Lars3.Balance.MarcoPolo
{
    public class ModelDecomposer : IBalanceModelDecomposer, ISharedExtension
    {
        private readonly ITypeDataStore _typeDataStore;
        private string _systemModel;
        private bool _isApprovedModel;

        public ModelDecomposer(ITypeDataStore typeDataStore)
        {
            _typeDataStore = typeDataStore;
        }

        public bool IsApprovedModel(string systemModel)
        {
            if (string.IsNullOrEmpty(systemModel))
            {
                throw new ArgumentNullException();
            }

            if (systemModel == _systemModel)
            {
                return _isApprovedModel;
            }
            // The model is recorded before the lookup, so if the search below fails, later calls
            // for the same model return the cached false without retrying.
            _systemModel = systemModel;
            _isApprovedModel = false;

            _typeDataStore.Initialize();

            BalanceModel model;
            try
            {
                model = _typeDataStore.SearchModel(systemModel);
            }
            catch (Exception)
            {
                return false;
            }

            // As in AreAdjustmentsSelectable, the last set that has the command decides. Only
            // "XP0335 0" means not approved, and a model with no such command is not approved.
            foreach (TypeDataSet typeDataSet in model.AllTypeDataSets.Reverse())
            {
                var xp0335 = _typeDataStore.GetTypeDataElement(TypeDataElementType.Weighing, typeDataSet.Tdnr.Parts[4]).Commands.FirstOrDefault(c => c.StartsWith("XP0335"));
                if (xp0335 != null)
                {
                    _isApprovedModel = xp0335 != "XP0335 0";
                    return _isApprovedModel;
                }
            }

            return false;
        }        
    }
}
