using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment
{
    /// <summary>
    /// The standard adjustment of a balance with the given reference weight; State follows its
    /// steps while Execute runs.
    /// </summary>
    public interface IStandardAdjustment : INotifyPropertyChanged
    {
        Weight ReferenceWeight { get; set; }

        StandardAdjustmentState State { get; }

        ExecutorResult Result { get; }

        EErrorType ErrorType();

        Task Execute(CancellationToken cancellationToken);
    }
}
