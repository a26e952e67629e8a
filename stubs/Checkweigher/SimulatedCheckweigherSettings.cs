// Stand-in for the checkweigher that parts 005 and 011 service (its command interface and its file
// area, run as a local demo installation): the settings of the simulated checkweigher (identity,
// lanes, counters, the folder of its file area, the address its command interface listens on).
using System.Collections.Generic;
using System.IO;

namespace CheckweigherSimulation
{
    /// <summary>
    /// How a <see cref="SimulatedCheckweigher"/> is built and where its <see cref="CheckweigherServer"/>
    /// listens. Every value can be changed before the checkweigher is created.
    /// </summary>
    public class SimulatedCheckweigherSettings
    {
        /// <summary>Address the command interface listens on.</summary>
        public string ListenAddress { get; set; } = "127.0.0.1";

        /// <summary>TCP port of the command interface (the program connects to 9002); 0 takes a free port.</summary>
        public int Port { get; set; } = 9002;

        /// <summary>
        /// Folder of the file area (the local demo installation the program reads through its demo
        /// file store). A new folder under the temp folder unless set.
        /// </summary>
        public string FileRoot { get; set; } = Path.Combine(Path.GetTempPath(), "checkweigher-" + Path.GetRandomFileName());

        public string SerialNumber { get; set; } = "CW00012345";

        public string Model { get; set; } = "C3570";

        public string SoftwareRevision { get; set; } = "4.2.1";

        public string OSVersion { get; set; } = "10.0.17763";

        public string MainVersion { get; set; } = "4.2.1.17";

        public string ControllerVersion { get; set; } = "2.8.0";

        /// <summary>Operating hours with power on, and with the belt motor on, when the simulation starts.</summary>
        public decimal PowerOnHours { get; set; } = 1520m;

        public decimal MotorOnHours { get; set; } = 870m;

        /// <summary>The weighing lanes; each has its own load cell.</summary>
        public List<SimulatedLane> Lanes { get; set; } = new List<SimulatedLane>
        {
            new SimulatedLane { Text = "Lane 1", LoadcellSerialNumber = "LC0001001" },
            new SimulatedLane { Text = "Lane 2", LoadcellSerialNumber = "LC0001002", SensitivityErrorPpm = 400m }
        };

        /// <summary>
        /// The shared secret the service login codes are built with (the same as the program's
        /// Authenticator). Without it every login is refused.
        /// </summary>
        public string ServiceSecret { get; set; }
    }

    /// <summary>
    /// One weighing lane of the simulated checkweigher.
    /// </summary>
    public class SimulatedLane
    {
        public string Text { get; set; } = "Lane";

        public string WeightUnit { get; set; } = "g";

        public string LoadcellType { get; set; } = "WMS3";

        public string LoadcellTypeText { get; set; } = "Weigh module 3 kg";

        public string LoadcellSerialNumber { get; set; } = "LC0000000";

        public string LoadcellSoftwareVersion { get; set; } = "1.6.2";

        /// <summary>Weighing range in the lane's unit and its readability.</summary>
        public decimal Capacity { get; set; } = 3000m;

        public decimal Readability { get; set; } = 0.1m;

        /// <summary>Nominal weight of the product the lane is set up for.</summary>
        public decimal NominalWeight { get; set; } = 500m;

        /// <summary>Test weight used when an order names none.</summary>
        public decimal TestWeight { get; set; } = 500m;

        /// <summary>Relative error of the load cell's sensitivity in ppm: what a test weight reads too high.</summary>
        public decimal SensitivityErrorPpm { get; set; }
    }
}
