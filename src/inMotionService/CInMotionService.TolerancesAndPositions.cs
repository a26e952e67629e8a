/*
 * Holds one shared set of calibration tolerances and mechanical positions in two static objects,
 * TOL and POS, so every CInMotionService instance reads the same values. loadDefaultTolerances
 * fills TOL with hard-coded defaults. readPositionsFromXml replaces POS from an XML file next to
 * the running assembly, and falls back to a few fixed positions when that fails. getTolerances and
 * getPositions return these static objects, and getTypeSpecificTOL uses the device family to
 * choose between the PX and the standard variant of a tolerance.
 */
using System;
using CInMotionServiceDLL;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;

namespace inMotionService{
    public partial class CInMotionService
    {
        private static bool pxPressureLoggingActive_global = true;
        private static bool pxOneIgnoreRackDrive = false;
        private static bool doPXPressureLogging = false;
        /// <summary>
        /// Computed once, when the type is initialized, from the machine-wide common application
        /// data folder plus a fixed subpath joined with a literal backslash.
        /// </summary>
        private static string pxPressureLogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Synerex Alnolor\\InMotion Service DLL\\PXPressureLog";
        private static uint lifeSignCounter = 0;

        /// <summary>
        /// Assigns a built-in default to each tolerance field; nothing is read from disk, so
        /// calling it again resets any value changed in TOL since the last call. Bounds come as
        /// _min/_max pairs, and several are symmetric ±10 % bands: stirrer50 is 9200 ± 920 =
        /// 8280..10120, stirrer100 is 18400 ± 1840 = 16560..20240, pumpa50 is 13900 ± 1390 =
        /// 12510..15290 and pumpspr100 is 8600 ± 860 = 7740..9460.
        /// </summary>
        private void loadDefaultTolerances()
        {


            TOL.stirrer0_min = 0;
            TOL.stirrer0_max = 2500;
            TOL.stirrer50_min = 8280;
            TOL.stirrer50_max = 10120;
            TOL.stirrer100_min = 16560;
            TOL.stirrer100_max = 20240;

            TOL.pumpa0_min = 0;
            TOL.pumpa0_max = 2500;
            TOL.pumpa50_min = 12510;
            TOL.pumpa50_max = 15290;
            TOL.pumpa100_min = 21600;
            TOL.pumpa100_max = 25000;

            TOL.pumpb0_min = 0;
            TOL.pumpb0_max = 2500;
            TOL.pumpb100_min = 21600;
            TOL.pumpb100_max = 25000;

            TOL.pumpspr0_min = 1360;
            TOL.pumpspr0_max = 1670;
            TOL.pumpspr50_min = 4660;
            TOL.pumpspr50_max = 5700;
            TOL.pumpspr100_min = 7740;
            TOL.pumpspr100_max = 9460;

            TOL.supplyVoltage_min = 23000;
            TOL.supplyVoltage_max = 25000;
            TOL.supplyCurrent_min = 0;
            TOL.supplyCurrent_max = 1000;

            TOL.coverUpHm_min = 10000;
            TOL.coverUpHm_max = 14000;
            TOL.coverUpEm_min = 22000;
            TOL.coverUpEm_max = 25000;
            TOL.coverUpOff_min = 0;
            TOL.coverUpOff_max = 2500;

            TOL.maxRackAdjustment = 100; //max Differenz Standard/Waterbath
            TOL.maxPXRackAdjustment = 100; //wie maxRackAdjustment, nur dass diese Proben-Racks keinen Etch für Refernzsensor haben => immer dieselbe abs Position

            TOL.maxTowerAdjustment = 200; //bei Flex
            TOL.maxPXTowerAdjustment = 400; //bei T9
            TOL.maxPXTowerAdjustmentOutlier = 10; //bei T9
            //Masimum erlaubte Abweichung bei LARS -> im Außendurchmesser-Fall wird der Durchschnitt der 4 Tower-Werte gebildet und gegen diesen Wert geprüft
            TOL.maxAvrgTowerAdjustmentLARS = 300; //bei Pro/Max
            TOL.maxAvrgPXTowerAdjustmentLARS = 400; //bei T9
            TOL.maxTowerAdjustmentLARS = 400; //bei Pro/Max
            TOL.maxPXTowerAdjustmentLARS = 400; //bei T9
            TOL.maxPXTowerAdjustmentOutlierLARS = 300;// bei T9

            TOL.maxArmAdjustment = 400; // bei Flex max. erlaubte Abweichung zw. Arm-Calibrierung und Towern
            TOL.maxPXArmAdjustment = 400; // bei PX max. erlaubte Abweichung zw. Arm-Calibrierung und Towern
            TOL.maxArmAdjustmentLARS = 600; // bei Pro/Max max. erlaubte Abweichung zw. Arm-Calibrierung und Towern
            TOL.maxPXArmAdjustmentLARS = 600; // bei PX max. erlaubte Abweichung zw. Arm-Calibrierung und Towern

            TOL.minPXRinsingStationAdjustment = 0;    //bei PX max. erlaubte Abweichung zw. Arm-Calibierung und finaler Kalibrierung ohne Rack
            TOL.maxPXRinsingStationAdjustment = 1000;    //bei PX max. erlaubte Abweichung zw. Arm-Calibierung und finaler Kalibrierung ohne Rack
            TOL.maxTemperatureDeviation = 2; //bei K+F
            TOL.maxGasFlowDeviation = 5; //bei K+F
              
            TOL.maxRotationAdjustment = 200;        //Flex
            TOL.minPXRotationAdjustment = 0;        //PX
            TOL.maxPXRotationAdjustment = 1800;     //PX
            TOL.minPXRotationAdjustmentDMM = 0;     //PX
            TOL.maxPXRotationAdjustmentDMM = 300;   //PX

            TOL.minPXVialDetectPosSteps = 0;
            TOL.maxPXVialDetectPosSteps = 1800;

            TOL.pxFillPump_initialPressure_min = 0;
            TOL.pxFillPump_initialPressure_max = 200;
            TOL.pxFillPump_targetPressure = 3000;
            TOL.pxFillPump_targetPressure_min = 2000;
            TOL.pxFillPump_targetPressure_max = 5000;
            TOL.pxFillPump_buildPressureTimeout = 30;
            TOL.pxFillPump_holdTime = 30;
            TOL.pxFillPump_minPressureLeakage = -100;
            TOL.pxFillPump_maxPressureLeakage = 600;
            TOL.pxFillPump_releasedPressure_min = 0;
            TOL.pxFillPump_releasedPressure_max = 200;
            TOL.pxFillPump_switchOff_Delay = 5;

            // The PLT target window matches the fill pump window of 2000..5000 around 3000, but
            // the build-up timeout is twice the fill pump's 30, or four times it when a
            // measurement cell is involved.
            TOL.pxPLT_targetPressure = 3000;
            TOL.pxPLT_targetPressure_min = 2000;
            TOL.pxPLT_targetPressure_max = 5000;
            TOL.pxPLT_minPressureLeakage = -100;
            TOL.pxPLT_maxPressureLeakage = 600;
            TOL.pxPLT_buildPressureTimeout = 60;
            TOL.pxPLT_buildPressureTimeout_withMeasCell = 120;
            TOL.pxPLT_holdTime = 30;
            TOL.pxPLT_endUserConfig_targetPressure_min = 813;   //lower than the low pass filter
            TOL.pxPLT_endUserConfig_minPressureLeakage = -1000;
            TOL.pxPLT_endUserConfig_maxPressureLeakage = 1;
            TOL.pxPLT_endUserConfig_buildPressureTimeout = 60;
            TOL.pxPLT_endUserConfig_holdTime = 20;

            TOL.pxHeatingTargetTemp = 90;
            TOL.pxHeatingAbsTempDiff_min = -1;
            TOL.pxHeatingAbsTempDiff_max = 1;
            TOL.pxHeatingRate_min = 10;
            TOL.pxHeatingStartTemp_max = 40;
            TOL.pxTempNotifTimeout = 10;
            TOL.pxHeatingTimeout = 600;
            TOL.pxTempStabilizationTimeout = 600;
        }

        /// <summary>
        /// Deserializes servicepositions.xml from the directory of the executing assembly into POS
        /// and returns true. On any exception it returns false, and POS keeps its earlier contents
        /// except for the fallback fields set in the catch block. POS must already refer to an
        /// instance, because its runtime type selects the serializer.
        /// </summary>
        private bool readPositionsFromXml()
        {
            XmlReader reader = null;
            //do not synchronize this region. reading does not work on our PXES V2
            try
            {
                XmlSerializer ser = new XmlSerializer(POS.GetType());
                reader = XmlReader.Create(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "servicepositions.xml"));
                // POS is assigned a newly deserialized object, so values obtained earlier through
                // getPositions do not change.
                POS = (InMotionPositions)ser.Deserialize(reader);
                reader.Close();
                return true;
            }
            catch (Exception e)
            {
                String error = e.Message;
                // Only these seven fields get fallback values; every other position keeps what POS
                // held before the call.
                POS.armMax = 10500;
                POS.towerBlock = 14503;
                POS.rackZero = 178;
                POS.moveTowerUpBeforeRackDrive = 200;
                POS.rackZero250 = 72;
                POS.armMaxPX = 660;
                POS.armMaxPX420 = 800;
                // The reader also has to be closed here, because the Close inside try is skipped
                // when Deserialize throws; reader is still null if XmlReader.Create itself failed.
                if (reader != null) reader.Close();
                return false;
            }
        }

        public InMotionTolerances getTolerances()
        {
            return TOL;
        }

        public InMotionPositions getPositions()
        {
            return POS;
        }

        /// <summary>
        /// Static, so one set of tolerances and positions is shared by every instance of the class.
        /// </summary>
        private static InMotionTolerances TOL;
        private static InMotionPositions POS;

        /// <summary>
        /// Maps a generic tolerance name to its PX-specific field when deviceFamily is PX, and to
        /// the standard field for every other family, Undefined included. With the defaults,
        /// maxTowerAdjustment gives 400 for PX and 200 otherwise. Any tolerance without a case here
        /// returns INVALID_VALUE_INT, so callers must test for that value.
        /// </summary>
        public int getTypeSpecificTOL(EInMotionTOL_TypeSpecific tol, EInMotionDeviceFamily deviceFamily)
        {
            switch(tol)
            {
                case EInMotionTOL_TypeSpecific.maxRackAdjustment:
                    if (deviceFamily == EInMotionDeviceFamily.PX) return TOL.maxPXRackAdjustment;
                    else return TOL.maxRackAdjustment;
                case EInMotionTOL_TypeSpecific.maxTowerAdjustment:
                    if (deviceFamily == EInMotionDeviceFamily.PX) return TOL.maxPXTowerAdjustment;
                    else return TOL.maxTowerAdjustment;
                case EInMotionTOL_TypeSpecific.maxAvrgTowerAdjustmentLARS:
                    if (deviceFamily == EInMotionDeviceFamily.PX) return TOL.maxAvrgPXTowerAdjustmentLARS;
                    else return TOL.maxAvrgTowerAdjustmentLARS;
                case EInMotionTOL_TypeSpecific.maxTowerAdjustmentLARS:
                    if (deviceFamily == EInMotionDeviceFamily.PX) return TOL.maxPXTowerAdjustmentLARS;
                    else return TOL.maxTowerAdjustmentLARS;
                case EInMotionTOL_TypeSpecific.maxArmAdjustment:
                    if (deviceFamily == EInMotionDeviceFamily.PX) return TOL.maxPXArmAdjustment;
                    else return TOL.maxArmAdjustment;
                case EInMotionTOL_TypeSpecific.maxArmAdjustmentLARS:
                    if (deviceFamily == EInMotionDeviceFamily.PX) return TOL.maxPXArmAdjustmentLARS;
                    else return TOL.maxArmAdjustmentLARS;
                // PX gets maxPXRotationAdjustment (default 1800); this switch never returns the
                // DMM rotation limits.
                case EInMotionTOL_TypeSpecific.maxRotationAdjustment:
                    if (deviceFamily == EInMotionDeviceFamily.PX) return TOL.maxPXRotationAdjustment;
                    else return TOL.maxRotationAdjustment;
                default:
                    return INVALID_VALUE_INT;
            }
        }

    }
}
