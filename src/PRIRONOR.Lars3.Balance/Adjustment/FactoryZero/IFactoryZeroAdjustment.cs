using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.Adjustment.FactoryZero
{
    /// <summary>
    /// The factory zero adjustment of a balance; State follows its steps while Execute runs.
    /// </summary>
    public interface IFactoryZeroAdjustment : INotifyPropertyChanged
    {
        FactoryZeroAdjustmentState State { get; }

        ExecutorResult Result { get; }

        EErrorType ErrorType();

        /// <summary>
        /// Brings the balance into the mode the adjustment needs.
        /// </summary>
        Task EnsureModeAsync(CancellationToken cancellationToken);

        Task Execute(CancellationToken cancellationToken);
    }
}
