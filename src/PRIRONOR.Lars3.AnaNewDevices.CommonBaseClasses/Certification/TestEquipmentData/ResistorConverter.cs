using System;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.TestEquipmentData
{
    /// <summary>
    /// Resistor units are assumed to step by a factor of 1000 in enum order (ohm, kilo, mega).
    /// </summary>
    public static class ResistorConverter
    {
        public static decimal ConvertToOhmsUnit(decimal inputValue, EServiceResistorUnit inputUnit)
        {
            return ConvertValueToTargetUnit(inputValue, inputUnit, EServiceResistorUnit.eServiceResistorUnit_Ohm);
        }

        // a: inputValue
        // A: inputScaler
        // b: outputValue
        // B: outputScaler
        //
        // aA = bB
        // b = a(A/B)
        //
        // A/B = 1000^x: integer, x=0=> A=B, x>0 => B bigger unit etc.
        // x = inputScaler - outputScaler
        //
        // b = a*1000^(inputScaler-OoutputScaler)
        public static decimal ConvertValueToTargetUnit(decimal inputValue, EServiceResistorUnit inputUnit,
            EServiceResistorUnit targetUnit)
        {
            // Example: kOhm to Ohm, with enum values one apart, gives exponent 1, so 2.2 becomes
            // 2200; Ohm to MOhm gives exponent -2, so 4700 becomes 0.0047.
            var exponent = (int)inputUnit - (int)targetUnit;

            // Math.Pow works in double before the cast to decimal; for these small exponents the
            // powers of 1000 are exact.
            var outputValue = inputValue * (decimal)Math.Pow(1000, exponent);
            return outputValue;
        }

    }
}
