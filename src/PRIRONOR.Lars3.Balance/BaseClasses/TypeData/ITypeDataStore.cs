using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    /// <summary>
    /// The type data of all balance models: the models with their type data sets, and the
    /// elements the sets are made of.
    /// </summary>
    public interface ITypeDataStore
    {
        /// <summary>
        /// Reads the type data; the other members need it done once.
        /// </summary>
        void Initialize();

        IReadOnlyCollection<BalanceModel> BalanceModels { get; }

        /// <summary>
        /// The model with the given designation; throws when there is none.
        /// </summary>
        BalanceModel SearchModel(string designation);

        /// <summary>
        /// The element of the given type with the given number; throws when there is none.
        /// </summary>
        TypeDataElement GetTypeDataElement(TypeDataElementType type, string number);
    }
}
