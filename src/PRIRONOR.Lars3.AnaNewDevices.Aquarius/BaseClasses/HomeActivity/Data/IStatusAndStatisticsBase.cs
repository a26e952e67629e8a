/*
 * Exposes counters as an observable collection of device property lists, so bound views see
 * additions and removals, plus a cancellable asynchronous Initialize.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data
{
    public interface IStatusAndStatisticsBase : INotifyPropertyChanged, IUniqueExtension
    {
        Task Initialize(CancellationToken cancellationToken);

        ObservableCollection<IDevicePropertiesList> CountersList { get; }
    }
}
