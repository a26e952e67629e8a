using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;

namespace PRIRONOR.Lars3.Balance.TypeData
{
    /// <summary>
    /// The type data loader of a balance family, as its type data activity takes it.
    /// </summary>
    public interface ITypeDataLoader : ITypeDataBaseLoader
    {
    }
}
