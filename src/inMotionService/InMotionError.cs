/*
 * Turns error reports from an InMotion autosampler link into a four-part record: a numeric code, a
 * user-facing message, a source text and a detail text. The record is filled from one of several
 * inputs: internal error enums, message IDs, fatal-error and command-rejection structures, or
 * exceptions whose message text is parsed. Each public or internal setter overwrites the code and
 * message, then derives source and detail through private static lookup tables keyed by enum
 * values. The addErrorDetail methods extend the detail text afterwards. A set of static helpers
 * maps between PX pump/valve enums and error sources, and turns reader and leak-test results into
 * text.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using DeviceAdapter;
using System.Xml.Linq;

namespace inMotionService
{
    /// <summary>
    /// Mutable error record that callers fill through the setters and read back through the public
    /// fields. The instance keeps state between calls, so a reused object carries old source/detail
    /// text into any setter that leaves those fields untouched.
    /// </summary>
    public class InMotionError
    {
        /// <summary>
        /// Added to a fatal-error code in setFatalError. For example, fatal code 5 becomes 405,
        /// which lands at or above the 400 boundary that convertInMotionErrorCodeToString uses to
        /// tell command rejections apart. It is a static field, so every instance reads the same
        /// value.
        /// </summary>
        private static uint OFFSET_FATAL_ERROR_CODES = 400;

        #region Public data structures
        /// <summary>
        /// Numeric error identity. 0 and 1 mean "no error" to isSet. Values below 400 come from
        /// command rejections, values from setFatalError are shifted by the offset, and 500 and 601
        /// are set by the two exception handlers.
        /// </summary>
        public UInt32 errorCode;
        /// <summary>
        /// Where the error came from. Depending on the setter this is a source-enum text, a trimmed
        /// message-ID name, a fatal-error source text, or Exception.Source.
        /// </summary>
        public string errorSource;
        /// <summary>
        /// Extra explanation. Some setters replace it, while the addErrorDetail methods append to
        /// it; one of them only fills it while it is still empty.
        /// </summary>
        public string errorDetail;
        /// <summary>
        /// The main user-facing text. Most paths derive it from the error code. The exception and
        /// fatal paths take it from the exception type or from the fatal reason instead.
        /// </summary>
        public string errorMessage;
        #endregion

        #region Constructors
        /// <summary>
        /// Starts with code 0 and empty strings, so a fresh instance reports isSet() == false. It
        /// also lets addErrorDetail(source, detail) fill the detail, because that overload only
        /// writes into an empty detail.
        /// </summary>
        public InMotionError()
        {
            errorCode = 0;
            errorSource = "";
            errorDetail = "";
            errorMessage = "";
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Sets only the code and the message. Source and detail keep whatever an earlier call left
        /// there; on a fresh instance they stay empty.
        /// </summary>
        public void setError(EInMotionErrorCode errCode)
        {
            errorCode = (UInt32)errCode;
            errorMessage = convertInMotionErrorCodeToString(errCode);
        }

        /// <summary>
        /// Source and detail are stored as given. The message uses the source text only for the
        /// NotPresent code (see createErrorString); every other code gets the fixed text for its
        /// number.
        /// </summary>
        public void setError(EInMotionErrorCode errCode, string source, string detail)
        {
            errorCode = (UInt32)errCode;
            // Built before the fields are assigned. For NotPresent the source string goes into the
            // sentence, so an empty source would produce a message that starts with " is not
            // present".
            errorMessage = createErrorString(errCode, source, detail);
            errorSource = source;
            errorDetail = detail;
        }

        /// <summary>
        /// Same flow as the string overload, but source and detail are first turned into text
        /// through the local tables. With NotPresent and the Pump source, the message becomes "Pump
        /// is not present. Please check if it is installed/connected correctly.".
        /// </summary>
        public void setError(EInMotionErrorCode errCode, EInMotionErrorSource source, EInMotionErrorDetail detail)
        {
            errorCode = (UInt32)errCode;
            // The source and detail conversions run here and again on the next two lines. They are
            // pure table lookups, so the message and the stored fields use identical texts.
            errorMessage = createErrorString(errCode, convertInMotionErrorSourceToString(source), convertInMotionErrorDetailToString(detail));
            errorSource = convertInMotionErrorSourceToString(source);
            errorDetail = convertInMotionErrorDetailToString(detail);
        }

        /// <summary>
        /// Uses the trimmed enum name of the message ID as the source and clears the detail. A
        /// two-argument call with a message ID always binds here: C# prefers an overload that needs
        /// no default values over the internal ones with optional third parameters.
        /// </summary>
        public void setError(EInMotionErrorCode errCode, EModernTimes_MsgIdCode msgId)
        {
            errorCode = (UInt32)errCode;
            errorMessage = convertInMotionErrorCodeToString(errCode);
            errorSource = convertMessageIdToString(msgId);
            errorDetail = "";
        }

        /// <summary>
        /// Picked when the third argument is a string. The detail is stored as given; only its
        /// default of "" makes it the same as the public two-argument overload.
        /// </summary>
        internal void setError(EInMotionErrorCode errCode, EModernTimes_MsgIdCode msgId, string detail = "") 
        {
            errorCode = (UInt32)errCode;
            errorMessage = convertInMotionErrorCodeToString(errCode);
            errorSource = convertMessageIdToString(msgId);
            errorDetail = detail;
        }

        /// <summary>
        /// Picked when the third argument is an EInMotionErrorDetail. The detail goes through the
        /// local detail table, so an unknown value stores "No error details available" rather than
        /// an empty string.
        /// </summary>
        internal void setError(EInMotionErrorCode errCode, EModernTimes_MsgIdCode msgId, EInMotionErrorDetail detail = EInMotionErrorDetail.eInMotionErrorDetail_Unknown)
        {
            errorCode = (UInt32)errCode;
            errorMessage = convertInMotionErrorCodeToString(errCode);
            errorSource = convertMessageIdToString(msgId);
            errorDetail = convertInMotionErrorDetailToString(detail);
        }

        /// <summary>
        /// Keeps three pieces of context. The message ID goes into errorSource. The source and
        /// detail enums are merged into errorDetail, as in "detail text (source text)". The message
        /// is built from the enums' GetDescription texts.
        /// </summary>
        internal void setError(EInMotionErrorCode errCode, EModernTimes_MsgIdCode msgId, EInMotionErrorSource source, EInMotionErrorDetail detail)
        {
            errorCode = (UInt32)errCode;
            // The message takes its texts from GetDescription, while errorDetail uses the local
            // switch tables. The two can therefore word the same source differently, and this
            // matters only for NotPresent, the one code whose message includes the source.
            errorMessage = createErrorString(errCode, source.GetDescription(), detail.GetDescription());
            errorSource = convertMessageIdToString(msgId);
            // errorSource already holds the message ID, so the source enum is kept only inside
            // this merged detail text.
            errorDetail = mergeInMotionErrorSourceAndDetail(source, detail);
        }

        /// <summary>
        /// Fills in detail only if nothing has been stored yet, so an earlier, more specific detail
        /// is never overwritten. Once any text is present, the call does nothing.
        /// </summary>
        internal void addErrorDetail(EInMotionErrorSource source, EInMotionErrorDetail detail)
        {
            // A comparison with "" alone; a null detail (possible only if a caller assigned the
            // public field) does not count as empty and is left in place.
            if (errorDetail == "")
            {
                errorDetail = mergeInMotionErrorSourceAndDetail(source, detail);
            }
        }

        /// <summary>
        /// Appends the text in parentheses after what is already there. For example, detail "Valve
        /// did not open" with "x" becomes "Valve did not open (x)". Repeated calls keep appending.
        /// </summary>
        internal void addErrorDetail(string detail)
        {
            errorDetail += " (" + detail + ")";
        }

        /// <summary>
        /// Appends a measured value and its allowed range to the detail. The same unit and
        /// precision are used for the value and both limits.
        /// </summary>
        internal void addErrorDetailMeasValue(float measValue, float lowerLimit, float upperLimit, string unit = "mbar", int digitsOfPrecision = 0)
        {
            // A new NumberFormatInfo does not depend on the machine culture. The explicit "."
            // keeps the decimal point the same on systems whose culture would print a comma.
            var format = new NumberFormatInfo();
            format.NumberDecimalSeparator = ".";

            // Builds a fixed-point format string such as "F0" or "F2". The digit count sets how
            // many decimals each number shows, with rounding.
            string precFormat = "F" + digitsOfPrecision.ToString();
            // Worked example: value 1013.4, limits 900 and 1100, default unit and precision 0
            // append " (1013 mbar [Limits: 900 .. 1100 mbar])". With precision 1 the value would
            // read 1013.4 and the limits 900.0 and 1100.0.
            errorDetail += " (" + measValue.ToString(precFormat, format) + " " + unit + " [Limits: " + lowerLimit.ToString(precFormat, format) + " .. " + upperLimit.ToString(precFormat, format) + " " + unit + "])";
        }

        /// <summary>
        /// Appends a space and the detail text with no brackets. This differs from the string
        /// overload, which wraps its text in parentheses.
        /// </summary>
        internal void addErrorDetail(EInMotionErrorDetail detail)
        {
            errorDetail += " " + convertInMotionErrorDetailToString(detail);
        }

        /// <summary>
        /// Maps a fatal-error structure onto the record. Its code, source and detail numbers are
        /// reinterpreted as the fatal-error enums and turned into text through the three fatal
        /// tables, not through convertInMotionErrorCodeToString.
        /// </summary>
        public void setFatalError(InMotionFatalError fatError)
        {
            // The stored code is shifted by the offset, but the message lookup on the next line
            // uses the unshifted code. For example, fatal code 5 is stored as 405 while its text
            // comes from reason 5.
            errorCode = (UInt32)fatError.code + OFFSET_FATAL_ERROR_CODES;
            // Several reasons share the same text (for example, the motor-controller text appears
            // for three reasons), so errorCode is what tells them apart.
            errorMessage = convertErrorReasonIdToString((EModernTimes_ErrorReason)fatError.code);
            errorSource = convertErrorSourceIdToString((EModernTimes_ErrorSource)fatError.source);
            errorDetail = convertErrorDetailIdToString((EModernTimes_ErrorDetail)fatError.detail);
        }

        /// <summary>
        /// Stores the rejection code unchanged. The message comes from the error-code table, where
        /// any code below 400 yields "Command rejected by InMotion instrument.". The source comes
        /// from the rejected message ID, and the detail comes from the rejection number read as a
        /// command result.
        /// </summary>
        public void setCmdRejectionError(InMotionCmdRejectionError cmdRejError)
        {
            // No offset is added here, unlike setFatalError, so rejection codes keep their own
            // number range.
            errorCode = cmdRejError.code;
            errorMessage = convertInMotionErrorCodeToString((EInMotionErrorCode)(cmdRejError.code));
            errorSource = convertMessageIdToString((EModernTimes_MsgIdCode)(cmdRejError.source));
            // The detail field of the structure, not the code, is cast to the command-result enum.
            // Unknown values fall back to "Unknown Cmd Rejection".
            errorDetail = convertCmdResultToString((EModernTimes_CmdResult)(cmdRejError.detail));
        }

        /// <summary>
        /// Reports whether the record holds a real error. Only the codes 0 and 1 count as "not
        /// set"; any other value, including the 500 and 601 from the exception handlers, counts as
        /// set.
        /// </summary>
        public bool isSet()
        {
            // 0 is the constructor default. A record set from a command rejection or exception
            // whose number is 1 also reads as not set.
            if ((errorCode == 0) || (errorCode == 1)) 
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Parses an exception message from the device adapter. A message whose first
        /// comma-separated part starts with the command-denied prefix becomes a command rejection;
        /// anything else becomes error 500 with the whole message as detail.
        /// </summary>
        public void handleException(string msg)
        {
            // Without commas the array holds just the whole message, so the prefix check still
            // works. The rejection branch then needs a second part for the message ID.
            string[] parts = msg.Split(',');

            // Only the start of the first part is compared, so text after the prefix but before
            // the first comma is ignored.
            if (parts[0].StartsWith("eErrorCode_Autosampler_CommandDenied"))
            {
                // Takes everything after the last "Code:" in the whole message. For example,
                // "eErrorCode_Autosampler_CommandDenied, MsgId:1A, Code:12" yields "12". Any text
                // after the number would make the later numeric conversions throw.
                string commandRejection = msg.Substring(msg.LastIndexOf("Code:") + 5);
                // Skips exactly seven characters of the second part without checking what they
                // are, then reads the rest as hexadecimal. " MsgId:1A" gives "1A", which is 26. A
                // missing second part throws IndexOutOfRangeException, and non-hex text throws
                // FormatException.
                int sourceMsgId = Convert.ToInt32(parts[1].Substring(" MsgId:".Length), 16); // Hexadecimal

                // A message that ends right after "Code:" has no number to parse. That case gets a
                // fixed code 4 and keeps the raw message as detail.
                if (commandRejection == "")
                {
                    // Code 4 is below 400, so the message lookup on the next line returns "Command
                    // rejected by InMotion instrument.".
                    errorCode = 4;
                    errorMessage = convertInMotionErrorCodeToString((EInMotionErrorCode)4);
                    errorSource = convertMessageIdToString((EModernTimes_MsgIdCode)sourceMsgId);
                    errorDetail = msg;
                    return;
                }

                // The same parsed number serves as the error code, as the error-code enum for the
                // message and as the command result for the detail. With "12", errorCode is 12,
                // the message is the generic rejection text (12 < 400), and the detail is command
                // result 12's text.
                errorCode = Convert.ToUInt32(commandRejection);
                errorMessage = convertInMotionErrorCodeToString((EInMotionErrorCode)Convert.ToUInt32(commandRejection));
                errorSource = convertMessageIdToString((EModernTimes_MsgIdCode)sourceMsgId);
                // The number is parsed three times in this block; a value outside the UInt32 range
                // throws OverflowException on the first parse, before any field changes.
                errorDetail = convertCmdResultToString((EModernTimes_CmdResult)Convert.ToUInt32(commandRejection));
            }
            else
            {
                // Fallback for adapter messages without the command-denied prefix. The code 500
                // separates them from the 601 that non-adapter exceptions get in the other
                // overload.
                errorCode = 500;
                errorMessage = "Unknown Exception";
                errorSource = "InMotion";
                errorDetail = msg;
            }

        }

        /// <summary>
        /// Sends device-adapter exceptions to the string parser and records all others directly.
        /// </summary>
        public void handleException(Exception ex)
        {
            // An exact type comparison, so an exception derived from CDeviceAdapterException does
            // not match and takes the 601 path instead of being parsed.
            if (ex.GetType() == typeof(CDeviceAdapterException))
            {
                handleException(ex.Message);
            }
            else
            {
                // 601 marks an exception that did not come from the device adapter.
                errorCode = 601;
                // The full type name, such as "System.InvalidOperationException", becomes the
                // message. The exception text goes into the detail.
                errorMessage = ex.GetType().ToString();
                errorSource = ex.Source;
                errorDetail = ex.Message;
            }
        }
        #endregion

        #region Private functions

        /// <summary>
        /// Maps an error code to user text in two stages: any value below 400 shares one rejection
        /// sentence, and values from 400 up are looked up case by case.
        /// </summary>
        private static string convertInMotionErrorCodeToString(EInMotionErrorCode id)
        {
            // Returned for a value of 400 or more that matches no case below.
            string errMsg = "Unknown error code.";

            // Checked first, so the switch never sees rejection codes. Any enum member numbered
            // below 400 would also get the rejection sentence rather than its own case.
            if ((UInt32)id < 400)
            {
                return "Command rejected by InMotion instrument.";
            }

            switch (id)
            {
                case EInMotionErrorCode.eInMotionErrorCode_Internal:
                    errMsg = "Internal software error. Check PC connection and try again.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_Timeout:
                    errMsg = "InMotion timeout occurred. Check mechanics and cables.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_InvalidParam:
                    errMsg = "Parameter is not valid.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_NotPresent:
                    errMsg = "Expected device, channel or component is not present. View error source to see which component is missing and check if it has been installed/connected correctly.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_SensorValue:
                    errMsg = "Wrong sensor value. Check connection to sensors.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_RackPosition:
                    errMsg = "Rack position error. Check Rack mechanics and Rack sensor board.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_DataMismatch:
                    errMsg = "Data mismatch. Check Rack and connections to RFID and Barcode Reader.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_NoConnection:
                    errMsg = "No connection to the autosampler. Check PC connection.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_FwUpdateError:
                    errMsg = "Error during Firmware Update.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_NotExecuted:
                    errMsg = "Test not executed yet.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_RackPresent:
                    errMsg = "Rack must not be present for this test. Remove Rack.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_LongtermTest:
                    errMsg = "Longterm test error. Check mechanics and restart Longterm test.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_RackType:
                    errMsg = "Wrong Rack Type detected. Mount correct Rack Type.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_AdjustmentValue:
                    errMsg = "Adjustment Value out of range. Repeat Adjustment.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_KFOven:
                    errMsg = "KF Oven Error.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_KFGasFlow:
                    errMsg = "KF Gas Flow Error.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_OutOfRange:
                    errMsg = "Value out of range.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_UnableToStart:
                    errMsg = "Unable to start test.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_WrongType:
                    errMsg = "Wrong instrument type for this operation.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_BeakerDetection:
                    errMsg = "No beaker/vial detected.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_PXVialDetection:
                    errMsg = "No vial detected by PX Vial Detection Sensor.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_PXNoVialDetection:
                    errMsg = "Vial detected unexpectedly by PX Vial Detection Sensor.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_PXPump:
                    errMsg = "PX Pump Error occurred.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_PXValve:
                    errMsg = "PX Valve Error occurred.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_PXBarcode:
                    errMsg = "PX Barcode Reader Error occurred.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_PXSafetyCover:
                    errMsg = "PX Safety Cover Error occurred.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_PXHeating:
                    errMsg = "PX Heating Error occurred.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_PXPressureSensor:
                    errMsg = "PX Pressure Sensor Error occured.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_PXPressureLeakage:
                    errMsg = "Pressure leakage detected.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_EmptyBeakerPosition:
                    errMsg = "No beaker/vial at this rack position.";
                    break;
                case EInMotionErrorCode.eInMotionErrorCode_UserCancel:
                    errMsg = "User Abort.";
                    break;
                // Unlisted codes keep the initial "Unknown error code." text.
                default:
                    break;
            }

            return errMsg;
        }

        /// <summary>
        /// Turns an internal error source into display text. It is internal rather than private, so
        /// it can be used outside this class; any value not listed returns "Unknown".
        /// </summary>
        internal static string convertInMotionErrorSourceToString(EInMotionErrorSource source)
        {
            switch (source)
            {
                case EInMotionErrorSource.eInMotionErrorSource_Unknown:
                    return "Unknown";
                case EInMotionErrorSource.eInMotionErrorSource_InMotion:
                    return "InMotion Autosampler";
                case EInMotionErrorSource.eInMotionErrorSource_InstrType:
                    return "InMotion Instrument Type";
                case EInMotionErrorSource.eInMotionErrorSource_HwConfig:
                    return "Hardware Configuration";
                case EInMotionErrorSource.eInMotionErrorSource_Mainboard:
                    return "Mainboard";
                case EInMotionErrorSource.eInMotionErrorSource_Rack:
                    return "Rack Drive";
                case EInMotionErrorSource.eInMotionErrorSource_TowerA:
                    return "Tower A";
                case EInMotionErrorSource.eInMotionErrorSource_TowerB:
                    return "Tower B";
                case EInMotionErrorSource.eInMotionErrorSource_ArmA:
                    return "Arm A";
                case EInMotionErrorSource.eInMotionErrorSource_ArmB:
                    return "Arm B";
                case EInMotionErrorSource.eInMotionErrorSource_PowerSupply:
                    return "Power Supply";
                case EInMotionErrorSource.eInMotionErrorSource_HomeSensorRack:
                    return "Home Sensor Rack";
                case EInMotionErrorSource.eInMotionErrorSource_HomeSensorTower:
                    return "Home Sensor Tower";
                case EInMotionErrorSource.eInMotionErrorSource_HomeSensorArm:
                    return "Home Sensor Arm";
                case EInMotionErrorSource.eInMotionErrorSource_RotationSensor:
                    return "Rotation Position Sensor";
                case EInMotionErrorSource.eInMotionErrorSource_BeakerDetection:
                    return "Beaker Detection Sensor";
                case EInMotionErrorSource.eInMotionErrorSource_RFID_Rack:
                    return "Rack RFID";
                case EInMotionErrorSource.eInMotionErrorSource_RFID_Rack_Manager:
                    return "RFID Rack Manager";
                case EInMotionErrorSource.eInMotionErrorSource_OptionBoardSlot0:
                    return "Option Board (Slot 0)";
                case EInMotionErrorSource.eInMotionErrorSource_OptionBoardSlot1:
                    return "Option Board (Slot 1)";
                case EInMotionErrorSource.eInMotionErrorSource_Pump:
                    return "Pump";
                case EInMotionErrorSource.eInMotionErrorSource_Stirrer:
                    return "Stirrer";
                case EInMotionErrorSource.eInMotionErrorSource_CoverUp:
                    return "CoverUp";
                case EInMotionErrorSource.eInMotionErrorSource_TowerAdjustment:
                    // Some source texts are whole sentences rather than names. Because
                    // createDynamicErrorString puts the source into its sentence, a NotPresent
                    // error with an adjustment source would read oddly; callers should pair
                    // NotPresent with component sources.
                    return "Tower Adjustment not OK. Please re-adjust the tower.";
                case EInMotionErrorSource.eInMotionErrorSource_RotationAdjustment:
                    return "Rotation Adjustment not OK.";
                case EInMotionErrorSource.eInMotionErrorSource_FunctionBoard_Generic:
                    return "Function Board (KF/PX)";
                case EInMotionErrorSource.eInMotionErrorSource_KFFunctionBoard:
                    return "KF Function Board";
                case EInMotionErrorSource.eInMotionErrorSource_KFOvenPowerBoard:
                    return "KF Oven Power Board";
                case EInMotionErrorSource.eInMotionErrorSource_PXFillPump:
                    // The PX pump sources reuse the pump enum's own descriptions, so pump names
                    // match wherever that enum is shown.
                    return EInMotionPXPump.eInMotionPXFillPump.GetDescription();
                case EInMotionErrorSource.eInMotionErrorSource_PXRinsePump:
                    return EInMotionPXPump.eInMotionPXRinsePump.GetDescription();
                case EInMotionErrorSource.eInMotionErrorSource_PXDryPump:
                    return EInMotionPXPump.eInMotionPXDryPump.GetDescription();
                case EInMotionErrorSource.eInMotionErrorSource_PXValve1:
                    // Valve sources 1 to 8 map in this order: Sample1, Sample2, Waste, Rinse1,
                    // Rinse2, Rinse3, Dry, RinseDry. getInMotionErrorSource(valve) and
                    // convertErrorSourceToPXValve use the same numbering, so changing one mapping
                    // means changing all three.
                    return EInMotionPXValve.eInMotionPXValve_Sample1.GetDescription();
                case EInMotionErrorSource.eInMotionErrorSource_PXValve2:
                    return EInMotionPXValve.eInMotionPXValve_Sample2.GetDescription();
                case EInMotionErrorSource.eInMotionErrorSource_PXValve3:
                    return EInMotionPXValve.eInMotionPXValve_Waste.GetDescription();
                case EInMotionErrorSource.eInMotionErrorSource_PXValve4:
                    return EInMotionPXValve.eInMotionPXValve_Rinse1.GetDescription();
                case EInMotionErrorSource.eInMotionErrorSource_PXValve5:
                    return EInMotionPXValve.eInMotionPXValve_Rinse2.GetDescription();
                case EInMotionErrorSource.eInMotionErrorSource_PXValve6:
                    return EInMotionPXValve.eInMotionPXValve_Rinse3.GetDescription();
                case EInMotionErrorSource.eInMotionErrorSource_PXValve7:
                    return EInMotionPXValve.eInMotionPXValve_Dry.GetDescription();
                case EInMotionErrorSource.eInMotionErrorSource_PXValve8:
                    return EInMotionPXValve.eInMotionPXValve_RinseDry.GetDescription();
                case EInMotionErrorSource.eInMotionErrorSource_PXFunctionBoard:
                    return "PX Function Board";
                case EInMotionErrorSource.eInMotionErrorSource_PXRinsingStationAdjustment:
                    return "PX Rinsing Station Adjustment not OK.";
                case EInMotionErrorSource.eInMotionErrorSource_PXHeatingUnit:
                    return "PX Heating Unit";
                case EInMotionErrorSource.eInMotionErrorSource_PXVialDetection:
                    return "PX Vial Detection";
                case EInMotionErrorSource.eInMotionErrorSource_PXSafetyCover:
                    return "PX Safety Cover";
                case EInMotionErrorSource.eInMotionErrorSource_PXPressureSensor:
                    return "PX Pressure Sensor";
                case EInMotionErrorSource.eInMotionErrorSource_PXBarcode:
                    return "PX Barcode Reader";
                case EInMotionErrorSource.eInMotionErrorSource_PXPressureLeakage:
                    return "Pressure Leakage";
                default:
                    break;
            }

            // Also reached by the Unknown case's explicit "Unknown", so both give the same text.
            return "Unknown";
        }

        /// <summary>
        /// Turns an internal detail enum into a user sentence. Detail values missing from the
        /// switch fall through to the same text as eInMotionErrorDetail_Unknown.
        /// </summary>
        private static string convertInMotionErrorDetailToString(EInMotionErrorDetail detail)
        {
            switch (detail)
            {
                case EInMotionErrorDetail.eInMotionErrorDetail_Unknown:
                    return "No error details available";
                case EInMotionErrorDetail.eInMotionErrorDetail_TestRunning:
                    return "A test is already running. Please make sure the previous test has finished before starting a new one.";
                case EInMotionErrorDetail.eInMotionErrorDetail_ComponentNotDetected:
                    return "Component not detected. Please check if it is installed correctly.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PowerSupplyVoltage:
                    return "Power Supply Voltage out of range.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PowerSupplyCurrent:
                    return "Power Supply Current out of range.";
                case EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierInterrupted:
                    return "Light barrier remained interrupted.";
                case EInMotionErrorDetail.eInMotionErrorDetail_LightBarrierNotInterrupted:
                    return "Light barrier did not get interrupted.";
                case EInMotionErrorDetail.eInMotionErrorDetail_NoBeakerDetected:
                    return "No beaker/vial detected! Make sure a vial is placed on the rack.";
                case EInMotionErrorDetail.eInMotionErrorDetail_RackRFID_LayoutUnknown:
                    return "RFID Memory Layout unknown. Please try to program the rack type again.";
                case EInMotionErrorDetail.eInMotionErrorDetail_RackRFID_DataMismatch:
                    return "Rack type was not saved. Please try to program the rack type again.";
                case EInMotionErrorDetail.eInMotionErrorDetail_RackRFID_ChecksumError:
                    return "CRC Error occurred. Please try to program the rack type again.";
                case EInMotionErrorDetail.eInMotionErrorDetail_TowerAdjustment_PositionTooHigh:
                    return "Unable to reach light barrier because tower position is too high. Please re-adjust the tower to a lower position.";
                case EInMotionErrorDetail.eInMotionErrorDetail_TowerAdjustment_PositionTooLow:
                    return "Tower position too low. Please make sure a vial with the correct height is placed on the correct rack position and repeat the adjustment.";
                case EInMotionErrorDetail.eInMotionErrorDetail_TowerAdjustment_Outlier:
                    return "Outlier detected: Difference between lowest and highest adjustment position too large. Please make sure all vials have the same height and repeat the adjustment.";
                case EInMotionErrorDetail.eInMotionErrorDetail_AdjPreReq_Initialize:
                    return "Adjustment not initialized. Please call the Start/Initialize adjustment function first.";
                case EInMotionErrorDetail.eInMotionErrorDetail_RackInfo_FunctionBoard:
                    return "Rack Information not correct. Please try to program the rack type again.";
                case EInMotionErrorDetail.eInMotionErrorDetail_FunctionBoard_Generic:
                    return "No Function Board (KF/PX) detected.";
                case EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_Detect:
                    return "No Barcode/RFID Reader detected.";
                // The reader-result texts quote the raw result numbers in brackets.
                // convertSRRToErrorDetail decides which of them a reader result reaches.
                case EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_ResultBusy:
                    return "Could not finish reading barcode/RFID - more data available (SampleReaderResult: 0).";
                case EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_ResultFailure:
                    return "Failed to read barcode/RFID (SampleReaderResult: 3).";
                case EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_ResultNoData:
                    return "Did not find any barcode/RFID tag to read (SampleReaderResult: 2).";
                case EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_TooManyDevices:
                    return "Too many RFID tags detected (SampleReaderResult: 4).";
                case EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_LayoutFailure:
                    return "RFID Data Layout Failure (SampleReaderResult: 5).";
                case EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_DeviceTypeWrong:
                    return "Wrong RFID Device Type (SampleReaderResult: 6).";
                case EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_ChecksumFailure:
                    return "Checksum wrong (SampleReaderResult: 7).";
                case EInMotionErrorDetail.eInMotionErrorDetail_OutputVoltage_Accessory:
                    return "Output voltage for accessory (Pump/Stirrer/CoverUp) out of range.";
                case EInMotionErrorDetail.eInMotionErrorDetail_DetectKFFunctionBoard:
                    return "No KF Function Board detected.";
                case EInMotionErrorDetail.eInMotionErrorDetail_DetectPump:
                    return "No pump detected";
                case EInMotionErrorDetail.eInMotionErrorDetail_StartPump:
                    return "Failed to start pump";
                case EInMotionErrorDetail.eInMotionErrorDetail_StopPump:
                    return "Failed to stop pump";
                case EInMotionErrorDetail.eInMotionErrorDetail_ConfigPump:
                    return "Failed to set pump speed";
                case EInMotionErrorDetail.eInMotionErrorDetail_PumpVoltage:
                    return "Failed to get pump voltage";
                case EInMotionErrorDetail.eInMotionErrorDetail_InvalidPump:
                    return "Invalid Pump ID";
                case EInMotionErrorDetail.eInMotionErrorDetail_DetectValve:
                    return "No valve detected";
                case EInMotionErrorDetail.eInMotionErrorDetail_OpenValve:
                    return "Failed to open valve";
                case EInMotionErrorDetail.eInMotionErrorDetail_CloseValve:
                    return "Failed to close valve";
                case EInMotionErrorDetail.eInMotionErrorDetail_InvalidValve:
                    return "Invalid valve ID";
                case EInMotionErrorDetail.eInMotionErrorDetail_InvalidValveCombination:
                    return "Invalid valve combination ID";
                case EInMotionErrorDetail.eInMotionErrorDetail_ValveCurrentOutOfRange:
                    return "Valve current out of range";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXValve_NotOpen:
                    return "Valve did not open";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXValve_NotClosed:
                    return "Valve did not close";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXHeatingTimeout:
                    return "Timeout occurred before target temperature was reached. Check heating elements and temperature sensors.";
                case EInMotionErrorDetail.eInMotionErrorDetail_NoPXHeatingNotifReceived:
                    return "No temperature notification received from InMotion instrument. Check connection.";
                case EInMotionErrorDetail.eInMotionErrorDetail_NoPXHeatingFinishedNotifReceived:
                    return "No 'Heating finished' notification received from InMotion instrument. Check connection and monitor temperature stability.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXHeatingTestPrereq_tempTooHigh:
                    return "Temperature too high to start PX Heating Test. Switch off the heating unit and let the instrument cool down before starting the test.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXHeatingTestPrereq_wrongState:
                    return "Cannot start PX Heating Test if heating is already active. Switch off the heating unit before starting the test.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXHeatingTestUserAbort:
                    return "PX Heating Test aborted by user.";
                case EInMotionErrorDetail.eInMotionErrorDetail_DetectPXFunctionBoard:
                    return "No PX Function Board detected.";
                case EInMotionErrorDetail.eInMotionErrorDetail_NoBeakerDetected_PXVialSensor:
                    return "No vial detected by the PX Vial Detection Sensor! Make sure a vial is placed on the rack.";
                case EInMotionErrorDetail.eInMotionErrorDetail_NoBeakerDetected_BeakerDetectionSensor:
                    return "No vial detected by the Beaker Detection Sensor! Make sure a vial is placed on the rack.";
                case EInMotionErrorDetail.eInMotionErrorDetail_BeakerDetectedUnexpectedly_PXVialSensor:
                    return "Vial detected unexpectedly by the PX Vial Detection Sensor! Please check if a vial has to be removed from the rack for this operation. If no vial is present, check if the sensor (light barrier) gets triggered at all.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXSafetyCover_NoRemovedNotif:
                    return "No 'PX Safety Cover removed' notification received from device.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXSafetyCover_NoAttachedNotif:
                    return "No 'PX Safety Cover attached' notification received from device.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXSafetyCover_StatusLed:
                    return "Status LED did not signal an error when removing PX Safety Cover.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXSafetyCoverPrereq_CoverRemoved:
                    return "Cannot start PX Safety Cover Check because safety cover is removed. Please attach safety cover and start again.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXSafetyCoverUserAbort:
                    return "PX Safety Cover Check aborted by user.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_DetectSensor:
                    return "No PX Pressure Sensor detected.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_NoPressureNotif:
                    return "No pressure notification received from device.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_PlausibilityCheck:
                    return "Plausibility Check failed: Unreasonable pressure value received from sensor.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_BuildUp:
                    return "Failed to build up required pressure. Check if fill pump is working and check for possible leakage.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_Hold:
                    return "Failed to hold pressure for the required time span. Check for leakage.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_Release:
                    return "Failed to release pressure. Check if valves in sample manifold are working.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_LeakTestInstrFW_Timeout:
                    return "No 'Leak Test finished' notification received from the instrument until timeout.";
                case EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_LeakTestInstrFW_Failed:
                    return "Leak Test failed.";
                default:
                    break;
            }

            // The shared fallback for unlisted details, identical to the Unknown case.
            return "No error details available";
        }

        /// <summary>
        /// Formats "detail (source)". For example, DetectPump with the Pump source gives "No pump
        /// detected (Pump)". Unknown enum values become the fallback texts, as in "No error details
        /// available (Unknown)".
        /// </summary>
        private static string mergeInMotionErrorSourceAndDetail(EInMotionErrorSource source, EInMotionErrorDetail detail)
        {
            return (convertInMotionErrorDetailToString(detail) + " (" + convertInMotionErrorSourceToString(source) + ")");
        }

        /// <summary>
        /// Maps a PX pump to its error source for use with the setError overloads; a pump outside
        /// the three cases returns the Unknown source.
        /// </summary>
        public static EInMotionErrorSource getInMotionErrorSource(EInMotionPXPump pump)
        {
            switch (pump)
            {
                case EInMotionPXPump.eInMotionPXFillPump:
                    return EInMotionErrorSource.eInMotionErrorSource_PXFillPump;
                case EInMotionPXPump.eInMotionPXRinsePump:
                    return EInMotionErrorSource.eInMotionErrorSource_PXRinsePump;
                case EInMotionPXPump.eInMotionPXDryPump:
                    return EInMotionErrorSource.eInMotionErrorSource_PXDryPump;
                default:
                    break;
            }

            return EInMotionErrorSource.eInMotionErrorSource_Unknown;
        }

        /// <summary>
        /// Reverse of getInMotionErrorSource(pump). Sources that are not PX pumps return the rinse
        /// pump, so a caller cannot tell a real rinse-pump source from an unrelated one by the
        /// result alone.
        /// </summary>
        public static EInMotionPXPump convertErrorSourceToPXPump(EInMotionErrorSource source)
        {
            switch (source)
            {
                case EInMotionErrorSource.eInMotionErrorSource_PXFillPump:
                    return EInMotionPXPump.eInMotionPXFillPump;
                case EInMotionErrorSource.eInMotionErrorSource_PXRinsePump:
                    return EInMotionPXPump.eInMotionPXRinsePump;
                case EInMotionErrorSource.eInMotionErrorSource_PXDryPump:
                    return EInMotionPXPump.eInMotionPXDryPump;
                default:
                    break;
            }

            // Fallback for every non-pump source, including Unknown. Going from an unknown pump to
            // a source and back therefore yields the rinse pump.
            return EInMotionPXPump.eInMotionPXRinsePump;
        }

        /// <summary>
        /// Maps each of the eight PX valves to its numbered error source; any other value returns
        /// the Unknown source.
        /// </summary>
        public static EInMotionErrorSource getInMotionErrorSource(EInMotionPXValve valve)
        {
            switch (valve)
            {
                case EInMotionPXValve.eInMotionPXValve_Sample1:
                    return EInMotionErrorSource.eInMotionErrorSource_PXValve1;
                case EInMotionPXValve.eInMotionPXValve_Sample2:
                    return EInMotionErrorSource.eInMotionErrorSource_PXValve2;
                case EInMotionPXValve.eInMotionPXValve_Waste:
                    return EInMotionErrorSource.eInMotionErrorSource_PXValve3;
                case EInMotionPXValve.eInMotionPXValve_Rinse1:
                    return EInMotionErrorSource.eInMotionErrorSource_PXValve4;
                case EInMotionPXValve.eInMotionPXValve_Rinse2:
                    return EInMotionErrorSource.eInMotionErrorSource_PXValve5;
                case EInMotionPXValve.eInMotionPXValve_Rinse3:
                    return EInMotionErrorSource.eInMotionErrorSource_PXValve6;
                case EInMotionPXValve.eInMotionPXValve_Dry:
                    return EInMotionErrorSource.eInMotionErrorSource_PXValve7;
                case EInMotionPXValve.eInMotionPXValve_RinseDry:
                    return EInMotionErrorSource.eInMotionErrorSource_PXValve8;
                default:
                    break;
            }

            return EInMotionErrorSource.eInMotionErrorSource_Unknown;
        }

        /// <summary>
        /// Reverse of the valve mapping above. A source that is not one of the eight valves returns
        /// Sample1.
        /// </summary>
        public static EInMotionPXValve convertErrorSourceToPXValve(EInMotionErrorSource source)
        {
            switch (source)
            {
                case EInMotionErrorSource.eInMotionErrorSource_PXValve1:
                    return EInMotionPXValve.eInMotionPXValve_Sample1;
                case EInMotionErrorSource.eInMotionErrorSource_PXValve2:
                    return EInMotionPXValve.eInMotionPXValve_Sample2;
                case EInMotionErrorSource.eInMotionErrorSource_PXValve3:
                    return EInMotionPXValve.eInMotionPXValve_Waste;
                case EInMotionErrorSource.eInMotionErrorSource_PXValve4:
                    return EInMotionPXValve.eInMotionPXValve_Rinse1;
                case EInMotionErrorSource.eInMotionErrorSource_PXValve5:
                    return EInMotionPXValve.eInMotionPXValve_Rinse2;
                case EInMotionErrorSource.eInMotionErrorSource_PXValve6:
                    return EInMotionPXValve.eInMotionPXValve_Rinse3;
                case EInMotionErrorSource.eInMotionErrorSource_PXValve7:
                    return EInMotionPXValve.eInMotionPXValve_Dry;
                case EInMotionErrorSource.eInMotionErrorSource_PXValve8:
                    return EInMotionPXValve.eInMotionPXValve_RinseDry;
                default:
                    break;
            }

            // Fallback for non-valve sources, so valve 1 and any unrelated source give the same
            // result.
            return EInMotionPXValve.eInMotionPXValve_Sample1;
        }

        /// <summary>
        /// Turns a sample-reader result into a detail enum for the error record. Results not
        /// listed, including any success value the enum may have, return the Unknown detail.
        /// </summary>
        internal static EInMotionErrorDetail convertSRRToErrorDetail(EModernTimes_SampleReaderResult srr)
        {
            switch (srr)
            {
                case EModernTimes_SampleReaderResult.eModernTimesSampleReader_Busy:
                    return EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_ResultBusy;
                case EModernTimes_SampleReaderResult.eModernTimesSampleReader_NoData:
                    return EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_ResultNoData;
                case EModernTimes_SampleReaderResult.eModernTimesSampleReader_Failure:
                    return EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_ResultFailure;
                case EModernTimes_SampleReaderResult.eModernTimesSampleReader_TooManyDevices:
                    return EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_TooManyDevices;
                case EModernTimes_SampleReaderResult.eModernTimesSampleReader_LayoutFailure:
                    return EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_LayoutFailure;
                case EModernTimes_SampleReaderResult.eModernTimesSampleReader_DeviceTypeWrong:
                    return EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_DeviceTypeWrong;
                case EModernTimes_SampleReaderResult.eModernTimesSampleReader_ChecksumFailure:
                    return EInMotionErrorDetail.eInMotionErrorDetail_BarcodeRFID_ChecksumFailure;
                default:
                    break;
            }

            // Leads to "No error details available" once the detail is turned into text.
            return EInMotionErrorDetail.eInMotionErrorDetail_Unknown;
        }

        /// <summary>
        /// Turns a raw leak-test state number into a detail sentence. State 1 yields the build-up
        /// text and state 2 the hold text; states 0 and 3, and any number above 4, yield the
        /// Unknown detail text.
        /// </summary>
        internal static string convertLeakTestStateToString(uint state)
        {
            switch (state)
            {
                case 0:
                    return convertInMotionErrorDetailToString(EInMotionErrorDetail.eInMotionErrorDetail_Unknown);
                case 1:
                    return convertInMotionErrorDetailToString(EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_BuildUp);
                case 2:
                    return convertInMotionErrorDetailToString(EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_Hold);
                case 3:
                    return convertInMotionErrorDetailToString(EInMotionErrorDetail.eInMotionErrorDetail_Unknown);
                case 4:
                    // The text comes from whatever the detail table has for this enum; if the
                    // table has no case for it, the shared fallback text is returned.
                    return convertInMotionErrorDetailToString(EInMotionErrorDetail.eInMotionErrorDetail_PXPressure_LeakTestInstrFW_Aborted);
                default:
                    break;
            }

            return convertInMotionErrorDetailToString(EInMotionErrorDetail.eInMotionErrorDetail_Unknown);
        }

        /// <summary>
        /// Turns a raw leak-test result number into a short word; 0 to 3 are listed.
        /// </summary>
        internal static string convertLeakTestResultToString(uint result)
        {
            switch (result)
            {
                case 0:
                    return "None";
                case 1:
                    return "OK";
                case 2:
                    return "Failed";
                case 3:
                    return "Busy";
                default:
                    break;
            }

            // Any number above 3 gives "None", the same as result 0.
            return "None";
        }

        /// <summary>
        /// Chooses between a sentence built from the source (only for NotPresent) and the fixed
        /// text for the code. Source and detail are ignored for all other codes, and the detail
        /// argument is never used on either path.
        /// </summary>
        private static string createErrorString(EInMotionErrorCode code, string source, string detail)
        {
            if (code == EInMotionErrorCode.eInMotionErrorCode_NotPresent)
            {
                return (createDynamicErrorString(code, source, detail));
            }
            else
            {
                // All codes except NotPresent end here, including rejection codes below 400, which
                // get the shared rejection sentence.
                return (convertInMotionErrorCodeToString(code));
            }
        }

        /// <summary>
        /// Builds a message that names the component. Only NotPresent has a template; the "Unknown
        /// error code." fallback is returned for any other code, though createErrorString only
        /// calls this with NotPresent.
        /// </summary>
        private static string createDynamicErrorString(EInMotionErrorCode code, string source, string detail)
        {
            string errMsg = "Unknown error code.";

            if (code == EInMotionErrorCode.eInMotionErrorCode_NotPresent)
            {
                // String.Format puts the source text in front, so source "Pump" gives "Pump is not
                // present. Please check if it is installed/connected correctly.".
                return (String.Format("{0} is not present. Please check if it is installed/connected correctly.", source));
            }

            return errMsg;
        }

        /// <summary>
        /// Uses the enum member name as a source label after dropping its first 13 characters. For
        /// example, a 20-character name keeps its last 7. Names of 13 characters or fewer, and
        /// values with no named member (which print as digits), are returned whole.
        /// </summary>
        internal static string convertMessageIdToString(EModernTimes_MsgIdCode id)
        {
            string msgString = id.ToString();

            // Without this check, Substring(13) would throw on names of 13 characters or fewer.
            if (msgString.Length > 13)
            {
                msgString = msgString.Substring(13);
            }
            return msgString;
        }

        /// <summary>
        /// Text for the reason of a fatal error reported by the device. It is reached from
        /// setFatalError with the raw fatal code. Unlisted reasons return "unknown error reason".
        /// </summary>
        private static string convertErrorReasonIdToString(EModernTimes_ErrorReason id)
        {
            // Default kept when no case matches, so unknown reasons still give text rather than an
            // empty message.
            string ret = "unknown error reason";
            switch (id)
            {
                case EModernTimes_ErrorReason.eModernTimes_ErrorInternalError:
                    ret = "InternalError (software failure)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorMotorControlFailure:
                    // The same sentence is used for the control-failure, lost-home-position and
                    // driver-board-defect reasons. Likewise, hardware and timeout failures share
                    // one text, so only errorCode tells these reasons apart.
                    ret = "Motor controller error. Check MotorDriver board.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorMotorHardwareFailure:
                    ret = "Motor hardware error. Check MotorDriver board, motor, Sensor board, cables.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorMotorTimeoutFailure:
                    ret = "Motor hardware error. Check MotorDriver board, motor, Sensor board, cables.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorRackBlocked:
                    ret = "Rack drive blocked. Check mechanics, electronics, sensors and cables.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorRackMovedInStopped:
                    ret = "Rack has been improperly moved.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorMotorLostHomePosition:
                    ret = "Motor controller error. Check MotorDriver board.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorMotorLostRotationPosition:
                    ret = "Tower lift is not in rotation position. Possibly moved by operator.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorMotorMissedRotationPosition:
                    ret = "Tower lift has not reached the rotation position. Check mechanics and electronics.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorHomingFailed:
                    ret = "Home position not reached. Check mechanics, sensor and sensor board. Check motor adjustment.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorConnectionLost:
                    ret = "Communication error. Life sign missing.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorIOExpander:
                    ret = "IO expander error. Check FunctionOption board, DataOption board, MotorDriver boards. ";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorStopInHoming:
                    ret = "StopInHoming (stop in homing not allowed)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorI2CEepromFailure:
                    ret = "EEProm access error. Check InMotion Main board and SensorTower board.";
                    break;
                case EModernTimes_ErrorReason.eModerntimes_ErrorRackParameterFailure:
                    ret = "Rack data is inconsistent. Re-install or exchange rack. ";
                    break;
                case EModernTimes_ErrorReason.eModerntimes_ErrorOverCurrent:
                    ret = "Over current detected. Possibly too many devices used simultaneously. Check electronics.";
                    break;
                case EModernTimes_ErrorReason.eModerntimes_ErrorRfidReaderFailure:
                    ret = "RFID reading/writing error.";
                    break;
                case EModernTimes_ErrorReason.eModerntimes_ErrorLongTermTestFailure:
                    ret = "eModerntimes_ErrorLongTermTestFailure (Long Term Test Stop with Failure)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorLowVoltage:
                    ret = "Supply voltage is too low.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorConfigurationError:
                    ret = "Autosampler not correctly assembled.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorBarcodeReaderError:
                    ret = "Barcode reader error.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorWrongPnPDevice:
                    ret = "Device not correctly connected. Ensure that the devices are connected to the correct ports.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorWrongOneWireDevice:
                    ret = "Unknown device detected. Check pump, stirrer and cables.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorTooManyOneWireDevices:
                    ret = "Too many devices at pump or stirrer output detected.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorNotTypification:
                    ret = "The type of the InMotion is not set. Define instrument type first.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorCalibrationData:
                    ret = "SPR 200: Adjustment data missing or invalid. Replace pump.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorMotorDriverBoardDefect:
                    ret = "Motor controller error. Check MotorDriver board.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorMotorMoveFailed:
                    ret = "Positioning error.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorTooManyOptionBoards:
                    ret = "Too many option boards detected. Remove one board.";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorKF_BoardFailure:
                    ret = "KF_BoardFailure (KF Function board defect failure)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorKF_OvenTemperature:
                    ret = "KF_OvenTemperature (Temperature control failure)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorKF_TemperatureSensorFailure:
                    ret = "KF_TemperatureSensorFailure (PT100 defect)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorKF_MainsVoltageInstable:
                    ret = "KF_MainsVoltageInstable (Mains voltage detection instable)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorKF_MainsVoltageRelayFailure:
                    ret = "KF_MainsVoltageRelayFailure (Mains voltage relay setting failure)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorFirmwareUpdateNeededForHardware:
                    ret = "FirmwareUpdateNeededForHardware (Firmware update demanded for new boards)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorKF_GasFlowSensorFailure:
                    ret = "KF_GasFlowSensorFailure (Gas flow control sensor reading failure)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorKF_GasFlowSensorOverFlow:
                    ret = "KF_GasFlowSensorOverFlow (Gas flow control sensor over flow failure)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorKF_GasFlowWrongDirection:
                    ret = "KF_GasFlowWrongDirection (Gas flow is negative)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorKF_GasFlowStaysAtZero:
                    ret = "KF_GasFlowStaysAtZero (Gas flow stays at zero)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorKF_GasFlowPressureTooLow:
                    ret = "KF_GasFlowPressureTooLow (Gas flow pressure too low)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorKF_WatchDogFailure:
                    ret = "KF_WatchDogFailure (Watchdog has been triggered)";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorPX_BoardFailure:
                    ret = "PX Function Board failure";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorPX_PressureSensorFailure:
                    ret = "PX pressure sensor reading failure";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorPX_HumiditySensorFailure:
                    ret = "PX humidity sensor reading failure";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorPX_HeatingTemperature:
                    ret = "PX Temperature control failure";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorPX_TemperatureSensorFailure:
                    ret = "PX temperature sensor defect";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorPX_SafetyCoverFailure:
                    ret = "PX safety cover failure";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorPX_ValveFailure:
                    ret = "PX valve failure";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorPX_PumpFailure:
                    ret = "PX pump failure";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorPX_MotionSensorFailure:
                    ret = "PX motion sensor failure";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorPX_RinsingStation:
                    ret = "PX rinsing station failure";
                    break;
                case EModernTimes_ErrorReason.eModernTimes_ErrorPX_SensorFailure:
                    ret = "PX sensor failure";
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Names the board, motor, pump, stirrer, LED, buzzer, cover, reader or KF part that a
        /// fatal error came from. Unlisted sources return "unknown error source".
        /// </summary>
        private static string convertErrorSourceIdToString(EModernTimes_ErrorSource id)
        {
            // Default kept when no case matches, so setFatalError always stores a non-empty source
            // text.
            string ret = "unknown error source";

            switch (id)
            {
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceMainBoard:
                    ret = "MainBoard";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceRack:
                    ret = "Rack";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceTowerA:
                    ret = "TowerA";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceTowerB:
                    ret = "TowerB";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceXYZLogic:
                    ret = "XYZLogic";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceFunctionOptionBoard:
                    ret = "FunctionOptionBoard";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceDataOptionBoard:
                    ret = "DataOptionBoard";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceKFBoard:
                    ret = "KF Function Board";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourcePXBoard:
                    ret = "PX Function Board";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceUSB:
                    ret = "USB";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceMotorX:
                    ret = "MotorX";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceMotorY1:
                    ret = "MotorY1";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceMotorZ1:
                    ret = "MotorZ1";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceMotorY2:
                    ret = "MotorY2";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceMotorZ2:
                    ret = "MotorZ2";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourcePump1b:
                    ret = "Pump1b";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourcePump2a:
                    ret = "Pump2a";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourcePump2b:
                    ret = "Pump2b";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourcePump3a:
                    ret = "Pump3a";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourcePump3b:
                    ret = "Pump3b";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourcePump4a:
                    ret = "Pump4a";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourcePump4b:
                    ret = "Pump4b";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourcePump5a:
                    ret = "Pump5a";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourcePump5b:
                    ret = "Pump5b";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourcePump6a:
                    ret = "Pump6a";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourcePump6b:
                    ret = "Pump6b";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceStirrer1:
                    ret = "Stirrer1";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceStirrer2:
                    ret = "Stirrer2";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceStirrer3:
                    ret = "Stirrer3";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceStirrer4:
                    ret = "Stirrer4";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceStirrer5:
                    ret = "Stirrer5";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceStirrer6:
                    ret = "Stirrer6";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceLedGreenTowerA:
                    ret = "LedGreenTowerA";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceLedRedTowerA:
                    ret = "LedRedTowerA";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceLedGreenTowerB:
                    ret = "LedGreenTowerB";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceLedRedTowerB:
                    ret = "LedRedTowerB";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceBuzzerTowerA:
                    ret = "BuzzerTowerA";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceBuzzerTowerB:
                    ret = "BuzzerTowerB";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceCoverUp:
                    ret = "CoverUp (//row at handling station)";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceCoverUp1:
                    ret = "CoverUp1";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceCoverUp2:
                    ret = "CoverUp2";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceCoverUp3:
                    ret = "CoverUp3";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceCoverUp4:
                    ret = "CoverUp4";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceCoverUp5:
                    ret = "CoverUp5";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceRFID1:
                    ret = "RFID1";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceRFID2:
                    ret = "RFID2";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceBarcode1:
                    ret = "Barcode1";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceBarcode2:
                    ret = "Barcode2";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceKF_TemperatureSensor:
                    ret = "KF_TemperatureSensor";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceKF_OvenPowerBoard:
                    ret = "KF_OvenPowerBoard";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceKF_RackSensorBoard:
                    ret = "KF_RackSensorBoard";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceKF_AirPump:
                    ret = "KF_AirPump";
                    break;
                case EModernTimes_ErrorSource.eModernTimes_ErrorSourceKF_StopValve:
                    ret = "KF_StopValve";
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Text for the detail number of a fatal error. Most entries give the enum short name
        /// followed by a bracketed explanation, which keeps the name searchable next to the
        /// readable part.
        /// </summary>
        private static string convertErrorDetailIdToString(EModernTimes_ErrorDetail id)
        {
            // Default for detail numbers with no case; the explicit None case returns "None"
            // instead.
            string ret = "unknown error detail";
            switch (id)
            {
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailNone:
                    ret = "None";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailSteppermotor:
                    ret = "Steppermotor (L6470 sent Motor error)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailGoUntil:
                    ret = "GoUntil (L6470 GoUntil failed)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailGetParameter:
                    ret = "GetParameter (L6470 GetParameter(x) failed)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailGetPosition:
                    ret = "GetPosition (L6470 GetParameter(Position) failed)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailRun:
                    ret = "Run (L6470 Run failed)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailSetParameter:
                    ret = "SetParameter (L6470 SetParameter failed)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailQeiAtStart:
                    ret = "QeiAtStart (QEI failed at start)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailQeiAtStopped:
                    ret = "QeiAtStopped (QEI failed at stopped)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailQeiAtMoving:
                    ret = "QeiAtMoving (QEI failed at moving)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailGoto:
                    ret = "Goto (L6470 GoTo failed)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailStop:
                    ret = "Stop (L6470 stop failed)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailReleaseSW:
                    ret = "ReleaseSW (release home sensor failed)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailHomeSensorIntrDuringReleaseSW:
                    ret = "HomeSensorIntrDuringReleaseSW (home sensor interrupt when leaving home sensor (ReleaseSW))";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailHomeSensorIntrGoto:
                    ret = "HomeSensorIntrGoto (home sensor interrupt when moving)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailHomingMove:
                    ret = "HomingMove (homing failed)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailStopRack:
                    ret = "StopRack (stop rack failed)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailStopLift:
                    ret = "StopLift (stop lift failed)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailUserManipulation:
                    ret = "UserManipulation (the user has probably lifted the titration head during homing)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailBeakerDetectionTooEarly:
                    ret = "BeakerDetectionTooEarly (may be the beaker is too high)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailFlash:
                    ret = "Flash (internal flash failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailOneWire:
                    ret = "OneWire (internal one wire failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailIOExpanderError:
                    ret = "IOExpanderError (external io-expander failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailIOExpanderParam:
                    ret = "IOExpanderParam (external io-expander software failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailIOExpanderNotPresent:
                    ret = "IOExpanderNotPresent (external io-expander not present)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailIOExpanderPlausibilityFailure:
                    ret = "IOExpanderPlausibilityFailure (external io-expander and L6470 have different home sensor values)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailIOExpanderNotSupported:
                    ret = "IOExpanderNotSupported (external too many io-expander)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPWMExpanderError:
                    ret = "PWMExpanderError (external PWM-expander software failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailMoveLiftUp:
                    ret = "MoveLiftUp (go to next sample)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailMoveRack:
                    ret = "MoveRack (go to next sample)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailMoveLiftDown:
                    ret = "MoveLiftDown (go to next sample)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailYwithoutZ:
                    ret = "YwithoutZ (Motor Control Y present without Z)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailYwithoutX:
                    ret = "YwithoutX (Motor Control Y present without X (not used now))";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailNoMotorDetected:
                    ret = "NoMotorDetected (No Motor Control present)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailNoI2CEepromDetected:
                    ret = "NoI2CEepromDetected (No I2C Eeprom present)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailRackPlatformWrong:
                    ret = "RackPlatformWrong (Rack Platform does not fit to the Device Platform)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailRfidInventaryFailure:
                    ret = "RfidInventaryFailure (RFID Failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailRfidPollingFailure:
                    ret = "RfidPollingFailure (RFID polling read Failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailRfidReadFailure:
                    ret = "RfidReadFailure (RFID read Failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailRfidWriteFailure:
                    ret = "RfidWriteFailure (RFID write Failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailRfidComFailure:
                    ret = "RfidComFailure (RFID SPI communication Failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailRfidIntFailure:
                    ret = "RfidIntFailure (RFID internal Failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailLifeSignMissing:
                    ret = "LifeSignMissing (Life sign response from instrument missing)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailUSBConnectionLost:
                    ret = "USBConnectionLost (USB connection lost)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailUserFailure:
                    ret = "UserFailure (the user plugged the wrong device at the Autosampler)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailTypificationChecksum:
                    ret = "TypificationChecksum (Typification Checksum not valid)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailTypificationDeviceType:
                    ret = "TypificationDeviceType (Typification Device Type not valid)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailTypificationHWRevision:
                    ret = "TypificationHWRevision (Typification Hardware Revision not valid)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailTypificationPlatform:
                    ret = "TypificationPlatform (Typification Platform not valid)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailTypificationMissing:
                    ret = "TypificationMissing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailTowerBwithoutA:
                    ret = "TowerBwithoutA (Tower B)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailWithoutTowerA:
                    ret = "WithoutTowerA (No tower A)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailWithoutX:
                    ret = "WithoutX (No Rack MotorControl)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailWithoutRFIDreader:
                    ret = "WithoutRFIDreader (No TRF796x detected)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailNoTowerTypification:
                    ret = "NoTowerTypification (Tower is not typified)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailTowerTypificationWrong:
                    ret = "TowerTypificationWrong (Tower is not typified)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailTowerOrientationWrong:
                    ret = "TowerOrientationWrong (Tower is not typified)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailFlexWithY:
                    ret = "FlexWithY (Flex Tower with Y)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailProMaxWithoutY:
                    ret = "ProMaxWithoutY (Flex Tower with Y)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_OvenTemperatureADC:
                    ret = "KF_OvenTemperatureADC (ADC Failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_OvenTemperatureSensor:
                    ret = "KF_OvenTemperatureSensor (ADC PT100 failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_BoardMissing:
                    ret = "KF_BoardMissing (KF board missing)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_ConfigurationFailed:
                    ret = "KF_ConfigurationFailed (ADC PT100 configuration failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_MainsVoltageTooLow:
                    ret = "KF_MainsVoltageTooLow (Mains voltage changed from 230V to 110V)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_MainsVoltageTooHigh:
                    ret = "KF_MainsVoltageTooHigh (Mains voltage changed from 110V to 230V)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_BoardRevisionTooHigh:
                    ret = "KF_BoardRevisionTooHigh (Revision of KF board too high for Firmware)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_OvenTemperatureTooHigh:
                    ret = "KF_OvenTemperatureTooHigh (ADC PT100 failure or Oven control failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_OvenTemperatureTooLow:
                    ret = "KF_OvenTemperatureTooLow (ADC PT100 failure or Oven control failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_OvenTemperatureSensorMissing:
                    ret = "KF_OvenTemperatureSensorMissing (Temperature Sensor Resistor out of range)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_TypificationDongleFailure:
                    ret = "KF_TypificationDongleFailure (Typification dongle found in standard device)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_GasFlowUserFailure:
                    ret = "KF_GasFlowUserFailure (Gas flow user failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_HeatingTubeFailure:
                    ret = "KF_HeatingTubeFailure (Heating tube wrong connected)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_RangeRelayNotOpen:
                    ret = "KF_RangeRelayNotOpen (Range Relay not open)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_RangeRelayNotClosed:
                    ret = "KF_RangeRelayNotClosed (Range Relay not closed)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailKF_FanNotDetected:
                    ret = "KF_FanNotDetected (Oven Fan or detection defect)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_BoardMissing:
                    ret = "PX_BoardMissing (PX Function Board missing)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_HeatingTemperatureADC:
                    ret = "PX_HeatingTemperatureADC (PX ADC failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_HeatingTemperatureSensor:
                    ret = "PX_HeatingTemperatureSensor (PX ADC PT100 failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_HeatingTemperatureTooHigh:
                    ret = "PX_HeatingTemperatureTooHigh (PX Temperature too high - ADC PT100 failure or heating control failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_HeatingTemperatureTooLow:
                    ret = "PX_HeatingTemperatureTooLow (PX Temperature too low - ADC PT100 failure or heating control failure)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_HeatingTemperatureSensorMissing:
                    ret = "PX_HeatingTemperatureSensorMissing (PX Temperature sensor not detected or resistor value out of range)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_PressureSensorMissing:
                    ret = "PX Pressure sensor missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_HumiditySensorMissing:
                    ret = "PX Humidity sensor missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_WithoutY:
                    ret = "PX_WithoutY (No PX Arm detected)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_SafetyCoverMissing:
                    ret = "PX safety cover is missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_Valve1Missing:
                    ret = "PX valve 1 missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_Valve2Missing:
                    ret = "PX valve 2 missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_Valve3Missing:
                    ret = "PX valve 3 missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_Valve4Missing:
                    ret = "PX valve 4 missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_Valve5Missing:
                    ret = "PX valve 5 missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_Valve6Missing:
                    ret = "PX valve 6 missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_Valve7Missing:
                    ret = "PX valve 7 missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_Valve8Missing:
                    ret = "PX valve 8 missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_Pump1Missing:
                    ret = "PX pump 1 missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_Pump2Missing:
                    ret = "PX pump 2 missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_Pump3Missing:
                    ret = "PX pump 3 missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_MotionSensorMissing:
                    ret = "PX motion sensor missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_RinsingStationMissing:
                    ret = "PX rinsing station missing";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailMoveArm:
                    ret = "Longterm test: Move arm error (MoveArm)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_SafetyCoverSensor:
                    ret = "PX Safety Cover sensor failed (PX_SafetyCoverSensor)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_VialSensor:
                    ret = "PX vial sensor failed (PX_VialSensor)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_RotateSensor:
                    ret = "PX rotation sensor failed (PX_RotateSensor)";
                    break;
                case EModernTimes_ErrorDetail.eModernTimes_ErrorDetailPX_BeakerSensor:
                    ret = "PX beaker detection sensor failed (PX_BeakerSensor)";
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Text for a command result number, used for the detail of command rejections in
        /// setCmdRejectionError and handleException. The table also covers the accepted results, so
        /// a result that was not a rejection still gets readable text.
        /// </summary>
        private static string convertCmdResultToString(EModernTimes_CmdResult id)
        {
            // Default kept for any result number without a case.
            string ret = "Unknown Cmd Rejection";
            switch (id)
            {
                // The two accepted results come first; the remaining cases are rejection reasons.
                case EModernTimes_CmdResult.eModernTimes_CmdAccepted:
                    ret = "Command successfully accepted.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdAcceptedAndExecuted:
                    ret = "Command already executed at the same time as reply is sent";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionUnknownCmd:
                    ret = "Command ID unknown";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionNotImplemented:
                    ret = "Command not accepted in this version.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionInternalError:
                    ret = "Software failure";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionParameterRange:
                    ret = "Parameter values outside range.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionWrongCmd:
                    ret = "Wrong command parameters";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionDeviceNotPresent:
                    ret = "Device not present.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionWrongConfig:
                    ret = "Wrong configuration data.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionWrongState:
                    ret = "Device is not ready.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionInvalidFwImage:
                    ret = "Firmware update image is invalid.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionCrcError:
                    ret = "CRC error";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionInternalFlashError:
                    ret = "Internal error at writing to internal flash";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionExternalFlashError:
                    ret = "External error at writing to internal flash";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionRackNotReady:
                    ret = "Error when writing InMotion rack data. Install rack correctly and reconfigure the rack again in the InMotion titration stand setup.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionLiftNotReady:
                    ret = "Action not possible while tower lift is moving.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionXYZNotReady:
                    ret = "Not ready for this command";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionLiftInWrongPosition:
                    ret = "Lift in wrong position for this command";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionRackInWrongPosition:
                    ret = "Rack in wrong position for this command";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionCalcTargetLiftFailed:
                    ret = "Calculation of Lift Target failed";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionCalcTargetRackFailed:
                    ret = "Calculation of Rack Target failed";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionWrongMotorState:
                    ret = "Command not possible in actual motor state";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionGetPresentCallDenied:
                    ret = "Get Channel Present can't be called when channel is active";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionOneWireNotPresent:
                    ret = "No OneWire EEPROM";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionOneWireAccessError:
                    ret = "One wire file open failed";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionOneWireReadError:
                    ret = "One wire file read failed";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionOneWireWriteError:
                    ret = "One wire file write failed";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionOneWireTypeWrong:
                    ret = "One wire typification failure";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionChannelNotPresent:
                    ret = "Channel is not available";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionChannelInUse:
                    ret = "Channel is already on by other command";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionChannelLocked:
                    ret = "Channel is used by neighbor channel";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionAliquotationDenied:
                    ret = "The aliquoting beaker is configured but not supported by this InMotion type. Change the configuration in the titration stand setup.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionRackAtAliquotation:
                    ret = "Lift Position not possible at Aliquotation";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionRfidUnknownReader:
                    ret = "Unknown RFID reader device";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionRfidBadBlockAlign:
                    ret = "RFID reader bad memory block alignment";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionRfidReaderError:
                    ret = "RFID reader does not work";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionRfidNoContactlessDevice:
                    ret = "No contactless device in RFID reader range";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionRfidReaderComm:
                    ret = "RFID reader communication error";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionRfidTooManyContactlessDev:
                    ret = "RFID reader too many contactless devices";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionRfidNoRespFromContactlessDev:
                    ret = "RFID reader no response from contactless device";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionRfidBadRespFromContactlessDev:
                    ret = "RFID reader bad response from contactless device";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionRfidViccCommandError:
                    // Three reader result codes share the bare text "RFID reader", so the record's
                    // code is needed to tell them apart.
                    ret = "RFID reader";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionRfidViccBlockOutOfRange:
                    ret = "RFID reader";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionRfidViccGeneralError:
                    ret = "RFID reader";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionRfidWriteError:
                    ret = "Error when writing InMotion rack data. Install rack correctly and reconfigure the rack again in the InMotion titration stand setup.";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionSampleReaderDeviceBusy:
                    ret = "RFID/Barcode reader is busy (reading or writing)";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionSampleReaderIsReadOnly:
                    ret = "Barcode reader can't write data)";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionRackTypeNotValid:
                    ret = "No or incompatible rack in position on InMotion.";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionRackTypeHasNoCoverUp:
                    ret = "No CoverUp available for actual rack type";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionRackTypeHasNoHandlingStation:
                    ret = "No Handling Station available for actual rack type";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionLiftBlockedByBeaker:
                    ret = "Move lift down command when beaker detected";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionNoDataAvailable:
                    ret = "No data available from barcode reader";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionArmNotAtAliquotation:
                    ret = "Lift Position not possible if Y not at Aliquotation";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionWrongDirection:
                    ret = "The pump direction is not supported by the connected pump.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionWrongRate:
                    ret = "The pump rate is not supported by the connected pump.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionWrongRowForSampleData:
                    ret = "Actual beaker is at wrong row for RFID or barcode reader";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionCOD_Denied:
                    ret = "COD kit is configured but not supported by this InMotion type. Change the configuration in the titration stand setup.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionMoveToAliquotationBeakerDenied:
                    ret = "Moving to Aliquotation beaker not possible.";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionPumpOutputUsedByKF_GasFlowControl:
                    ret = "Pump output is used by air pump or stop valve.";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionNotSupportedByKF_Type:
                    ret = "Command not supported by InMotionKF type.";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionWrongKF_GasFlowControl:
                    ret = "Wrong air pump or stop valve at pump output.";
                    break;
                case EModernTimes_CmdResult.eModerntimes_CmdRejectionPumpOutputUsedByKF_HeatingTube:
                    ret = "Pump output is used by heating tube.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionArmNotReady:
                    ret = "Arm must have stopped for this command.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionArmInWrongPosition:
                    ret = "Arm in wrong position for this command.";
                    break;
                case EModernTimes_CmdResult.eModernTimes_CmdRejectionCalcTargetArmFailed:
                    ret = "Calculation of Arm Target failed.";
                    break;
                default:
                    break;
            }
            // Returns the matched text or the default set at the start.
            return ret;
        }

        #endregion
    }
}
