/*
 * One interface usage row: display label, logical device and days in use.
 */
namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno
{
    public class InterfaceUsageCounter
    {
        public string PhysicalInterfaceID { get; set; }

        public LogicalDevice LogicalDeviceID { get; set; }

        public string DaysInUse { get; set; }
    }
}
