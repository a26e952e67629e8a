using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Tests.Framework;
using PRIRONOR.Lars3.Tests.Harness;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.Preparation;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdDashboard;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Workflow
{
    /// <summary>
    /// The workflow pro of a Cellula loaded offline, started by name through the executor, runs its
    /// chapters in order from its dashboard, and a report with a bin section survives the interim
    /// report file.
    /// </summary>
    public class WorkflowProTests
    {
        [Fact]
        public async Task ChaptersRunInOrderFromTheDashboard()
        {
            using var harness = new ProgramHarness();
            harness.User.Grant(ServiceTools.WorkFlowPro, "ApplicationSettings/Application/View1/ServiceDocument125");
            await harness.StartAsync();
            await harness.LoadOfflineAsync(OfflineCellula.Model);
            var executable = (WorkflowBaseProExecutable)await harness.RunExecutableAsync("PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.FunctionalTestReport.FunctionalTestReportExecutable");

            var dashboard = Assert.IsType<StdWorkflowDashboardActivity>(harness.Executor.CurrentActivity);
            var preparationItem = executable.Chapters[0].Items[0];
            var testItem = executable.Chapters[1].Items[0];
            var reportItem = executable.Chapters[2].Items[0];
            Assert.True(dashboard.CanStartItem(preparationItem));
            Assert.False(dashboard.CanStartItem(testItem));
            Assert.False(dashboard.CanFinish);

            dashboard.StartItem(preparationItem);
            await harness.WaitIdleAsync();
            await Assert.IsType<PreparationActivity>(harness.Executor.CurrentActivity).Finish();
            await harness.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Passed, preparationItem.Result);
            Assert.Same(dashboard, harness.Executor.CurrentActivity);
            Assert.False(dashboard.CanStartItem(preparationItem));
            Assert.True(dashboard.CanStartItem(testItem));
            Assert.False(dashboard.CanStartItem(reportItem));
        }

        [Fact]
        public async Task PreparationStepKeepsItsChapterChecklistWhenReset()
        {
            using var harness = new ProgramHarness();
            harness.User.Grant(ServiceTools.WorkFlowPro, "ApplicationSettings/Application/View1/ServiceDocument125");
            await harness.StartAsync();
            await harness.LoadOfflineAsync(OfflineCellula.Model);
            var executable = (WorkflowBaseProExecutable)await harness.RunExecutableAsync("PRIRONOR.Lars3.AnaNewDevices.Cellula.Workflow.FunctionalTestReport.FunctionalTestReportExecutable");
            ((StdWorkflowDashboardActivity)harness.Executor.CurrentActivity).StartItem(executable.Chapters[0].Items[0]);
            await harness.WaitIdleAsync();
            var preparation = Assert.IsType<PreparationActivity>(harness.Executor.CurrentActivity);

            ((ChecklistActivityViewModel)new ViewModelLocator(harness.Core).ResolveViewModel(preparation)).ResetCommand.Execute();

            Assert.Equal("Cellula:TalkToCustomerIfThereAreProblemsDuringServiceVisit", preparation.Checklist.First().TextKey);
            Assert.Equal(string.Empty, preparation.MediaDocumentNumber);
        }

        [Fact]
        public async Task BinSectionIsReadBackFromTheInterimReportFile()
        {
            using var harness = await OfflineCellula.LoadedAsync();
            var report = new CustomerReport();
            var section = new BinSection(await harness.RunActivityAsync(typeof(PreparationActivity).FullName));
            section.AddKeyValue("Remark", "checked", EValueType.String);
            report.addItemToMainContent(section);

            var path = Path.Combine(Path.GetTempPath(), "WorkflowProTests_" + Guid.NewGuid().ToString("N") + ".bin");
            try
            {
                BinarySerializer.WriteToBinaryFile(path, report);
                var readBack = BinarySerializer.ReadFromBinaryFile<CustomerReport>(path);

                var mainContent = readBack.getChild(2);
                Assert.Equal("MainContent_Id", mainContent.getItemId());
                var readSection = Assert.IsType<BinSection>(BinReportReader.GetFirstBinSelection(mainContent));
                Assert.Equal("checked", readSection.GetValueAsString("Remark"));
                Assert.Equal(typeof(PreparationActivity), readSection.BinSectionCreatorType);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
