using System.Threading.Tasks;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Tests.Harness;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Framework
{
    /// <summary>
    /// The shell's jobs at the view-model level (021): the view model the shell finds for a job.
    /// </summary>
    public class ShellTests : SicsBalanceTestBase
    {
        [Fact]
        public async Task ScreenOfAJobWhoseOnlyViewModelIsAbstractIsLeftEmpty()
        {
            _h = new ProgramHarness();
            await _h.StartAsync();
            await _h.LoadOfflineAsync("EasyUV");
            var cleaning = await _h.RunActivityAsync("PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CheckList.Cleaning.CleaningActivity");

            // Its class has no view model of its own; the checklist one it derives from is abstract.
            Assert.Null(new ViewModelLocator(_h.Core).ResolveViewModel(cleaning));
        }
    }
}
