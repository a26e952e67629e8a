using System.Diagnostics;
using System.Threading;

namespace inMotionService.time
{
    /// <summary>
    /// Paces a polling loop: each snooze sleeps a short interval and tells whether the current
    /// period is still running. Once a whole period has passed it returns false once and starts the
    /// next period, so the loop does its slower work (such as a timeout check) once per period.
    /// </summary>
    public class Sleepyhead
    {
        private readonly int sleepMs;
        private readonly int periodMs;
        private readonly Stopwatch period = Stopwatch.StartNew();

        /// <param name="sleepMs">Sleep of one snooze in [ms]</param>
        /// <param name="periodMs">Length of one period in [ms]</param>
        public Sleepyhead(int sleepMs, int periodMs)
        {
            this.sleepMs = sleepMs;
            this.periodMs = periodMs;
        }

        /// <summary>
        /// Sleeps one interval. Returns true while the period runs, false when it has elapsed.
        /// </summary>
        public bool snooze()
        {
            Thread.Sleep(sleepMs);

            if (period.ElapsedMilliseconds >= periodMs)
            {
                period.Restart();
                return false;
            }

            return true;
        }
    }
}
