using System;
using System.IO;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Tests.Framework;
using PRIRONOR.Lars3.Tests.Harness;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.Preparation;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdChapter;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdDashboard;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Workflow
{
    /// <summary>
    /// A workflow pro of a preparation and a report chapter, started by name through the executor,
    /// runs from its dashboard to the end, and a report with a bin section survives the interim
    /// report file.
    /// </summary>
    public class WorkflowProTests
    {
        [Fact]
        public async Task ChaptersRunInOrderUntilTheDashboardCompletesTheWorkflow()
        {
            var family = @"<DeviceInfo Name=""Workflow family""><Model Name=""Workflow Model"" /><Group DisplayName=""Workflow"">
  <Item Class=""Executable"" Type=""" + typeof(PreparationAndReportExecutable).FullName + @""" />
  <Item Class=""Activity"" Type=""" + typeof(PreparationActivity).FullName + @""" />
  <Item Class=""Activity"" Type=""" + typeof(CreateReportActivity).FullName + @""" /></Group></DeviceInfo>";
            using var harness = new ProgramHarness(new[] { typeof(TestFamily), typeof(PreparationAndReportExecutable) }, family);
            await harness.StartAsync();
            await harness.LoadOfflineAsync("Workflow Model");
            var executable = (WorkflowBaseProExecutable)await harness.RunExecutableAsync(typeof(PreparationAndReportExecutable).FullName);

            var dashboard = Assert.IsType<StdWorkflowDashboardActivity>(harness.Executor.CurrentActivity);
            var preparationItem = executable.Chapters[0].Items[0];
            var reportItem = executable.Chapters[1].Items[0];
            Assert.True(dashboard.CanStartItem(preparationItem));
            Assert.False(dashboard.CanStartItem(reportItem));

            dashboard.StartItem(preparationItem);
            await harness.WaitIdleAsync();
            await Assert.IsType<PreparationActivity>(harness.Executor.CurrentActivity).Finish();
            await harness.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Passed, preparationItem.Result);
            Assert.Same(dashboard, harness.Executor.CurrentActivity);
            Assert.True(dashboard.CanStartItem(reportItem));

            dashboard.StartItem(reportItem);
            await harness.WaitIdleAsync();
            var report = Assert.IsType<CreateReportActivity>(harness.Executor.CurrentActivity);
            await report.ProceedAsync();
            await report.ProceedAsync();
            await harness.WaitIdleAsync();

            Assert.True(dashboard.CanFinish);
            dashboard.Finish();
            await harness.WaitIdleAsync();
            Assert.Equal(ExecutorResult.Passed, executable.Result);
            Assert.Null(harness.Executor.CurrentExecutable);
        }

        [Fact]
        public async Task BinSectionIsReadBackFromTheInterimReportFile()
        {
            using var harness = await TestFamily.LoadedAsync();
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

        public class PreparationAndReportWorkflow : WorkflowBasePro
        {
            public PreparationAndReportWorkflow(IActivityFactory factory) : base("Test workflow", factory, null)
            {
                AddChapter(new StdPreparationChapter("Preparation", factory, this, "Preparation"));
                AddChapter(new StdCreateReportChapter("Report", factory, this, "Create report"));
            }
        }

        public class PreparationAndReportExecutable : WorkflowBaseProExecutable
        {
            public PreparationAndReportExecutable(IRecordService records, IActivityFactory factory) : base("Test", records, factory)
            {
                Workflow = new PreparationAndReportWorkflow(factory);
                DashBoard = new StdWorkflowDashboardActivity(this);
            }
        }
    }
}
