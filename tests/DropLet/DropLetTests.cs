using System;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Tests.Harness;
using Xunit;

namespace PRIRONOR.Lars3.Tests.DropLet
{
    /// <summary>
    /// The DropLet jobs (part 007) through the program: the core loads a DropLet balance from the
    /// DropLet device info (offline), then each checklist runs through the executor.
    /// </summary>
    public class DropLetTests : IAsyncLifetime, IDisposable
    {
        private const string Model = "DropLet";
        private const string Ns = "PRIRONOR.Lars3.Balance.DropLet.Checklist.";
        private ProgramHarness _h;

        public async Task InitializeAsync()
        {
            _h = new ProgramHarness();
            await _h.StartAsync();
            await _h.LoadOfflineAsync(Model);
            Assert.Equal("DropLet", _h.Core.Context.DeviceInfo.Name);
        }

        public async Task DisposeAsync()
        {
            await _h.Core.Shutdown();
            _h.Dispose();
        }

        /// <summary>Run also when InitializeAsync threw (then xUnit skips DisposeAsync): the program leaves the others' way.</summary>
        public void Dispose() => _h?.Dispose();

        [Theory]
        [InlineData("CleaningActivity")]
        [InlineData("InspectionActivity")]
        [InlineData("FunctionCheckActivity")]
        public async Task ChecklistAnsweredPassedIsRecorded(string activity)
        {
            var checklist = (ChecklistActivity)await _h.RunActivityAsync(Ns + activity);
            Assert.NotEmpty(checklist.Checklist);
            foreach (var item in checklist.Checklist)
                item.Options.First(o => o.RelatedResult == ExecutorResult.Passed).IsChecked = true;

            await checklist.Finish();

            Assert.Equal(ExecutorResult.Passed, checklist.Result);
            Assert.Contains(Ns + activity, _h.LastRecord);
        }

        [Fact]
        public async Task OneFailedFunctionCheckFailsTheChecklist()
        {
            var checklist = (ChecklistActivity)await _h.RunActivityAsync(Ns + "FunctionCheckActivity");
            var items = checklist.Checklist.ToList();
            foreach (var item in items)
                item.Options.First(o => o.RelatedResult == ExecutorResult.Passed).IsChecked = true;
            items.Last().Options.First(o => o.RelatedResult == ExecutorResult.Failed).IsChecked = true;

            await checklist.Finish();

            Assert.Equal(ExecutorResult.Failed, checklist.Result);
        }

        [Fact]
        public async Task MaintenanceInspectionAnsweredNotApplicableIsNotAvailable()
        {
            // The maintenance's inspection runs on the DropLet inspection list (items A to E).
            var checklist = (ChecklistActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Checklist.Inspection.InspectionActivity");
            Assert.Equal(5, checklist.Checklist.Count());
            foreach (var item in checklist.Checklist)
                item.Options.Single(o => o.NameKey == "Balance:NA").IsChecked = true;

            await checklist.Finish();

            Assert.Equal(ExecutorResult.NotAvailable, checklist.Result);
        }
    }
}
