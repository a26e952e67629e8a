using System;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses
{
    /// <summary>
    /// A command to the connected instrument failed. The message carries the reason given by the
    /// failing call, if any.
    /// </summary>
    public class CommandFailedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandFailedException"/> class.
        /// </summary>
        public CommandFailedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandFailedException"/> class with a message.
        /// </summary>
        /// <param name="message">Why the command failed.</param>
        public CommandFailedException(string message) : base(message)
        {
        }
    }
}
