namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.PxManTests.PxPressureLeakageTests
{
    /// <summary>
    /// One measured value of a PX pressure test as shown and recorded: its name, the value, its
    /// limits and whether it lay within them.
    /// </summary>
    public class PressureLeakageTestResultItem
    {
        public string itemName { get; set; }
        public double value { get; set; }
        public double minLimit { get; set; }
        public double maxLimit { get; set; }
        public bool success { get; set; }
    }
}
