using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Tests.Harness;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Framework
{
    /// <summary>
    /// The start, ActivityExecutable (014) and the core and executor rules they rest on.
    /// </summary>
    public class ProgramTests
    {
        private const string Jobs = "PRIRONOR.Lars3.WorkflowBase.StdWfActivities.";
        private const string ClosingRemark = Jobs + "ClosingStepsRemark.ClosingStepsRemarkActivity";
        private const string Preparation = Jobs + "Preparation.PreparationActivity";
        private const string Cellula = "PRIRONOR.Lars3.AnaNewDevices.Cellula.";

        [Fact]
        public async Task StartBindsTheCoreToTheDsmStandIn()
        {
            using var harness = new ProgramHarness();
            await harness.StartAsync();

            Assert.Equal(CoreState.Ready, harness.Core.CoreState);
            Assert.Equal("Default", harness.Core.DefaultDeviceInfo.Name);
            Assert.Same(harness.User, harness.Core.Session.User);
            Assert.Same(harness.Core.Session, harness.Program.Container.GetInstance<IDsmSession>());
        }

        [Fact]
        public async Task ActivityRunsWrappedAndTheExecutorPopsBackWhenItCompletes()
        {
            using var harness = await OfflineCellula.LoadedAsync();
            var first = await harness.RunActivityAsync(Preparation);
            var second = (ChecklistActivity)await harness.RunActivityAsync(ClosingRemark);

            var wrapper = Assert.IsType<ActivityExecutable>(harness.Executor.CurrentExecutable);
            Assert.Same(second, wrapper.CurrentActivity);
            Assert.Equal(second.Name, harness.Executor.CurrentPath);
            Assert.False(harness.Executor.CanBack);

            await second.Finish();
            await harness.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Passed, wrapper.Result);
            Assert.Same(first, harness.Executor.CurrentActivity);
        }

        [Fact]
        public async Task CancelReturnsToThePredecessorButNeverCancelsTheRoot()
        {
            using var harness = await OfflineCellula.LoadedAsync();
            // The root: the home activity the core starts when it loads the device.
            var root = harness.Executor.CurrentActivity;
            var top = await harness.RunActivityAsync(ClosingRemark);

            await harness.Executor.CancelAsync();
            Assert.Equal(ExecutorResult.Canceled, top.Result);
            Assert.Same(root, harness.Executor.CurrentActivity);

            await harness.Executor.CancelAsync();
            Assert.Same(root, harness.Executor.CurrentActivity);
            Assert.NotEqual(ExecutorResult.Canceled, root.Result);
        }

        [Fact]
        public async Task CancelLeavesAStickyExecutableWithItsActivityActive()
        {
            using var harness = await OfflineCellula.LoadedAsync();
            // Started sticky above the root, as the core starts the home activity.
            var sticky = await harness.Executor.ActivateActivityAsync(ClosingRemark, ActivationFlags.StartSticky);

            await harness.Executor.CancelAsync();

            Assert.Same(sticky, harness.Executor.CurrentActivity);
            Assert.NotEqual(ExecutorResult.Canceled, sticky.Result);
        }

        [Fact]
        public async Task ActivityNeedingAConnectionIsDroppedWhenTheRequestIsCanceled()
        {
            using var harness = await OfflineCellula.LoadedAsync();
            var home = harness.Executor.CurrentActivity;

            await Assert.ThrowsAsync<ConnectionRequiredException>(() => harness.RunActivityAsync(Cellula + "FunctionalTests.InterfaceTests.InterfaceTestsActivity"));
            Assert.Equal(1, harness.ConnectionRequests);
            Assert.Equal(ExecutorState.Idle, harness.Executor.State);
            Assert.Same(home, harness.Executor.CurrentActivity);
        }

        [Fact]
        public async Task ExecutableWhoseSetupFailsIsNotRunAndTheFailureIsShown()
        {
            using var harness = new ProgramHarness();
            await harness.StartAsync();
            // An approved AX balance without its hardware: its maintenance asks the balance whether it is approved.
            await harness.LoadOfflineAsync("AX205/A");
            var home = harness.Executor.CurrentActivity;

            await Assert.ThrowsAsync<ConnectorException>(() => harness.RunExecutableAsync("PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Workflow.MaintenanceExecutable"));
            Assert.Equal(ExecutorState.Idle, harness.Executor.State);
            Assert.Same(home, harness.Executor.CurrentActivity);
            Assert.IsType<ConnectorException>(Assert.Single(harness.Errors));
        }

        [Fact]
        public void InitializeWithoutDefaultDeviceInfoFailsAndLeavesTheCoreUninitialized()
        {
            var installation = ProgramHarness.CreateInstallation(false, ShippedDeviceInfo("Cellula"));
            try
            {
                var program = new Bootstrapper(installation, Bootstrapper.CreateDsm());

                var error = Assert.Throws<InvalidOperationException>(() => program.Initialize());
                Assert.Equal("No default device info found.", error.Message);
                Assert.Equal(CoreState.Uninitialized, program.Core.CoreState);
            }
            finally
            {
                Directory.Delete(installation, true);
            }
        }

        [Fact]
        public async Task SkillsTheUserLacksDropGroupsAndItemsAndLockAFamilyWithoutAny()
        {
            // The shipped Cellula with its tests group and its visual checks for experts, and the
            // shipped Osmanthus with every group for experts; the user has no skill.
            var skilled = ShippedDeviceInfo("Cellula")
                .Replace("<Group DisplayName=\"Cellula:Tests\">", "<Group DisplayName=\"Cellula:Tests\" Skills=\"Expert\">")
                .Replace("VisualChecksActivity\"", "VisualChecksActivity\" Skills=\"Expert\"");
            var locked = ShippedDeviceInfo("Osmanthus").Replace("<Group ", "<Group Skills=\"Expert\" ");
            var installation = ProgramHarness.CreateInstallation(false, ShippedDeviceInfo("Default"), skilled, locked);
            try
            {
                var dsm = Bootstrapper.CreateDsm();
                var customer = dsm.AddCustomer("C-1", "Test laboratory");
                var program = new Bootstrapper(installation, dsm);
                await program.StartAsync();
                program.Core.LoadDeviceOffline();
                await program.Core.ConfirmDeviceIdentification(dsm.AddDevice(customer, "CE1", "", "Cellula"));

                var groups = program.Core.Context.DeviceInfo.Groups.ToList();
                Assert.DoesNotContain(groups, g => g.DisplayName == "Cellula:Tests");
                var checklists = groups.Single(g => g.DisplayName == "Cellula:Checklists").Items.Select(i => i.Type).ToList();
                Assert.Equal(2, checklists.Count);
                Assert.DoesNotContain(checklists, t => t.EndsWith("VisualChecksActivity"));
                await Assert.ThrowsAsync<ConfigurationException>(() => program.Core.ActivateActivityAsync(Cellula + "FunctionalTests.InterfaceTests.InterfaceTestsActivity"));

                await program.Core.UnloadDeviceAsync(CancellationToken.None);
                program.Core.LoadDeviceOffline();
                await Assert.ThrowsAsync<Exception>(() => program.Core.ConfirmDeviceIdentification(dsm.AddDevice(customer, "UV1", "", "EasyUV")));
                Assert.Equal(CoreState.Ready, program.Core.CoreState);
            }
            finally
            {
                Directory.Delete(installation, true);
            }
        }

        private static string ShippedDeviceInfo(string family)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Extension", "Device", family + ".xml"));
        }
    }
}
