namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// An operating time counter of the balance, in days and hours.
    /// </summary>
    public class OperatingHours
    {
        public int Days { get; set; }

        public int Hours { get; set; }
    }
}
