using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// Builds the settings report of a balance: the groups with the given keys under the given
    /// title.
    /// </summary>
    public interface IReportCreator
    {
        Task<SettingsReport> CreateAsync(CancellationToken cancellationToken, string title, string[] groupKeys);
    }
}
