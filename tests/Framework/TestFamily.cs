using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Tests.Harness;

namespace PRIRONOR.Lars3.Tests.Framework
{
    /// <summary>
    /// A device family for the framework's jobs: model "Test Model", one menu group of the
    /// WorkflowBase activities, and an IDevice that asks for no interaction.
    /// </summary>
    public class TestFamily : IDevice, ISharedExtension
    {
        public const string Model = "Test Model";
        private const string Jobs = "PRIRONOR.Lars3.WorkflowBase.StdWfActivities.";

        public const string DeviceInfo = @"<DeviceInfo Name=""Test family""><Model Name=""" + Model + @""" />
  <Group DisplayName=""Workflow"">
    <Item Class=""Activity"" Type=""" + Jobs + @"ClosingSteps.ClosingStepsActivity"" DisplayName=""Closing steps"" />
    <Item Class=""Activity"" Type=""" + Jobs + @"ClosingStepsRemark.ClosingStepsRemarkActivity"" DisplayName=""Closing remark"" />
    <Item Class=""Activity"" Type=""" + Jobs + @"CreateReport.CreateReportActivity"" DisplayName=""Create report"" />
    <Item Class=""Activity"" Type=""" + Jobs + @"Preparation.PreparationActivity"" DisplayName=""Preparation"" />
  </Group>
</DeviceInfo>";

        /// <summary>The program started with this family, a device of it loaded offline.</summary>
        public static async Task<ProgramHarness> LoadedAsync(params string[] moreDeviceInfos)
        {
            var harness = new ProgramHarness(new[] { typeof(TestFamily) }, new[] { DeviceInfo }.Concat(moreDeviceInfos).ToArray());
            await harness.StartAsync();
            await harness.LoadOfflineAsync(Model);
            return harness;
        }

        public Task<string> GetManufacturerAsync(CancellationToken cancellationToken) => Task.FromResult("Test");
        public Task<string> GetModelNameAsync(CancellationToken cancellationToken) => Task.FromResult(Model);
        public Task<string> GetSerialNumberAsync(CancellationToken cancellationToken) => Task.FromResult("");
        public Task<UserInteraction> GetInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken) => Task.FromResult<UserInteraction>(null);
        public Task<UserInteraction> GetExitServiceModeInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken) => Task.FromResult<UserInteraction>(null);
        public Task ExecuteInteractionAsync(InteractionTrigger trigger, UserInteraction interaction, CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
