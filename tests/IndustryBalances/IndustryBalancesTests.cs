using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.IndustryBalances;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.IndustryBalances
{
    /// <summary>
    /// The industry balances (part 016) through the program: the core connects over the LAN SICS
    /// connector to a simulated IB30 balance, loads the IndustryBalances device info and runs its
    /// home activity through the executor.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class IndustryBalancesTests : SicsBalanceTestBase
    {
        public override async Task InitializeAsync()
        {
            Serve(new SimulatedBalanceSettings { Model = "IB30", SerialNumber = "B0300016", Capacity = 30m, Decimals = 3 });
            _h = new ProgramHarness();
            await _h.StartAsync();
            // A balance the DSM does not know yet: the user confirms its new record, then the
            // core is connected and starts the home activity (the default item).
            await _h.Core.ConnectAsync(CancellationToken.None, LanConnector());
            Assert.Equal(CoreState.IdentifyingDevice, _h.Core.CoreState);
            await _h.Core.ConfirmDeviceIdentification(_h.AddDevice("IB30", "B0300016", "Balance"));
            await _h.WaitIdleAsync();
        }

        [Fact]
        public async Task HomeActivityReadsTheIdentityOfTheBalance()
        {
            Assert.Equal(CoreState.Connected, _h.Core.CoreState);
            var home = Assert.IsType<HomeActivity>(_h.Executor.CurrentActivity);

            // I2 gives the model with its capacity, I3 the software version and TDNR, I4 the serial number.
            Assert.Equal("IB30 30.000 g", home.InstrumentType);
            Assert.Equal("2.10", home.SwVersion);
            Assert.Equal("1.2.3.4.5", home.Tdnr);
            Assert.Equal("B0300016", home.SerialNumber);
            Assert.True(home.IsUpdated);
            Assert.Equal("B0300016", home.BalanceState.SerialNumber);
            Assert.IsType<IndustryBalance>(_h.Resolve<IBalance>());
        }

        [Fact]
        public async Task WeightProviderReadsNetAndTareFromOneSxiRecord()
        {
            _balance.Load = 12.5m;
            _balance.Handle("T");
            _balance.Load = 20m;
            var provider = Assert.IsType<PRIRONOR.Lars3.Balance.IndustryBalances.WeightProvider>(_h.Resolve<IWeightProvider>());

            var weight = await provider.GetCurrentWeight(CancellationToken.None);

            Assert.Equal(7.5m, weight.Reading.Gram);
            Assert.Equal(12.5m, provider.GetCurrentTareWeight().Reading.Gram);
            Assert.Equal(Unit.Gram, await _h.Resolve<IBalance>().GetHostUnitAsync(CancellationToken.None));
        }
    }
}
