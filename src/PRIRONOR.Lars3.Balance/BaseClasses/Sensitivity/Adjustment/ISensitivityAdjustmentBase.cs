using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment
{
    /// <summary>
    /// A sensitivity adjustment; State follows its steps while Execute runs.
    /// </summary>
    public interface ISensitivityAdjustmentBase : INotifyPropertyChanged
    {
        SensitivityAdjustmentState State { get; }

        ExecutorResult Result { get; }

        /// <summary>
        /// The deviation from the expected value the balance reported, or empty.
        /// </summary>
        string ResultString { get; }

        Weight ReferenceWeight { get; set; }

        bool HasResult { get; }

        bool ShowMeasurements { get; }

        EErrorType ErrorType();

        Task EnsureModeAsync(CancellationToken cancellationToken);

        Task Execute(CancellationToken cancellationToken);
    }
}
