using System;

namespace PRIRONOR.Lars3.Core
{
    /// <summary>
    /// Thrown when the core cannot build a requested instance because of its registrations.
    /// </summary>
    [Serializable]
    public class ConfigurationException : Exception
    {
        public ConfigurationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
