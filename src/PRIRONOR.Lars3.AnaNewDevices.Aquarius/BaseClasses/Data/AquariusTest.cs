/*
 * Names every functional test, adjustment and calibration the Aquarius screens can run, each with
 * a localized title from AquariusText read through its Display attribute. Test lists and
 * activities pick an entry as their test type, as the piston force V2 list and activity both do.
 * Members have no explicit numbers, so each value is its position, and inserting or reordering
 * members shifts every later value wherever numbers are stored or compared. Several members share
 * a title key, so the shown text alone does not identify a test.
 */
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data
{
    public enum AquariusTest
    {
        /// <summary>
        /// First member, so it is value 0 and the default of any unset AquariusTest; an unassigned
        /// test type reads as the main device functional test.
        /// </summary>
        [Display(ResourceType = typeof(AquariusText), Name = "EvaVxTitle")]
        MainDeviceFunctionalTest,
        [Display(ResourceType = typeof(AquariusText), Name = "DDrivesTitle")]
        DDriveFunctionalTest,
        [Display(ResourceType = typeof(AquariusText), Name = "DSensM143Title")]
        DSensFunctionalTest,
        [Display(ResourceType = typeof(AquariusText), Name = "BuretteTitle")]
        BuretteFunctionalTest,
        /// <summary>
        /// Uses the DSensAdjustment title key, as does the next member, so DDriveAdjustment and
        /// DSensAdjustment show identical text.
        /// </summary>
        [Display(ResourceType = typeof(AquariusText), Name = "DSensAdjustment")]
        DDriveAdjustment,
        [Display(ResourceType = typeof(AquariusText), Name = "DSensAdjustment")]
        DSensAdjustment,
        [Display(ResourceType = typeof(AquariusText), Name = "InternalStirrerTitle")]
        InternalStirrer,
        [Display(ResourceType = typeof(AquariusText), Name = "UsbTitle")]
        Usb,
        [Display(ResourceType = typeof(AquariusText), Name = "SensorInputTitle")]
        SensorInput,
        [Display(ResourceType = typeof(AquariusText), Name = "EthernetInterfaceTitle")]
        EthernetInterface,
        [Display(ResourceType = typeof(AquariusText), Name = "PowerSupplyTitle")]
        PowerSupply,
        [Display(ResourceType = typeof(AquariusText), Name = "TerminalTitle")]
        Terminal,
        [Display(ResourceType = typeof(AquariusText), Name = "DPumpTitle")]
        DPump,
        [Display(ResourceType = typeof(AquariusText), Name = "ActorBusTitle")]
        ActorBus,
        [Display(ResourceType = typeof(AquariusText), Name = "MovePistonTitle")]
        MovePiston,
        [Display(ResourceType = typeof(AquariusText), Name = "PistonForceTitle")]
        PistonForce,
        [Display(ResourceType = typeof(AquariusText), Name = "PistonStrokeTitle")]
        PistonStroke,
        /// <summary>
        /// DDriveRfidV1, DDriveRfid and BuretteRfid all display RfidReaderTestTitle, so only the
        /// enum value tells them apart.
        /// </summary>
        [Display(ResourceType = typeof(AquariusText), Name = "RfidReaderTestTitle")]
        DDriveRfidV1,
        [Display(ResourceType = typeof(AquariusText), Name = "RfidReaderTestTitle")]
        DDriveRfid,
        [Display(ResourceType = typeof(AquariusText), Name = "LockingMechanism")]
        LockingMechanism,
        [Display(ResourceType = typeof(AquariusText), Name = "RinseBuretteTitle")]
        RinseBurette,
        [Display(ResourceType = typeof(AquariusText), Name = "RfidReaderTestTitle")]
        BuretteRfid,
        [Display(ResourceType = typeof(AquariusText), Name = "SensorCommunicationTitle")]
        SensorCommunication,
        [Display(ResourceType = typeof(AquariusText), Name = "SensorFunctionalTitle")]
        SensorFunctional,
        [Display(ResourceType = typeof(AquariusText), Name = "SensorCableTitle")]
        SensorCable,
        [Display(ResourceType = typeof(AquariusText), Name = "SensorCableAdditionalTitle")]
        SensorCableAdditional,
        [Display(ResourceType = typeof(AquariusText), Name = "PolarizedSensorTitle")]
        PolarizedSensorAdjustment,
        [Display(ResourceType = typeof(AquariusText), Name = "PistonHomePositionTitle")]
        PistonHomePositionAdjustment,
        [Display(ResourceType = typeof(AquariusText), Name = "AccessoriesTitle")]
        Accessories,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateDDriveTitle")]
        DDriveCalibration,
        /// <summary>
        /// The 65 mm and 40 mm calibrations are separate members with their own title keys, next to
        /// the DDriveCalibration group entry.
        /// </summary>
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateDDrive65mm")]
        CalibrateDDrive65mm,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateDDrive40mm")]
        CalibrateDDrive40mm,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateDSensTitle")]
        DSensCalibration,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateDSens")]
        CalibrateDSens,
        /// <summary>
        /// Burette calibration comes in three sets of 10, 50 and 100 percent members: plain,
        /// Reference and ISO. The Reference and ISO sets reuse the plain set's keys; for example,
        /// CalibrateBurette50Percent, CalibrateReferenceBurette50Percent and
        /// CalibrateISOBurette50Percent all show the same text.
        /// </summary>
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateBuretteTitle")]
        BuretteCalibration,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateBurette10Percent")]
        CalibrateBurette10Percent,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateBurette50Percent")]
        CalibrateBurette50Percent,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateBurette100Percent")]
        CalibrateBurette100Percent,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateBurette10Percent")]
        CalibrateReferenceBurette10Percent,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateBurette50Percent")]
        CalibrateReferenceBurette50Percent,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateBurette100Percent")]
        CalibrateReferenceBurette100Percent,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateBurette10Percent")]
        CalibrateISOBurette10Percent,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateBurette50Percent")]
        CalibrateISOBurette50Percent,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateBurette100Percent")]
        CalibrateISOBurette100Percent,
        /// <summary>
        /// Three title keys in this generator group are each shared by a pair of members, such as
        /// GeneratorElectrodeInterface and GeneratorElectrodeInterfaceSingleModule.
        /// </summary>
        [Display(ResourceType = typeof(AquariusText), Name = "GeneratorElectrodeInterfaceTest")]
        GeneratorElectrodeInterface,
        [Display(ResourceType = typeof(AquariusText), Name = "GeneratorElectrodeInterfaceTest")]
        GeneratorElectrodeInterfaceSingleModule,
        [Display(ResourceType = typeof(AquariusText), Name = "GeneratorElectrodeFunctionalTest")]
        GeneratorElectrodeFunctional,
        [Display(ResourceType = typeof(AquariusText), Name = "GeneratorElectrodeFunctionalTest")]
        GeneratorElectrodeFunctionalTest,
        [Display(ResourceType = typeof(AquariusText), Name = "GeneratorInterfaceTitle")]
        GeneratorInterfaceAdjustment,
        [Display(ResourceType = typeof(AquariusText), Name = "GeneratorElectrodeAdjustment")]
        GeneratorElectrodeAdjustment,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateGeneratorInterfaceTitle")]
        CalibrateGeneratorInterface,
        [Display(ResourceType = typeof(AquariusText), Name = "CalibrateGeneratorInterfaceTitle")]
        GeneratorInterfaceCalibration,
        [Display(ResourceType = typeof(AquariusText), Name = "GeneratorInterfaceCable")]
        GeneratorInterfaceCable,
        /// <summary>
        /// Reuses the TerminalTitle key of Terminal, so both members show the same name.
        /// </summary>
        [Display(ResourceType = typeof(AquariusText), Name = "TerminalTitle")]
        TerminalV2,
        [Display(ResourceType = typeof(AquariusText), Name = "DPumpFillAndDrainTestTitle")]
        FillAndDrain,
        [Display(ResourceType = typeof(AquariusText), Name = "DPumpFunctionalTest")]
        DPumpFunctionalTest,
        [Display(ResourceType = typeof(AquariusText), Name = "SpindleCompensationTitle")]
        SpindleCompensationV2Adjustment,
        /// <summary>
        /// Last member, whose title key is also the piston force V2 activity's ActivityNameTextId;
        /// members added after it leave every existing value unchanged.
        /// </summary>
        [Display(ResourceType = typeof(AquariusText), Name = "PistonForceAdjustmentTitle")]
        PistonForceV2Adjustment,
    }
}
