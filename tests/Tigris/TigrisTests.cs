using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.TigrisBalances;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Tigris
{
    /// <summary>
    /// The Tigris balance jobs (part 008) through the program: the core loads the family's device
    /// info and connects over the LAN SICS connector to a simulated modular balance.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class TigrisTests : TigrisTestBase
    {
        private const string T = "PRIRONOR.Lars3.Balance.TigrisBalances.";

        [Fact]
        public async Task TigrisBalanceConnectsAndShowsItsHome()
        {
            await ConnectAsync("Tigris", "XP205/A");
            Assert.Equal(CoreState.Connected, _h.Core.CoreState);
            Assert.IsType<PRIRONOR.Lars3.Balance.TigrisBalances.Balance>(_h.Resolve<IBalance>());
            Assert.IsType<HomeActivity>(_h.Executor.CurrentActivity);
        }

        [Theory]
        [InlineData("X_Precision", "XP203S", typeof(PRIRONOR.Lars3.Balance.TigrisBalances.X_Precision.Balance))]
        [InlineData("AxMxUmx", "AX205", typeof(PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Balance))]
        [InlineData("WxsWxt", "WXSS205DU", typeof(PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Balance))]
        public async Task EachFamilyDrivesTheBalanceWithItsOwnClasses(string family, string model, Type balanceType)
        {
            await ConnectAsync(family, model);
            Assert.IsType(balanceType, _h.Resolve<IBalance>());
            Assert.Same(_h.Resolve<IBalance>(), _h.Resolve<IModularBalance>());
            Assert.StartsWith("PRIRONOR.Lars3.Balance.TigrisBalances", _h.Resolve<PRIRONOR.Lars3.Balance.IBalanceModeManager>().GetType().FullName);
        }

        [Fact]
        public async Task WxsWxtDecomposerSplitsTheModelIntoBridgeAndTerminal()
        {
            await ConnectAsync("WxsWxt", "WXSS205DU");
            var decomposer = _h.Resolve<PRIRONOR.Lars3.Balance.IModularBalanceModelDecomposer>();
            Assert.IsType<PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.ModelDecomposer>(decomposer);
            Assert.Equal("WXS205SDU", decomposer.GetBridgeModelByBalanceModel("WXSS205DU"));
            Assert.Equal("SWT", decomposer.GetTerminalModelByBalanceModel("WXTS205"));
            Assert.Throws<ArgumentException>(() => decomposer.GetBridgeModelByBalanceModel("XP205/A"));
            Assert.IsType<PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.WeightProvider>(_h.Resolve<PRIRONOR.Lars3.Balance.Weighing.IWeightProvider>());
        }

        [Fact]
        public async Task InternalServiceAdjustmentSwitchesToServiceModeThenAdjustsWithTheBuiltInWeights()
        {
            await ConnectAsync("Tigris", "XP205/A");
            var adjustment = _h.Resolve<PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustment>();
            await adjustment.EnsureModeAsync(CancellationToken.None);
            Assert.Equal(1, _balance.Mode);
            await adjustment.Execute(CancellationToken.None);
            Assert.True(adjustment.Result == ExecutorResult.Passed, string.Join("|", _balance.ReceivedCommands));
            Assert.Equal("XP0624", _balance.ReceivedCommands.Last());
        }

        [Fact]
        public void MinWeighMethodKeepsItsRangesAndWritesTheExpansionFactorAsTheBalanceReadsIt()
        {
            var method = new PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh.MinWeighData("USP", "10.0", "0.0820", "50.0", "0.5", "0", "0", "0.10")
            {
                Id = 1,
                SelectedExpansionFactor = PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh.ExpansionFactor.k3
            };
            Assert.Equal(2, method.RangeCount);
            Assert.True(method.ShowData);
            Assert.Equal("10.0", method.FromValue2);
            Assert.Equal("3s", method.GetSelectedExpansionFactorForCommand());
            Assert.Equal(0.082m, method.GetDecimalValue(method.SmallestNetWeight1));
            Assert.Equal(0m, method.GetDecimalValue(""));

            var empty = new PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh.MinWeighData { Id = 2 };
            Assert.False(empty.ShowData);
            Assert.Equal(1, empty.RangeCount);
            empty.UpdateValues(method);
            Assert.Equal(2, empty.Id);
            Assert.Equal("USP", empty.MethodName);
            Assert.Equal(2, empty.RangeCount);

            var axMethod = new PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.LoadMinWeigh.MinWeighData
            {
                SelectedExpansionFactor = PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.LoadMinWeigh.ExpansionFactor.OneS
            };
            Assert.Equal("1s", axMethod.GetSelectedExpansionFactorForCommand());
        }
    }
}
