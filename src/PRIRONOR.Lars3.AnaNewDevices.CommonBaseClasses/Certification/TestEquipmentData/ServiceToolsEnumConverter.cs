/*
 * Maps text labels for resistor units and temperature sensor types onto their enum values, falling
 * back to a default when nothing matches.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.TestEquipmentData
{
    public static class ServiceToolsEnumConverter
    {
        /// <summary>
        /// Needs an exact, case-sensitive match of the unit symbol; any other text, including null
        /// or "kohm", yields Ohm.
        /// </summary>
        public static EServiceResistorUnit EServiceResistorUnitFromString(string input)
        {
            EServiceResistorUnit outputUnit = EServiceResistorUnit.eServiceResistorUnit_Ohm;
            switch (input)
            {
                case "Ω":
                    outputUnit = EServiceResistorUnit.eServiceResistorUnit_Ohm;
                    break;
                case "kΩ":
                    outputUnit = EServiceResistorUnit.eServiceResistorUnit_kOhm;
                    break;
                case "MΩ":
                    outputUnit = EServiceResistorUnit.eServiceResistorUnit_MOhm;
                    break;
            }
            return outputUnit;
        }

        /// <summary>
        /// Matches by prefix, so "Pt1000 class A" gives PT1000, and unmatched text gives Auto; null
        /// input throws because StartsWith is called on it.
        /// </summary>
        public static EServiceTemperatureType GetEServiceTemperatureTypeFromString(string input)
        {
            var outType = EServiceTemperatureType.eServiceTemperatureType_Auto;
            if (input.StartsWith("NTC 30 kΩ"))
            {
                outType = EServiceTemperatureType.eServiceTemperatureType_NTC30KOM;
            }
            if (input.StartsWith("Pt1000"))
            {
                outType = EServiceTemperatureType.eServiceTemperatureType_PT1000;
            }
            return outType;
        }
    }
}
