using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Standard
{
    /// <summary>
    /// The settings of a standard adjustment the user confirms before it runs.
    /// </summary>
    public interface IStandardAdjustmentBaseSettings : INotifyPropertyChanged
    {
        Weight ConventionalWeight { get; set; }

        /// <summary>
        /// True when the settings differ from the defaults of the specification.
        /// </summary>
        bool HasModifications { get; }

        bool DisplayReady { get; set; }
    }
}
