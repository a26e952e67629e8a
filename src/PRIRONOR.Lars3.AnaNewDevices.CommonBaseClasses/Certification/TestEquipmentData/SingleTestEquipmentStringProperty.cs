/*
 * Wraps a TestEquipmentStringInfo as a string property and exposes its unit, nominal value and
 * certified value alongside what the base property provides.
 */
using System;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.SevenDirect;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.TestEquipmentData
{
    public class SingleTestEquipmentStringProperty : SingleStringBaseProperty
    {
        private readonly TestEquipmentStringInfo _temperatureResistorInfo;

        /// <summary>
        /// These read straight through to the wrapped info on every access, so they reflect later
        /// changes to it instead of values fixed at construction.
        /// </summary>
        public EServiceResistorUnit Unit => _temperatureResistorInfo.Unit;
        public String NominalValue => _temperatureResistorInfo.NominalValue;
        public String CertifiedValue => _temperatureResistorInfo.CertifiedValue;

        public SingleTestEquipmentStringProperty(TestEquipmentStringInfo temperatureResistorInfo) : base(temperatureResistorInfo)
        {
            _temperatureResistorInfo = temperatureResistorInfo;
        }
    }
}
