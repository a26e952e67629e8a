using System.Threading.Tasks;
using PRIRONOR.Lars3.Tests.Harness;

namespace PRIRONOR.Lars3.Tests.Framework
{
    /// <summary>
    /// The framework's jobs on a shipped family: the program started with the shipped device
    /// infos and a Cellula loaded offline. Its device info lists the WorkflowBase steps its
    /// workflows create (preparation, report creation, closing steps).
    /// </summary>
    public static class OfflineCellula
    {
        public const string Model = "Cellula";

        public static async Task<ProgramHarness> LoadedAsync()
        {
            var harness = new ProgramHarness();
            await harness.StartAsync();
            await harness.LoadOfflineAsync(Model);
            return harness;
        }
    }
}
