using System;
using System.IO;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData;
using PRIRONOR.Lars3.Balance.Workflow.Configuration;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Tigris
{
    /// <summary>
    /// Base of the Tigris balance tests (part 008): the program beside a simulated modular balance,
    /// started with the shipped device infos (the model picks the family) and connected over the LAN
    /// SICS connector.
    /// </summary>
    public abstract class TigrisTestBase : SicsBalanceTestBase
    {
        /// <summary>
        /// Starts the program with the shipped device infos and connects to a balance of the model.
        /// <paramref name="setUp"/> sets up the simulated balance, <paramref name="typeDataXml"/> is written as a
        /// type data file of the installation's shared folder, <paramref name="specify"/> changes the model's specifications.
        /// </summary>
        protected async Task ConnectAsync(string family, string model, Action<SimulatedBalanceSettings> setUp = null, string typeDataXml = null, Action<ConfigurationWeighing> specify = null)
        {
            var settings = new SimulatedBalanceSettings { Model = model, Modular = true };
            setUp?.Invoke(settings);
            Serve(settings);
            _h = typeDataXml == null ? new ProgramHarness() : ProgramHarness.OnOwnInstallation();
            if (typeDataXml != null)
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(_h.Program.DeploymentInfo.SharedPath, "TypeData")).FullName, "Test.xml"), typeDataXml);
            var specifications = Specifications();
            specify?.Invoke(specifications);
            var device = AddBalance(specifications);
            // The window balances (mass comparators) check their weights against the second range.
            if (family == "AxWindowMC")
                device.WeighingData.Capacity2 = 220m;
            await _h.StartAsync();
            await ConnectAsync();
            Assert.Equal(family, _h.Core.Context.DeviceInfo.Name);
        }

        /// <summary>The weighing bridge and terminal of an XP205/A as the balance names them.</summary>
        protected static void Xp205Parts(SimulatedBalanceSettings settings)
        {
            settings.BridgeModel = "X205T/A";
            settings.TerminalModel = "PEAT";
        }

        /// <summary>Runs the load cell data item: loads a load cell data file into the balance.</summary>
        protected async Task LoadCellDataAsync(LoadDataExecutable workflow)
        {
            workflow.StartItem(workflow.LoadCellDataItem);
            await _h.WaitIdleAsync();
            var activity = (PRIRONOR.Lars3.Balance.TigrisBalances.LoadCellData.LoadCellDataBaseTigrisActivity)_h.Executor.CurrentActivity;
            await WaitForAsync(() => activity.State == LoadCellDataState.Ready && activity.IsDataModificationAllowed, "ready");
            var file = Path.GetTempFileName();
            File.WriteAllText(file, _h.Resolve<IArmService>().Encrypt("<data><context>LoadCell</context><key>LC-445566</key><parameters>XP0361 \"LC-445566\"\nM01 1</parameters></data>") + Environment.NewLine);
            activity.FileName = file;
            activity.Proceed();
            activity.Proceed();
            await WaitForAsync(() => activity.State == LoadCellDataState.Success, "loaded");
            activity.Proceed();
            // The workflow leaves the item and shows its dashboard again.
            await WaitForAsync(() => _h.Executor.CurrentActivity is LoadDataActivity, "dashboard");
            await _h.WaitIdleAsync();
            File.Delete(file);
            Assert.Equal(new[] { "LC-445566" }, _balance.GetSetting("XP0361"));
        }
    }
}
