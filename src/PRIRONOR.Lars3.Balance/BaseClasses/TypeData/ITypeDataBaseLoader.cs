using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    /// <summary>
    /// Loads a type data set onto the balance, reporting its progress.
    /// </summary>
    public interface ITypeDataBaseLoader : INotifyPropertyChanged
    {
        int ProgressPercent { get; }

        Task Load(TypeDataSet typeDataSet, CancellationToken cancellationToken);
    }
}
