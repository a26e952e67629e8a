using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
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
        private const string ClosingSteps = Jobs + "ClosingSteps.ClosingStepsActivity";
        private const string ClosingRemark = Jobs + "ClosingStepsRemark.ClosingStepsRemarkActivity";
        private const string Preparation = Jobs + "Preparation.PreparationActivity";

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
            using var harness = await TestFamily.LoadedAsync();
            var first = await harness.RunActivityAsync(ClosingSteps);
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
            using var harness = await TestFamily.LoadedAsync();
            var root = await harness.RunActivityAsync(ClosingSteps);
            var top = await harness.RunActivityAsync(ClosingRemark);

            await harness.Executor.CancelAsync();
            Assert.Equal(ExecutorResult.Canceled, top.Result);
            Assert.Same(root, harness.Executor.CurrentActivity);

            await harness.Executor.CancelAsync();
            Assert.Same(root, harness.Executor.CurrentActivity);
            Assert.Equal(ExecutorResult.NoInfo, root.Result);
        }

        [Fact]
        public async Task ActivityNeedingAConnectionIsDroppedWhenTheRequestIsCanceled()
        {
            var family = @"<DeviceInfo Name=""Offline""><Model Name=""Offline Model"" /><Group DisplayName=""Online"">
  <Item Class=""Activity"" Type=""" + typeof(OnlineActivity).FullName + @""" /></Group></DeviceInfo>";
            using var harness = new ProgramHarness(new[] { typeof(TestFamily), typeof(OnlineActivity) }, family);
            await harness.StartAsync();
            await harness.LoadOfflineAsync("Offline Model");

            await Assert.ThrowsAsync<ConnectionRequiredException>(() => harness.RunActivityAsync(typeof(OnlineActivity).FullName));
            Assert.Equal(1, harness.ConnectionRequests);
            Assert.Equal(ExecutorState.Idle, harness.Executor.State);
            Assert.Null(harness.Executor.CurrentExecutable);
        }

        [Fact]
        public void InitializeWithoutDefaultDeviceInfoFailsAndLeavesTheCoreUninitialized()
        {
            var installation = ProgramHarness.CreateInstallation(false, TestFamily.DeviceInfo);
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
            var families = @"<DeviceInfos>
  <DeviceInfo Name=""Skilled""><Model Name=""Skilled Model"" />
    <Group DisplayName=""Expert"" Skills=""Expert""><Item Class=""Activity"" Type=""" + ClosingSteps + @""" /></Group>
    <Group DisplayName=""Basic"">
      <Item Class=""Activity"" Type=""" + Preparation + @""" />
      <Item Class=""Activity"" Type=""" + ClosingRemark + @""" Skills=""Expert"" />
    </Group>
  </DeviceInfo>
  <DeviceInfo Name=""Locked""><Model Name=""Locked Model"" />
    <Group DisplayName=""Expert"" Skills=""Expert""><Item Class=""Activity"" Type=""" + ClosingSteps + @""" /></Group>
  </DeviceInfo>
</DeviceInfos>";
            using var harness = new ProgramHarness(new[] { typeof(TestFamily) }, families);
            await harness.StartAsync();
            await harness.LoadOfflineAsync("Skilled Model");

            var group = Assert.Single(harness.Core.Context.DeviceInfo.Groups);
            Assert.Equal(Preparation, Assert.Single(group.Items).Type);
            await Assert.ThrowsAsync<ConfigurationException>(() => harness.Core.ActivateActivityAsync(ClosingSteps));

            await harness.Core.UnloadDeviceAsync(CancellationToken.None);
            harness.Core.LoadDeviceOffline();
            await Assert.ThrowsAsync<Exception>(() => harness.Core.ConfirmDeviceIdentification(harness.AddDevice("Locked Model")));
            Assert.Equal(CoreState.Ready, harness.Core.CoreState);
        }

        /// <summary>An activity that needs the device online, as device activities do.</summary>
        public class OnlineActivity : BaseActivity
        {
            public override string Name => "Online";

            protected override Task OnActivateAsync(CancellationToken cancellationToken)
            {
                throw new ConnectionRequiredException();
            }
        }
    }
}
