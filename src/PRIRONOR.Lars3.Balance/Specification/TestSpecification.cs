/*
 * Holds the two-range description that the specification classes here derive from: divisions D1
 * and D2, capacities Capacity1 and Capacity2, and the unit. The device constructor converts the
 * stored unit of measure and wraps each raw number in a Weight of that unit, while the other
 * constructor takes ready-made weights.
 */
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.Balance.Specification
{
    public class TestSpecification : ITestSpecification
    {
        public Weight D1 { get; }

        public Weight D2 { get; }

        public Weight Capacity1 { get; }

        public Weight Capacity2 { get; }

        public Unit Unit { get; }

        public TestSpecification(Device device)
        {
            var deviceData = device.DeviceConfigurationWeighingData;
            // The unit is set first because each Weight built below is created with it.
            this.Unit = deviceData.UnitOfMeasure.ToUnit();
            this.D1 = new Weight(deviceData.D1, Unit);
            // The second range is optional: a device whose D2 or Capacity2 has no value leaves
            // that property null, as for a single-range balance.
            this.D2 = deviceData.D2.HasValue ? new Weight(deviceData.D2.Value, Unit) : null;
            this.Capacity1 = new Weight(deviceData.Capacity1, Unit);
            this.Capacity2 = deviceData.Capacity2.HasValue ? new Weight(deviceData.Capacity2.Value, Unit) : null;
        }

        public TestSpecification(Weight d1, Weight d2, Weight capacity1, Weight capacity2, Unit unit)
        {
            this.D1 = d1;
            this.D2 = d2;
            this.Capacity1 = capacity1;
            this.Capacity2 = capacity2;
            this.Unit = unit;
        }
    }
}
