/*
 * Exposes AquariusDevices together with a cancellable asynchronous Initialize, as the base for
 * system overviews.
 */
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data
{
    public interface ISystemBaseOverview : IUniqueExtension
    {
        IAquariusDevices AquariusDevices { get; }

        Task Initialize(CancellationToken cancellationToken);
    }
}
