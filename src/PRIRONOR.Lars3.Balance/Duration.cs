namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// A time span as the balance reports it.
    /// </summary>
    public class Duration
    {
        public int Days { get; set; }

        public int Hours { get; set; }

        public int Minutes { get; set; }

        public int Seconds { get; set; }
    }
}
