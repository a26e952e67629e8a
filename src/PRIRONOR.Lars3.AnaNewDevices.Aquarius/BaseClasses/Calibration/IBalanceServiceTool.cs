/*
 * Contract for a balance service tool: it exposes BalanceData, raises change notifications and can
 * initialize its data.
 */
using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    public interface IBalanceServiceTool : INotifyPropertyChanged, IUniqueExtension
    {
        BalanceData BalanceData { get; }

        void InitializeData();
    }
}
