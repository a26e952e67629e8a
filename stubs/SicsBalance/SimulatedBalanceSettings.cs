// Stand-in for a laboratory balance with the SICS text interface (the balances the SICS client of
// part 018 talks to): the settings of the simulated balance (identity, capacity, built-in weights,
// the address its LAN interface listens on, its factory values).
using System.Collections.Generic;

namespace SicsBalance
{
    /// <summary>
    /// How a <see cref="SimulatedBalance"/> is built and where its <see cref="SicsBalanceServer"/>
    /// listens. Every value can be changed before the balance is created.
    /// </summary>
    public class SimulatedBalanceSettings
    {
        /// <summary>Address the LAN interface listens on.</summary>
        public string ListenAddress { get; set; } = "127.0.0.1";

        /// <summary>TCP port of the LAN interface; 0 takes a free port (see SicsBalanceServer.Port).</summary>
        public int Port { get; set; }

        public string Model { get; set; } = "XPR205";

        public string SerialNumber { get; set; } = "B123456789";

        /// <summary>Software version and type definition number (TDNR) of the balance.</summary>
        public string SoftwareVersion { get; set; } = "2.10";

        public string Tdnr { get; set; } = "1.2.3.4.5";

        /// <summary>Maximum load in gram.</summary>
        public decimal Capacity { get; set; } = 220m;

        /// <summary>Decimals of the weight in gram (4 = 0.1 mg).</summary>
        public int Decimals { get; set; } = 4;

        /// <summary>Number of built-in weights and the mass of each in gram.</summary>
        public int BuiltInWeights { get; set; } = 2;

        public decimal BuiltInWeightMass { get; set; } = 100m;

        /// <summary>A modular balance reports a weighing bridge and a terminal in I14.</summary>
        public bool Modular { get; set; }

        /// <summary>
        /// The model designations a modular balance reports for its weighing bridge (kept as XP0301,
        /// which a type data load writes) and its terminal; none: the model.
        /// </summary>
        public string BridgeModel { get; set; }

        public string TerminalModel { get; set; }

        /// <summary>The terminal's serial number (written by XA1004); none: "T" and the bridge's.</summary>
        public string TerminalSerialNumber { get; set; }

        /// <summary>
        /// Range around the factory zero in percent of the capacity within which Z zeroes the
        /// balance; a moisture analyzer zeroes under any load on its pan (100).
        /// </summary>
        public decimal ZeroRangePercent { get; set; } = 2m;

        /// <summary>
        /// The terminal parts that are faulty, by the XU command of their test (e.g. "XU0017" the
        /// buzzer): the operator sees such a test fail.
        /// </summary>
        public HashSet<string> TerminalFaults { get; } = new HashSet<string>();

        /// <summary>Number of SI readings that are still dynamic after the load changed.</summary>
        public int SettlingReadings { get; set; } = 2;

        /// <summary>Whether the balance refuses to unlock command sets (it must be switched manually).</summary>
        public bool RefusesUnlock { get; set; }

        /// <summary>
        /// Whether the balance takes the service commands (XP0624) in its SICS mode (XP0600 0) as
        /// in service mode, as the AX, MX and UMX balances do.
        /// </summary>
        public bool ServiceCommandsInSicsMode { get; set; }

        /// <summary>Load cell temperature in °C.</summary>
        public decimal Temperature { get; set; } = 22.5m;

        /// <summary>
        /// Sensitivity error of the load cell in ppm of the load until an internal adjustment
        /// (C3) corrects it.
        /// </summary>
        public decimal SensitivityErrorPpm { get; set; }

        /// <summary>
        /// Signal of the empty pan in gram until a factory zero adjustment (XP0605) takes it as
        /// the factory zero.
        /// </summary>
        public decimal ZeroDrift { get; set; }

        /// <summary>
        /// Linearity error in gram at half the capacity until a linearity adjustment (XP0622).
        /// </summary>
        public decimal LinearityErrorGram { get; set; }

        /// <summary>Position sensor readings at the upper and lower height stop of a dosing head.</summary>
        public decimal UpperHeightStop { get; set; } = 0.12m;

        public decimal LowerHeightStop { get; set; } = -0.10m;

        /// <summary>
        /// Factory values of the plain settings: command code and its stored values, e.g.
        /// "M02" = { "2" }. They are read back as the balance holds them and can be written.
        /// </summary>
        public Dictionary<string, string[]> FactorySettings { get; } = new Dictionary<string, string[]>
        {
            { "M01", new[] { "0" } },      // weighing mode
            { "M02", new[] { "0" } },      // environment
            { "M03", new[] { "1" } },      // auto zero on
            { "M11", new[] { "50" } },     // beep volume
            { "M19", new[] { "200.0000", "g" } }, // external adjustment weight
            { "M20", new[] { "100.0000", "g" } }, // external test weight
            { "M23", new[] { "0" } },      // readability
            { "M29", new[] { "2" } },      // value release
            { "M34", new[] { "1" } },      // min weigh method
            { "M37", new[] { "100" } },    // draft shield opening width in percent
            { "WS", new[] { "0" } },       // draft shield doors closed
            { "I28", new[] { "0" } },      // levelled
            { "XA1001", new[] { "PRT" } }, // terminal type
            { "XM0007", new[] { "HW-4711" } },
            { "XM0010", new[] { "31" } },  // weighing modes available (bitset)
            { "XM0011", new[] { "31" } },  // environments available
            { "XM0012", new[] { "31" } },  // value releases available
            { "XM1022", new[] { "1" } },   // service reminder on
            { "XM1030", new[] { "365" } }, // service interval in days
            { "XM1001", new[] { "0", "0", "0" } },
            { "XM1002", new[] { "0", "0", "0" } },
            { "XM1003", new[] { "0", "0", "0" } },
            { "XM1007", new[] { "01", "01", "2030" } },
            { "XM1013", new[] { "" } },
            { "XM1077", new[] { "0", "0", "2", "1" } },
            { "XM1084", new[] { "0", "0", "2", "1", "0" } },
            { "XM2017", new[] { "PCB-0815" } },
            { "XP0107", new[] { "0.5" } },
            { "XP0197", new[] { "1", "0.02", "0" } },
            { "XP0305", new[] { "C-12345" } },
            { "XP0306", new[] { "15", "03", "2021" } },
            { "XP0313", new[] { "0" } },
            { "XP0314", new[] { "FC-7" } },
            { "XP0317", new[] { "0" } },   // definition unit g
            { "XP0320", new[] { "11", "0" } }, // selectable units g, kg, mg; factory unit g
            { "XP0322", new[] { "0", "0" } },
            { "XP0323", new[] { "0" } },
            { "XP0325", new[] { "1.0002" } },
            { "XP0333", new[] { "1" } },
            { "XP0336", new[] { "7" } },
            { "XP0330", new[] { "0", "0", "2" } }, // auto zero configuration (2: changeable)
            { "XP0348", new[] { "31" } },
            { "XP0357", new[] { "2" } },
            { "XP0361", new[] { "LC-778899" } },
            { "XP0366", new[] { "0" } },
            { "XP0371", new[] { "31" } },
            { "XP0372", new[] { "31" } },
            { "XP0393", new[] { "30012345" } },
            { "XP0700", new[] { "0", "0" } },
            { "XP0959", new[] { "1023" } },
            { "XP2301", new[] { "0" } },
            { "XU1000", new[] { "0" } },
        };

        /// <summary>
        /// Factory rows of the indexed settings: command code, number of key arguments, rows (keys
        /// followed by values). A read with the keys returns one row, fewer keys list the rows
        /// that start with them, more arguments write a row.
        /// </summary>
        public List<IndexedSetting> FactoryTables { get; } = new List<IndexedSetting>
        {
            new IndexedSetting("M14", 1, new[] { "0", "English" }, new[] { "1", "Deutsch" }, new[] { "2", "Francais" }),
            new IndexedSetting("LH01", 1, new[] { "1", "5" }),
            // M21: unit of the host (0) and of the display (1), as unit ids (0 = g)
            new IndexedSetting("M21", 1, new[] { "0", "0" }, new[] { "1", "0" }),
            // adjustment states: 0 = active, 1 = not active
            new IndexedSetting("XP0201", 1, new[] { "0", "0" }),
            new IndexedSetting("XP0207", 1, new[] { "0", "0" }),
            new IndexedSetting("XP0208", 1, new[] { "0", "0" }),
            new IndexedSetting("XP0209", 1, new[] { "0", "0" }),
            new IndexedSetting("XP0216", 1, new[] { "0", "0" }),
            new IndexedSetting("XP0234", 1, new[] { "0", "1" }),
            new IndexedSetting("XP0239", 1, new[] { "0", "0" }),
            new IndexedSetting("XP0244", 1, new[] { "0", "1" }, new[] { "1", "1.01" }, new[] { "2", "5.00" }, new[] { "3", "2.00" }, new[] { "13", "9.19" }),
            new IndexedSetting("XP0324", 1, new[] { "0", "200.0000", "g" }),
            // XP1700 block 7: linearity adjustment method (0 five points, 1 three points external, 2 internal)
            new IndexedSetting("XP1700", 1, new[] { "7", "1" }),
            new IndexedSetting("XM1004", 1, new[] { "1", "USP", "0.10" }),
            new IndexedSetting("XM1005", 2, new[] { "1", "1", "0.0000", "0.0820" }),
            new IndexedSetting("XM1006", 2, new[] { "1", "0", "0" }, new[] { "1", "1", "0" }, new[] { "1", "2", "2" }, new[] { "1", "3", "1" }),
            new IndexedSetting("XM1014", 1, new[] { "0", "Service provider" }),
            new IndexedSetting("XM1110", 1, new[] { "1", "Profile 1", "1", "0", "0", "2", "1", "0" }),
            new IndexedSetting("XM1111", 1, new[] { "1", "CERT-1", "2024-01-10", "2025-01-10", "0.0820", "0" }),
        };
    }

    /// <summary>
    /// A setting stored in rows with key arguments.
    /// </summary>
    public class IndexedSetting
    {
        public IndexedSetting(string code, int keyCount, params string[][] rows)
        {
            Code = code;
            KeyCount = keyCount;
            Rows = new List<string[]>(rows);
        }

        public string Code { get; }

        public int KeyCount { get; }

        public List<string[]> Rows { get; }
    }
}
