/*
 * Method executor that can also fetch test results as a list of strings, asynchronously and with
 * cancellation.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect
{
    public interface IDirectConnectMethodExecutorBase : IMethodExecutorBase, INotifyPropertyChanged, IUniqueExtension
    {
        Task<List<string>> GetTestResults(CancellationToken cancellationToken);
    }
}
