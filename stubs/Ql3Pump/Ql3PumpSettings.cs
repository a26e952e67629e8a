// Stand-in for the Ql3 pump module (the pressure pump peripheral that part 009 drives over the SICS
// text interface): the settings of the simulated pump (identity, pressure limits, leak, the address
// its LAN interface listens on).
namespace Ql3Pump
{
    /// <summary>
    /// How a <see cref="SimulatedQl3Pump"/> is built and where its <see cref="Ql3PumpServer"/> listens.
    /// Every value can be changed before the pump is created.
    /// </summary>
    public class Ql3PumpSettings
    {
        /// <summary>Address the LAN interface listens on.</summary>
        public string ListenAddress { get; set; } = "127.0.0.1";

        /// <summary>TCP port of the LAN interface; 0 takes a free port (see Ql3PumpServer.Port).</summary>
        public int Port { get; set; }

        /// <summary>Model name (I11).</summary>
        public string Model { get; set; } = "QL3 Pump Module";

        /// <summary>Instrument type (I2).</summary>
        public string InstrumentType { get; set; } = "QL3PumpModule";

        public string SerialNumber { get; set; } = "P000012345";

        /// <summary>Software version and type definition number (TDNR), sent together in I3.</summary>
        public string SoftwareVersion { get; set; } = "1.04";

        public string Tdnr { get; set; } = "30.1.2.3";

        /// <summary>Pressure in bar above which the pump reports overpressure and switches off.</summary>
        public decimal MaxPressure { get; set; } = 0.7m;

        /// <summary>Bar per second the open valve releases when the pump is stopped.</summary>
        public decimal ReleaseRate { get; set; } = 0.5m;

        /// <summary>Bar per second the pressure system loses through a leak (0: tight).</summary>
        public decimal LeakRate { get; set; }

        /// <summary>Leak in bar per second from which the pump reports leakage while holding pressure.</summary>
        public decimal LeakageLimit { get; set; } = 0.001m;

        /// <summary>Simulated seconds that pass per real second (1: real time).</summary>
        public double TimeFactor { get; set; } = 1.0;
    }
}
