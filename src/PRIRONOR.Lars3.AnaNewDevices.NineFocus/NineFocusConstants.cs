/*
 * Collects the fixed lookup data for the NineFocus device work: setting addresses, tolerance
 * texts, result labels, an as-found/as-left mode, and two tables keyed by NineFocusTest. The
 * tables give each test a method-name string and a certification tool type. No state is kept
 * between calls. Every getter builds or reads its value when it is called, so the class needs no
 * setup and has no required call order. The two dictionaries and the invalid-character array are
 * rebuilt on each read, so a caller that changes a returned copy affects only that copy.
 */
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus
{
    /// <summary>
    /// Only static members are declared here, so callers reach everything through the type name.
    /// Nothing in the class sets the values at run time; changing one means editing the literal or
    /// the resource it reads.
    /// </summary>
    public class NineFocusConstants
    {
        /// <summary>
        /// These are dotted address strings, with the device-setup settings under "Setup.Device"
        /// and the service settings under "Service". Each expression-bodied getter returns the same
        /// literal every time, so comparing against these values is stable across calls.
        /// </summary>
        public static string SerialNumberPropertyAddress => "Setup.Device.InstrumentSNR";
        public static string InstrumentTypePropertyAddress => "Setup.Device.InstrumentType";
        public static string SWApplicationVersionCellCountAndViabilityPropertyAddress => "Setup.Device.SWApplicationCCV";
        public static string SWApplicationVersionCellCountPropertyAddress => "Setup.Device.SWApplicationCC";
        public static string SWAlgoVersionCellCountAndViabilityPropertyAddress => "Setup.Device.SWAlgorithmCCV";
        public static string SWAlgoVersionCellCountPropertyAddress => "Setup.Device.SWAlgorithmCC";
        public static string SWPlatformVersionPropertyAddress => "Setup.Device.SWPlatform";
        /// <summary>
        /// The service-group addresses share the "Service." prefix and sit at one level below it,
        /// unlike the setup addresses, which sit two levels deep.
        /// </summary>
        public static string StoreResultOnOffPropertyAddress => "Service.SaveResult";
        public static string LastServiceDatePropertyAddress => "Service.LastServiceDate";
        public static string NextServiceDatePropertyAddress => "Service.NextServiceDate";
        public static string ServiceLifePropertyAddress => "Service.ServiceLife";
        public static string ServiceContactPropertyAddress => "Service.Contact";

        /// <summary>
        /// Each tolerance is plain text made of a number, a space and a unit ("0.1 mV", "0.5 %",
        /// "0.1 °C"), not a numeric value. Anything that compares against them has to split off and
        /// parse the number itself. Both temperature tolerances are the same "0.1 °C" text, but
        /// they are separate members, so each can be changed on its own.
        /// </summary>
        public static string PredefinedTolerance_xxxPhRedox_pHmV => "0.1 mV";
        public static string PredefinedTolerance_xxxPhRedox_HighImpedance => "1.9 mV";
        public static string PredefinedTolerance_xxxPhRedox_Temperature => "0.1 °C";
        public static string PredefinedTolerance_xxxCond_ConductivityInput => "0.5 %";
        public static string PredefinedTolerance_xxxCond_Temperature => "0.1 °C";

        /// <summary>
        /// Unlike the constants above, these labels are read from the NineFocusText resources on
        /// every access. They therefore follow whatever culture those resources use at the moment
        /// of the call, and they are not fixed literals.
        /// </summary>
        public static string PredefinedResultLabels_ExtTempInput { get { return NineFocusText.ExternalTemperatureInput; } }
        public static string PredefinedResultLabels_IntTempInput { get { return NineFocusText.InternalTemperatureInput; } }
        public static string PredefinedResultLabels_TempInput { get { return NineFocusText.TemperatureInput; } }
        public static string PredefinedResultLabels_ConductivityInput { get { return NineFocusText.ConductivityInput; } }
        public static string PredefinedResultLabels_PhMv_HIGH_IMPEDANCE { get { return NineFocusText.pHmVInputHighImpedanceTest; } }
        public static string PredefinedResultLabels_PhMv_Input { get { return NineFocusText.pHmVInput; } }

        /// <summary>
        /// The two members have no explicit values, so AsFound is 0 and AsLeft is 1. A
        /// default-initialized field of this type therefore reads as AsFound.
        /// </summary>
        public enum AsFoundAsLeftMode
        {
            /// <summary>
            /// The Display attribute names a resource key in NineFocusText rather than literal
            /// text. Code that reads display names through DataAnnotations gets the localized
            /// string, and renaming the resource key without updating Name breaks that lookup.
            /// </summary>
            [Display(ResourceType = typeof(NineFocusText), Name = "AsFound")]
            AsFound,
            [Display(ResourceType = typeof(NineFocusText), Name = "AsLeft")]
            AsLeft
        }

        /// <summary>
        /// Maps each of the 60 listed tests to a method-name string. The keys fall into groups:
        /// hardware checks, input tests, side-board tests, adjustments, maintenance, function tests
        /// and calibrations. The indexer throws KeyNotFoundException for a test not listed here, so
        /// TryGetValue is the safer read for an arbitrary NineFocusTest.
        /// </summary>
        public static Dictionary<NineFocusTest, string> MethodName
        {
            get
            {
                // The collection initializer calls Add for each pair, so a repeated key would
                // throw ArgumentException on every read of this property. Values, by contrast, do
                // repeat. Ntc30kAdjustment and PhNtc30kAdjustment share one string, and each
                // maintenance entry reuses the string of a test entry, for example
                // ConductivityMaintenance and ConductivityTest. A reverse lookup from string to
                // test is therefore not one-to-one.
                return new Dictionary<NineFocusTest, string>
                {
                    {NineFocusTest.DisplayColorTest, "SpHNFFTmDIS"},
                    {NineFocusTest.DisplayTouchTest, "SpHNFFTmTP"},
                    {NineFocusTest.BeepTest, "SpHNFFTmBP"},
                    {NineFocusTest.EthernetTest, "SpHNFFTmLAN"},
                    {NineFocusTest.UsbTest, "SpHNFFTmUSB"},
                    {NineFocusTest.StirrerTest, "SpHNFFTmSTR"},
                    {NineFocusTest.HardKeysTest, "SpHNFFTmHK"},
                    {NineFocusTest.DigitalInputTest, "SpHNFFTmDIN"},
                    {NineFocusTest.PressureSensorTest, "SpHNFFTPRSS"},

                    {NineFocusTest.PhMvTest, "SpHAMMTSpMV"},
                    {NineFocusTest.Ntc30kTest, "SpHAMMTSpNTC"},
                    {NineFocusTest.Pt1000Test, "SpHAMMTSpPT"},
                    {NineFocusTest.ConductivityTest, "SpHAMMTScRES"},
                    {NineFocusTest.USP645Test,"NotDefined!!!!"},
                    {NineFocusTest.InternalNtc30kTest, "SpHAMMTScINT"},
                    {NineFocusTest.ExternalNtc30kTest, "SpHAMMTScEXT"},

                    {NineFocusTest.SbPhRedoxMvTest, "SpHADBTSpMV"},
                    {NineFocusTest.SbPhRedoxNtc30kTest, "SpHADBTSpNTC"},
                    {NineFocusTest.SbCondMvTest, "SpHADBTScRES"},
                    {NineFocusTest.SbCondNtc30kTest, "SpHADBTScNTC"},
                    
                    {NineFocusTest.PhMvAdjustment, "SpHAMMAJpMV" },
                    {NineFocusTest.Ntc30kAdjustment, "SpHAMMAJpNTC" },
                    {NineFocusTest.Pt1000Adjustment, "SpHAMMAJpPT" },
                    {NineFocusTest.InclNtc30kAdjustment, "SpHAMMAJcRNT" },
                    {NineFocusTest.ExternalNtc30kAdjustment, "SpHAMMAJcEXT" },
                    {NineFocusTest.PhNtc30kAdjustment, "SpHAMMAJpNTC" },
                    {NineFocusTest.SbDesPhRedoxMvAdjustment, "SpHADBAJpMV" },
                    {NineFocusTest.SbDesPhRedoxNtc30kAdjustment, "SpHADBAJpNTC" },
                    {NineFocusTest.SbDesCondNtc30kAdjustment, "SpHADBAJcRNT" },

                    {NineFocusTest.AmmPhRedoxIonMvMaintenance, "SpHAMMTSpMV" },
                    {NineFocusTest.AmmPhRedoxIonPhNtc30kMaintenance, "SpHAMMTSpNTC" },
                    {NineFocusTest.AmmPhRedoxIonPhPt1000Maintenance, "SpHAMMTSpPT" },
                    {NineFocusTest.ConductivityMaintenance, "SpHAMMTScRES" },
                    {NineFocusTest.InternalNtc30kMaintenance, "SpHAMMTScINT" },
                    {NineFocusTest.ExternalNtc30kMaintenance, "SpHAMMTScEXT" },
                    {NineFocusTest.SbDesPhRedoxMvMaintenance, "SpHADBTSpMV" },
                    {NineFocusTest.SbDesPhRedoxNtc30kMaintenance, "SpHADBTSpNTC" },
                    {NineFocusTest.SbDesConductivityMaintenance, "SpHADBTScRES" },
                    {NineFocusTest.SbDesNtc30kMaintenance, "SpHADBTScNTC" },

                    {NineFocusTest.AmmPhRedoxIonMvFunctionTest, "SpHAMMITpMV" },
                    {NineFocusTest.AmmPhRedoxIonPhNtc30kFunctionTest, "SpHAMMITpNTC" },
                    {NineFocusTest.AmmPhRedoxIonPhPt1000FunctionTest, "SpHAMMITpPT" },
                    {NineFocusTest.ConductivityFunctionTest, "SpHAMMITcRES" },
                    {NineFocusTest.InternalNtc30kFunctionTest, "SpHAMMITcINT" },
                    {NineFocusTest.ExternalNtc30kFunctionTest, "SpHAMMITcEXT" },
                    {NineFocusTest.SbDesPhRedoxMvFunctionTest, "SpHADBITpMV" },
                    {NineFocusTest.SbDesPhRedoxNtc30kFunctionTest, "SpHADBITpNTC" },
                    {NineFocusTest.SbDesConductivityFunctionTest, "SpHADBITcRES" },
                    {NineFocusTest.SbDesCondNtc30kFunctionTest, "SpHADBITcNTC" },
                    {NineFocusTest.DoCapVerificationTest, "SpHADBIToCPV" },


                    {NineFocusTest.AmmCondConductivityCalibration, "SpHAMMCAcRES" },
                    {NineFocusTest.AmmCondExternalNtc30kCalibration, "SpHAMMCAcEXT" },
                    {NineFocusTest.AmmCondInternalNtc30kCalibration, "SpHAMMCAcINT" },
                    {NineFocusTest.AmmPhRedoxIonPhMvCalibration, "SpHAMMCApMV" },
                    {NineFocusTest.AmmPhRedoxIonNtc30kCalibration, "SpHAMMCApNTC" },
                    {NineFocusTest.AmmPhRedoxIonPt1000Calibration, "SpHAMMCApPT" },
                    {NineFocusTest.SbDesCondConductivityCalibration, "SpHADBCAcRES" },
                    {NineFocusTest.SbDesCondNtc30kCalibration, "SpHADBCAcNTC" },
                    {NineFocusTest.SbDesPhRedoxPhMvCalibration, "SpHADBCApMV" },
                    {NineFocusTest.SbDesPhRedoxNtc30kCalibration, "SpHADBCApNTC" }
                };
            }
        }

        /// <summary>
        /// Lists the same 60 tests as MethodName, in the same order, and gives each the
        /// certification tool it expects. Reading both tables with one key therefore yields a
        /// method name and a tool type together. A test added to one table but not the other makes
        /// one of the two lookups throw for that key.
        /// </summary>
        public static Dictionary<NineFocusTest, CertificationToolType> ToolTypeDirectory
        {
            get
            {
                // All nine hardware checks and DoCapVerificationTest map to None. Every input
                // test, side-board test and adjustment maps to Unknown. In the maintenance,
                // function-test and calibration groups, every mV entry maps to
                // CertifiedDigitalVoltmeter, as with AmmPhRedoxIonPhMvCalibration. Both
                // conductivity maintenance entries map to SevenConductivityIsfetKit, while the
                // conductivity function tests and calibrations stay Unknown. The temperature
                // entries are mixed: AmmPhRedoxIonNtc30kCalibration gets MeterCalibrationKit, but
                // AmmPhRedoxIonPt1000Calibration and InternalNtc30kFunctionTest are Unknown. The
                // tool type cannot be inferred from the sensor name alone.
                return new Dictionary<NineFocusTest, CertificationToolType>
                {
                    { NineFocusTest.DisplayColorTest , CertificationToolType.None },
                    { NineFocusTest.DisplayTouchTest , CertificationToolType.None },
                    { NineFocusTest.BeepTest , CertificationToolType.None },
                    { NineFocusTest.EthernetTest , CertificationToolType.None },
                    { NineFocusTest.UsbTest , CertificationToolType.None },
                    { NineFocusTest.StirrerTest , CertificationToolType.None },
                    { NineFocusTest.HardKeysTest , CertificationToolType.None },
                    { NineFocusTest.DigitalInputTest , CertificationToolType.None },
                    { NineFocusTest.PressureSensorTest , CertificationToolType.None },

                    { NineFocusTest.PhMvTest , CertificationToolType.Unknown },
                    { NineFocusTest.Ntc30kTest , CertificationToolType.Unknown  },
                    { NineFocusTest.Pt1000Test , CertificationToolType.Unknown  },
                    { NineFocusTest.ConductivityTest , CertificationToolType.Unknown  },
                    { NineFocusTest.USP645Test, CertificationToolType.Unknown },
                    { NineFocusTest.InternalNtc30kTest , CertificationToolType.Unknown  },
                    { NineFocusTest.ExternalNtc30kTest , CertificationToolType.Unknown  },

                    { NineFocusTest.SbPhRedoxMvTest , CertificationToolType.Unknown  },
                    { NineFocusTest.SbPhRedoxNtc30kTest , CertificationToolType.Unknown  },
                    { NineFocusTest.SbCondMvTest , CertificationToolType.Unknown  },
                    { NineFocusTest.SbCondNtc30kTest , CertificationToolType.Unknown  },

                    { NineFocusTest.PhMvAdjustment , CertificationToolType.Unknown },
                    { NineFocusTest.Ntc30kAdjustment , CertificationToolType.Unknown },
                    { NineFocusTest.Pt1000Adjustment , CertificationToolType.Unknown },
                    { NineFocusTest.InclNtc30kAdjustment , CertificationToolType.Unknown },
                    { NineFocusTest.ExternalNtc30kAdjustment , CertificationToolType.Unknown },
                    { NineFocusTest.PhNtc30kAdjustment , CertificationToolType.Unknown },
                    { NineFocusTest.SbDesPhRedoxMvAdjustment , CertificationToolType.Unknown },
                    { NineFocusTest.SbDesPhRedoxNtc30kAdjustment , CertificationToolType.Unknown },
                    { NineFocusTest.SbDesCondNtc30kAdjustment , CertificationToolType.Unknown },

                    {NineFocusTest.AmmPhRedoxIonMvMaintenance, CertificationToolType.CertifiedDigitalVoltmeter },
                    {NineFocusTest.AmmPhRedoxIonPhNtc30kMaintenance, CertificationToolType.MeterCalibrationKit },
                    {NineFocusTest.AmmPhRedoxIonPhPt1000Maintenance, CertificationToolType.MeterCalibrationKit },
                    {NineFocusTest.ConductivityMaintenance, CertificationToolType.SevenConductivityIsfetKit },
                    {NineFocusTest.InternalNtc30kMaintenance, CertificationToolType.MeterCalibrationKit },
                    {NineFocusTest.ExternalNtc30kMaintenance, CertificationToolType.MeterCalibrationKit },
                    {NineFocusTest.SbDesPhRedoxMvMaintenance, CertificationToolType.CertifiedDigitalVoltmeter },
                    {NineFocusTest.SbDesPhRedoxNtc30kMaintenance, CertificationToolType.MeterCalibrationKit },
                    {NineFocusTest.SbDesConductivityMaintenance, CertificationToolType.SevenConductivityIsfetKit },
                    {NineFocusTest.SbDesNtc30kMaintenance, CertificationToolType.MeterCalibrationKit },

                    {NineFocusTest.AmmPhRedoxIonMvFunctionTest, CertificationToolType.CertifiedDigitalVoltmeter },
                    {NineFocusTest.AmmPhRedoxIonPhNtc30kFunctionTest, CertificationToolType.MeterCalibrationKit },
                    {NineFocusTest.AmmPhRedoxIonPhPt1000FunctionTest, CertificationToolType.MeterCalibrationKit },
                    {NineFocusTest.ConductivityFunctionTest, CertificationToolType.Unknown },
                    {NineFocusTest.InternalNtc30kFunctionTest, CertificationToolType.Unknown },
                    {NineFocusTest.ExternalNtc30kFunctionTest, CertificationToolType.Unknown },
                    {NineFocusTest.SbDesPhRedoxMvFunctionTest, CertificationToolType.CertifiedDigitalVoltmeter },
                    {NineFocusTest.SbDesPhRedoxNtc30kFunctionTest, CertificationToolType.MeterCalibrationKit },
                    {NineFocusTest.SbDesConductivityFunctionTest, CertificationToolType.Unknown },
                    {NineFocusTest.SbDesCondNtc30kFunctionTest, CertificationToolType.MeterCalibrationKit },
                    {NineFocusTest.DoCapVerificationTest, CertificationToolType.None },


                    {NineFocusTest.AmmCondConductivityCalibration, CertificationToolType.Unknown },
                    {NineFocusTest.AmmCondExternalNtc30kCalibration, CertificationToolType.MeterCalibrationKit },
                    {NineFocusTest.AmmCondInternalNtc30kCalibration, CertificationToolType.Unknown },
                    {NineFocusTest.AmmPhRedoxIonPhMvCalibration, CertificationToolType.CertifiedDigitalVoltmeter },
                    {NineFocusTest.AmmPhRedoxIonNtc30kCalibration, CertificationToolType.MeterCalibrationKit },
                    {NineFocusTest.AmmPhRedoxIonPt1000Calibration, CertificationToolType.Unknown },
                    {NineFocusTest.SbDesCondConductivityCalibration, CertificationToolType.Unknown },
                    {NineFocusTest.SbDesCondNtc30kCalibration, CertificationToolType.MeterCalibrationKit },
                    {NineFocusTest.SbDesPhRedoxPhMvCalibration, CertificationToolType.CertifiedDigitalVoltmeter },
                    {NineFocusTest.SbDesPhRedoxNtc30kCalibration, CertificationToolType.MeterCalibrationKit },
                };
            }
        }

        /// <summary>
        /// Returns a new eleven-element array on each read. The set holds the nine characters
        /// Windows rejects in file names (backslash, slash, colon, asterisk, question mark, double
        /// quote, pipe, less-than, greater-than), plus the single quote and the ampersand. Because
        /// the array is fresh each time, a caller that sorts or overwrites it cannot change what
        /// the next caller receives.
        /// </summary>
        public static char[] InvalidCharacters => new char[] { '\\', '/', ':', '*', '?', '\'', '"', '|', '&', '<', '>' };
    }
}
