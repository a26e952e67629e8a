using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Shell;
using SicsBalance;
using Stubs.Dsm;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Harness
{
    /// <summary>
    /// Base of the balance tests: the program (<see cref="ProgramHarness"/>) beside a simulated SICS
    /// balance served on 127.0.0.1, connected through the LAN SICS connector. Use
    /// <c>await StartConnectedAsync(settings, specifications)</c>, or the steps
    /// <c>Serve</c>, <c>AddBalance</c>, <c>_h.StartAsync()</c>, <c>ConnectAsync()</c>; the program and
    /// the server are shut down after each test.
    /// </summary>
    public abstract class SicsBalanceTestBase : IAsyncLifetime, IDisposable
    {
        protected ProgramHarness _h;
        protected SimulatedBalance _balance;
        protected SicsBalanceServer _server;

        public virtual Task InitializeAsync() => Task.CompletedTask;

        public async Task DisposeAsync()
        {
            if (_h == null) return;
            await _h.Core.Shutdown();
            _server?.Dispose();
            _h.Dispose();
        }

        /// <summary>Run also when InitializeAsync threw (then xUnit skips DisposeAsync): the program leaves the others' way.</summary>
        public void Dispose() => _h?.Dispose();

        /// <summary>Serves a simulated balance of the settings (none: an XPR205, a weighing bridge with its terminal).</summary>
        protected void Serve(SimulatedBalanceSettings settings = null)
        {
            _balance = new SimulatedBalance(settings ?? new SimulatedBalanceSettings { Modular = true });
            _server = new SicsBalanceServer(_balance);
            _server.Start();
        }

        /// <summary>
        /// The served balance as a device of the DSM; given test specifications, with the weighing
        /// data of a 220 g / 0.1 mg balance and the specifications for its model.
        /// </summary>
        protected DsmDeviceRecord AddBalance(ConfigurationWeighing specifications = null)
        {
            var device = _h.AddDevice(_balance.Settings.Model, _balance.Settings.SerialNumber, "Balance");
            if (specifications == null) return device;
            device.WeighingData = new DeviceConfigurationWeighing { Capacity1 = 220m, D1 = 0.0001m, UnitOfMeasure = "g" };
            _h.Dsm.AddModelWeighingConfiguration(device.ModelName, "", specifications);
            return device;
        }

        /// <summary>
        /// Serves the balance, starts the program with the shipped device infos,
        /// adds the balance to the DSM and connects.
        /// </summary>
        protected async Task StartConnectedAsync(SimulatedBalanceSettings settings = null, ConfigurationWeighing specifications = null)
        {
            Serve(settings);
            _h = new ProgramHarness();
            AddBalance(specifications);
            await _h.StartAsync();
            await ConnectAsync();
        }

        /// <summary>The LAN SICS connector of the core, set to the served balance.</summary>
        protected LanSicsConnector LanConnector()
        {
            var connector = _h.Core.Connectors.OfType<LanSicsConnector>().Single();
            var lan = (LanSicsConfiguration)connector.Configuration;
            lan.Host = _server.Host;
            lan.Port = _server.Port;
            return connector;
        }

        /// <summary>Connects the core over the LAN SICS connector to the served balance.</summary>
        protected async Task ConnectAsync()
        {
            await _h.Core.ConnectAsync(CancellationToken.None, LanConnector());
            await _h.WaitIdleAsync();
        }

        /// <summary>The view model of the activity as the shell finds and builds it (ViewModelLocator).</summary>
        protected T ViewModel<T>(IModel activity)
        {
            return (T)new ViewModelLocator(_h.Core).ResolveViewModel(activity);
        }

        /// <summary>Waits until the executor has left the completed activity and is idle again.</summary>
        protected async Task CompletedAsync(PRIRONOR.Lars3.Activity.IActivity activity)
        {
            await WaitForAsync(() => !ReferenceEquals(_h.Executor.CurrentActivity, activity), "completed");
            await _h.WaitIdleAsync();
        }

        /// <summary>Eccentricity, repeatability and sensitivity specifications of a 100 g weight.</summary>
        protected static ConfigurationWeighing Specifications()
        {
            return new ConfigurationWeighing
            {
                Eccentricity = new ConfigurationEccentricity { ReferenceWeight = 100m, Tolerance = 0.0003m },
                Repeatability = new ConfigurationRepeatability { ReferenceWeight = 100m, Tolerance = 0.0002m, Points = 3 },
                Sensitivity = new ConfigurationSensitivity { ReferenceWeight = 100m, Tolerance = 0.0005m, WeightClass = "E2" }
            };
        }

        /// <summary>The stable net reading of the load after zeroing the empty pan.</summary>
        protected async Task<decimal> WeighAsync(decimal load)
        {
            _balance.Load = 0m;
            await _h.Resolve<IBalance>().ZeroAsync(default);
            _balance.Load = load;
            return (await StableWeightAsync()).Reading.Gram;
        }

        /// <summary>
        /// The weight once it reads stable. Awaited, not blocked on: the program's reply runs on the test's
        /// threads, which a blocking read holds up past the short SI timeout of some balances.
        /// </summary>
        protected async Task<IWeightSample> StableWeightAsync()
        {
            var weights = _h.Resolve<IWeightProvider>();
            var end = DateTime.UtcNow.AddSeconds(60);
            IWeightSample sample;
            while (!(sample = await weights.GetCurrentWeight(default)).IsStable)
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("stable");
                await Task.Delay(20);
            }
            return sample;
        }

        /// <summary>
        /// Waits until the condition holds; at the end of the time it throws a TimeoutException
        /// naming <paramref name="what"/>, or (none given) returns for the caller's own checks.
        /// </summary>
        protected static async Task WaitForAsync(Func<bool> condition, string what = null, int seconds = 60)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    if (what == null) return;
                    throw new TimeoutException(what);
                }
                await Task.Delay(20);
            }
        }
    }

    /// <summary>
    /// The tests of a simulated SICS balance run one after another (beside the other families' tests): the I14
    /// reader of part 018 keeps the I14 data of the balance it read last in a static list, shared by all its
    /// instances, which the balances of tests running at the same time would overwrite in between.
    /// </summary>
    [CollectionDefinition(Name)]
    public class SicsBalanceCollection
    {
        public const string Name = "SICS balance";
    }
}
