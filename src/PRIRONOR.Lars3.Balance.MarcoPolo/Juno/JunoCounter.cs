/*
 * One statistics row parsed by BalanceStatistics: name, index and data text.
 */
namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno
{
    public class JunoCounter
    {
        public StatisticsName Name { get; set; }

        public string Index { get; set; }

        public string DataParameter { get; set; }
    }
}
