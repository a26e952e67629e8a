using System;
using System.IO;
using System.Threading.Tasks;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;

namespace PRIRONOR.Lars3.Tests.Tigris
{
    /// <summary>
    /// Base of the Tigris balance tests (part 008): the program beside a simulated modular balance,
    /// started with the family's device info and connected over the LAN SICS connector.
    /// </summary>
    public abstract class TigrisTestBase : SicsBalanceTestBase
    {
        /// <summary>
        /// Starts the program with the family's device info (a model added where it names none) and connects.
        /// <paramref name="setUp"/> sets up the simulated balance, <paramref name="typeDataXml"/> is written as a
        /// type data file of the shared folder, <paramref name="specify"/> changes the model's specifications.
        /// </summary>
        protected async Task ConnectAsync(string family, string model, Action<SimulatedBalanceSettings> setUp = null, string typeDataXml = null, Action<ConfigurationWeighing> specify = null)
        {
            var settings = new SimulatedBalanceSettings { Model = model, Modular = true };
            setUp?.Invoke(settings);
            Serve(settings);
            _h = new ProgramHarness(null, DeviceInfo(family, model));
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
        }
    }
}
