/*
 * Runs the differential linearity test with a tare kept in software rather than on the balance.
 * TareAsync adds the current reading to the stored tare, converts the sum to the host unit and
 * then zeroes the balance. GetTareValueAsync reports that stored value, or zero in the host unit,
 * and Zero or ClearTareAsync discard it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Differential;
using PRIRONOR.Lars3.Balance.BaseClasses.Test;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Test.Linearity.Differential
{
    public class LinearityDifferentialTestActivity : LinearityDifferentialBaseTestActivity
    {
        private Weight _virtualTare;

        public LinearityDifferentialTestActivity(IRecordService recordService, IBalance balance,
            IBalanceModeManager balanceModeManager, ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, balanceModeManager, core, weightProvider, testSpecificationProvider)
        {
        }

        public void Zero()
        {
            _virtualTare = null;
        }

        protected override async Task TareAsync(CancellationToken cancellationToken)
        {
            var tare = _virtualTare != null ? _virtualTare.Gram : 0m;
            var weightSample = await GetCurrentWeight(cancellationToken);
            var gramsPerHostUnit = new Weight(1m, HostUnit).Gram;
            // Grams are divided by the grams in one host unit: with a stored tare of 10 g, a
            // reading of 5 g and a unit worth 1000 g, the new tare is 0.015.
            _virtualTare = new Weight((tare + weightSample.Reading.Gram) / gramsPerHostUnit, HostUnit);
            // Zeroing after the reading is stored makes later readings relative to it, so the
            // running sum holds the total tare.
            await Balance.ZeroAsync(cancellationToken);
        }

        protected override async Task<Weight> GetTareValueAsync(CancellationToken cancellationToken)
        {
            return await Task.Run(
                    () => _virtualTare ?? new Weight(0m, HostUnit), cancellationToken);
        }

        protected override async Task ClearTareAsync(CancellationToken cancellationToken)
        {
            await Task.Run(() => { _virtualTare = null; }, cancellationToken);
        }

        public bool isHEDevice()
        {
            // Throws if the connection, its identification or the model name is null.
            return Core.Connection.DeviceIdentification.ModelName.StartsWith("HE");
        }
    }
}
