using System;

namespace PRIRONOR.Lars3.Core
{
    /// <summary>
    /// Finds drivers by the full type name of their IDriver class.
    /// </summary>
    public class DriverManager : IDriverManager
    {
        public IDriver GetDriver(string type)
        {
            var driverType = typeof(DriverManager).Assembly.GetType(type);
            if (driverType == null || !typeof(IDriver).IsAssignableFrom(driverType))
                throw new ArgumentException("No driver of type " + type + " is known.", nameof(type));

            return (IDriver)Activator.CreateInstance(driverType);
        }
    }
}
