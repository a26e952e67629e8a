using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Resources;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Tests.Harness;
using PRIRONOR.Lars3.Workflow;
using Xunit;
using AxLoadMinWeigh = PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.LoadMinWeigh;

namespace PRIRONOR.Lars3.Tests.Framework
{
    /// <summary>
    /// The screens of the jobs as the shell shows them (021): ViewModelLocator finds and builds the
    /// job's view model, and ShellView shows the class named like it less "Model". WPF types do not
    /// load here, so the view is read from the program's metadata: it is in the program, and the
    /// markup its InitializeComponent loads is compiled into the program.
    /// </summary>
    public class ScreensTests
    {
        private const string Tigris = "PRIRONOR.Lars3.Balance.TigrisBalances.";
        private const string Oem = "PRIRONOR.Lars3.Balance.OemBalances.";
        private const string Analyzer = "PRIRONOR.Lars3.Balance.MoistureAnalyzer.";

        /// <summary>
        /// Per model of a shipped device info the jobs whose screens are checked; an executable stands
        /// for its dashboard.
        /// </summary>
        private static readonly (string Model, string[] Jobs)[] Screens =
        {
            ("WXSS205DU", new[]
            {
                Tigris + "WxsWxt.TypeData.TypeDataActivity",
                Tigris + "WxsWxt.Test.Sensitivity.ExternalSensitivityTestActivity",
                Tigris + "WxsWxt.Test.Repeatability.Internal.InternalRepeatabilityTestActivity",
                Tigris + "Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustmentActivity"
            }),
            ("XP205/A", new[] { Tigris + "Adjustment.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivity" }),
            ("AX205", new[] { Tigris + "AxMxUmx.LoadMinWeigh.LoadMinWeighActivity" }),
            ("SPC", new[] { Oem + "SPC.Configuration.LoadDataExecutable", Oem + "TypeData.TypeDataActivity" }),
            ("WKC", new[] { Oem + "WKC.Test.Eccentricity.ExternalEccentricityTestActivity" }),
            ("JMX204", new[] { "PRIRONOR.Lars3.Balance.MarcoPolo.Juno.HomeActivity", "PRIRONOR.Lars3.Balance.MarcoPolo.LoadMinWeigh.LoadMinWeighActivity" }),
            ("HE73", new[]
            {
                Analyzer + "Adjustment.Sensitivity.ExternalUser.ExternalUserSensitivityAdjustmentActivity",
                Analyzer + "DryerUnit.ReferenceResistorAdjustment.ReferenceResistorAdjustmentActivity",
                Analyzer + "HE.DryerUnit.TemperatureTest.TemperatureTestActivity",
                Analyzer + "HE.DryerUnit.TemperatureAdjustment.TemperatureAdjustmentActivity"
            }),
            ("QL3 Pump Module", new[] { "PRIRONOR.Lars3.Peripherals.Ql3PumpModule.SerialNumber.SerialNumberActivity" })
        };

        [Fact]
        public async Task TheShellFindsTheViewModelAndTheViewOfEachJob()
        {
            foreach (var screen in Screens)
            {
                using var harness = new ProgramHarness();
                await harness.StartAsync();
                await harness.LoadOfflineAsync(screen.Model);
                var locator = new ViewModelLocator(harness.Core);

                foreach (var job in screen.Jobs)
                {
                    var activity = job.EndsWith("Executable")
                        ? ((WorkflowExecutable)harness.Core.RetrieveInstance<IExecutable>(job)).DashBoard
                        : harness.Core.RetrieveInstance<IActivity>(job);
                    var viewModel = locator.ResolveViewModel(activity);

                    Assert.Equal(activity.GetType().FullName + "ViewModel", viewModel?.GetType().FullName);
                    AssertViewInProgram(activity.GetType().FullName + "View");

                    // The AX/MX/UMX min-weigh screen edits the method the activity writes to the balance.
                    if (viewModel is AxLoadMinWeigh.LoadMinWeighActivityViewModel minWeigh)
                    {
                        var method = ((AxLoadMinWeigh.LoadMinWeighActivity)activity).LoadMinWeighDataSettings.SelectedMinWeighData;
                        minWeigh.MethodNameCercaTrova.Value = "USP";
                        minWeigh.Tolerance2 = 0.3m;
                        minWeigh.WeighingSettings.SelectedWeighingMode = WeighingMode.Dosing;
                        minWeigh.WeighingSettings.SelectedValueRelease = ValueRelease.VeryReliably;
                        minWeigh.FromValue2 = "20";
                        Assert.Equal(("USP", "0.3", WeighingMode.Dosing, ValueRelease.VeryReliably, "20"),
                            (method.MethodName, method.WeighingTolerance, method.WeighingSettings.WeighingMode, method.WeighingSettings.ValueRelease, method.Tare1));
                    }
                }
                await harness.Core.Shutdown();
            }

            // The pump's pressure display tool has a view of its own (PressureDisplay + "View").
            AssertViewInProgram("PRIRONOR.Lars3.Peripherals.Ql3PumpModule.PressureDisplay.PressureDisplayView");
        }

        // The balance screens that wait for the user (003, 006, 008, 025, 026). Per model
        // each job and the view model the shell builds for it (null: the job's own, job + "ViewModel");
        // a job marked "+" has its view in the first commit.
        private const string Balances = "PRIRONOR.Lars3.Balance.";
        private const string Eccentricity = Balances + "BaseClasses.Eccentricity.EccentricityBaseActivityViewModel";
        private const string DaVinci = Balances + "DaVinci.";

        private static readonly (string Model, (string Job, string ViewModel)[] Jobs)[] BalanceScreens =
        {
            ("XPR205", new (string, string)[]
            {
                ("+" + Balances + "Adjustment.LevelSensitivity.LevelSensitivityAdjustmentActivity", null),
                (Balances + "BaseClasses.Repeatability.Internal.InternalRepeatabilityBaseTestActivity", null),
                ("+" + Balances + "BaseClasses.Repeatability.Internal.InternalRepeatabilitySeriesBaseTestActivity", null),
                (Balances + "Adjustment.Eccentricity.EccentricityAdjustmentActivity", Eccentricity),
                (Balances + "Adjustment.Sensitivity.InternalServiceSensitivity.InternalServiceSensitivityAdjustmentActivity", null),
                (Balances + "Adjustment.FactoryZero.FactoryZeroAdjustmentActivity", null),
                (Balances + "ToleranceProfile.ToleranceProfileActivity", null)
            }),
            ("AX106", new (string, string)[]
            {
                (Balances + "Test.Eccentricity.MC.McEccentricityTestActivity", Eccentricity),
                (Tigris + "AxWindowMC.Test.Eccentricity.MC.McEccentricityTestActivity", Eccentricity)
            }),
            ("DaVinci", new (string, string)[]
            {
                ("+" + DaVinci + "MCP.Test.LiftingLever.LiftingLeverTestActivity", null),
                (DaVinci + "Quantos.DosingLiftTestActivity", null),
                (DaVinci + "Quantos.MinWeighTestActivity", null),
                (DaVinci + "Quantos.PowderTestActivity", null),
                (DaVinci + "Adjustment.Sensitivity.InternalServiceSensitivity.InternalServiceSensitivityAdjustmentActivity", Balances + "Adjustment.Sensitivity.InternalServiceSensitivity.InternalServiceSensitivityAdjustmentActivityViewModel"),
                (DaVinci + "Adjustment.Sensitivity.InternalUserSensitivity.InternalUserSensitivityAdjustmentActivity", Balances + "Adjustment.Sensitivity.InternalUserSensitivity.InternalUserSensitivityAdjustmentActivityViewModel")
            }),
            ("XP205/A", new (string, string)[]
            {
                (Tigris + "Checklist.FunctionTest.FunctionTestActivity", null),
                (Tigris + "Data.SystemNumber.SystemNumberActivity", null),
                (Tigris + "Inspections.ServiceMenuLock.ServiceMenuLockActivity", null)
            }),
            ("JMX204", new (string, string)[]
            {
                ("PRIRONOR.Lars3.Balance.MarcoPolo.Juno.TerminalTest.TerminalTestActivity", null),
                ("+PRIRONOR.Lars3.Balance.MarcoPolo.Juno.Diagnostics.Hoover.HooverActivity", null),
                ("PRIRONOR.Lars3.Balance.MarcoPolo.Juno.Diagnostics.Hoover.RdHooverActivity", null)
            }),
            ("HX204", new (string, string)[]
            {
                (Analyzer + "TerminalTest.TerminalTestActivity", null),
                (Analyzer + "Inspections.ClearCounter.ClearCounterActivity", null)
            }),
            ("HE73", new (string, string)[] { (Analyzer + "HE.Inspections.ClearCounter.ClearCounterActivity", null) })
        };

        [Fact]
        public async Task TheShellBuildsTheViewModelOfEachBalanceJobThatWaitsForTheUser()
        {
            foreach (var screen in BalanceScreens)
            {
                using var harness = new ProgramHarness();
                await harness.StartAsync();
                await harness.LoadOfflineAsync(screen.Model);
                var locator = new ViewModelLocator(harness.Core);
                foreach (var (job, expected) in screen.Jobs)
                {
                    var activity = harness.Core.RetrieveInstance<IActivity>(job.TrimStart('+'));
                    var viewModel = expected ?? activity.GetType().FullName + "ViewModel";
                    Assert.Equal(viewModel, locator.ResolveViewModel(activity)?.GetType().FullName);
                    if (job.StartsWith("+"))
                        AssertViewInProgram(viewModel.Substring(0, viewModel.Length - "Model".Length));
                }
                await harness.Core.Shutdown();
            }

            // The Tigris histories' view models build a WPF collection view, which does not load
            // here: the locator's lookup finds them as the base activities' view models.
            foreach (var history in new[] { "ChangeHistory", "FirmwareHistory" })
            {
                var activity = typeof(ViewModelLocator).Assembly.GetType(Tigris + "Histories." + history + "." + history + "Activity");
                var viewModel = activity.Assembly.GetType(activity.BaseType.FullName + "ViewModel");
                Assert.Equal("PRIRONOR.Lars3.Balance.History." + history + "ActivityViewModel", viewModel?.FullName);
                Assert.True(!viewModel.IsAbstract && typeof(IViewModel).IsAssignableFrom(viewModel));
                Assert.Contains(viewModel.GetConstructors().Single().GetParameters(), p => p.ParameterType.IsAssignableFrom(activity));
            }
        }

        /// <summary>
        /// Screens of the pH meter and the Osmanthus: the view model the locator builds (the Osmanthus home's is
        /// named after its base class, HomeBaseActivity) and the view the shell shows for it.
        /// </summary>
        [Theory]
        [InlineData("pHMeter", "PRIRONOR.Lars3.Ana.pHMeter.Home.HomeActivity", "PRIRONOR.Lars3.Ana.pHMeter.Home.HomeActivityViewModel")]
        [InlineData("EasyUV", "PRIRONOR.Lars3.AnaNewDevices.Osmanthus.HomeActivity.HomeActivity", "PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.HomeActivity.HomeBaseActivityViewModel")]
        [InlineData("EasyUV", "PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CheckList.Cleaning.CleaningActivity", "PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CheckList.Cleaning.CleaningActivityViewModel")]
        public async Task TheShellFindsTheViewModelAndTheViewOfTheAnaScreens(string model, string job, string viewModelName)
        {
            using var harness = new ProgramHarness();
            await harness.StartAsync();
            await harness.LoadOfflineAsync(model);

            var viewModel = new ViewModelLocator(harness.Core).ResolveViewModel(harness.Core.RetrieveInstance<IActivity>(job));

            Assert.Equal(viewModelName, viewModel?.GetType().FullName);
            AssertViewInProgram(viewModelName.Substring(0, viewModelName.Length - "Model".Length));
            await harness.Core.Shutdown();
        }

        /// <summary>
        /// The view class is in the program, and the markup URI its InitializeComponent loads (its one
        /// string, an ldstr) names a markup compiled into the program's resources.
        /// </summary>
        private static void AssertViewInProgram(string viewName)
        {
            var program = typeof(PRIRONOR.Lars3.Core.Core).Assembly;
            using var pe = new PEReader(File.OpenRead(program.Location));
            var metadata = pe.GetMetadataReader();
            var view = metadata.TypeDefinitions.Select(metadata.GetTypeDefinition)
                .Where(t => metadata.GetString(t.Namespace) + "." + metadata.GetString(t.Name) == viewName).ToList();
            Assert.True(view.Count == 1, viewName + " is not in the program");

            var initialize = view[0].GetMethods().Select(metadata.GetMethodDefinition).Single(m => metadata.GetString(m.Name) == "InitializeComponent");
            var il = pe.GetMethodBody(initialize.RelativeVirtualAddress).GetILBytes();
            var uri = Enumerable.Range(0, il.Length - 4).Where(i => il[i] == 0x72 && il[i + 4] == 0x70)
                .Select(i => metadata.GetUserString(MetadataTokens.UserStringHandle(BitConverter.ToInt32(il, i + 1) & 0xFFFFFF))).First();
            const string component = "/PRIRONOR.Lars3;component/";
            Assert.StartsWith(component, uri);

            using var resources = new ResourceReader(program.GetManifestResourceStream("PRIRONOR.Lars3.g.resources"));
            var markup = Path.ChangeExtension(uri.Substring(component.Length), ".baml");
            var compiled = resources.GetEnumerator();
            var found = false;
            while (!found && compiled.MoveNext())
                found = (string)compiled.Key == markup;
            Assert.True(found, uri + " is not compiled into the program");
        }
    }
}
