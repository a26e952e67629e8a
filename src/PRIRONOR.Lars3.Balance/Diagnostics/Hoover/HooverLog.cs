using System;

namespace PRIRONOR.Lars3.Balance.Diagnostics.Hoover
{
    /// <summary>
    /// One line of the progress log of a Hoover run.
    /// </summary>
    public class HooverLog
    {
        /// <summary>
        /// The state of a log line.
        /// </summary>
        public enum EnumHooverLogState
        {
            Active
        }

        public HooverLog(string message, EnumHooverLogState state, DateTime time)
        {
            Message = message;
            State = state;
            Time = time;
        }

        public string Message { get; }

        public EnumHooverLogState State { get; }

        public DateTime Time { get; }

        public override string ToString()
        {
            return Time.ToString("T") + " " + Message;
        }
    }
}
