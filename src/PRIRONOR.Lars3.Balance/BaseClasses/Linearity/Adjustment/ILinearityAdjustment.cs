using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment
{
    /// <summary>
    /// A linearity adjustment of the balance with one of the linearity methods; State follows its
    /// steps while Execute runs.
    /// </summary>
    public interface ILinearityAdjustment : INotifyPropertyChanged
    {
        LinearityState State { get; }

        ExecutorResult ExecutorResult { get; }

        /// <summary>
        /// The test weight the balance asks for, zero when none has been detected.
        /// </summary>
        Weight TestWeight { get; }

        Task Execute(LinearityMethod linearityMethod, CancellationToken cancellationToken);
    }
}
