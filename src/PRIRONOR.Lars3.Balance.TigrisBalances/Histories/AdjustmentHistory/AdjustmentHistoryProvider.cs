/*
 * Reads the adjustment history from the balance and turns each raw response into an
 * AdjustmentHistoryItem. ReadHistoryAsync clears the shared HistoryItems list and then runs two
 * list reads in sequence, one per history list. ProcessNewItem parses a single response. It checks
 * the field count, maps numeric codes for type, trigger and inclination state, and parses the
 * timestamp and measurement fields. A failed parse is logged and the entry is dropped instead of
 * being added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.History;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.History;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Histories.AdjustmentHistory
{
    public class AdjustmentHistoryProvider : PRIRONOR.Lars3.Sics.Balance.AdjustmentHistoryProvider
    {        
        /// <summary>
        /// Static, so one logger serves all instances.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        public AdjustmentHistoryProvider(ISicsClient sicsClient)
            : base(sicsClient)
        { }


        /// <summary>
        /// Fields 0, 13 and 14 are not read here. Field 1 holds the type code, 2 the trigger, 3 and
        /// 4 the date and time, 5 to 12 the measurements and settings, and the last one or two
        /// fields the technician name and inclination state.
        /// </summary>
        protected override void ProcessNewItem(IReadOnlyList<String> data, AdjustmentMode mode)
        {
            // Accepts 16 or 17 fields; any other count logs the count and the comma-joined fields,
            // then drops the entry.
            if (data.Count != 16 && data.Count != 17)
            {
                Logger.Error("Wrong data count:" + data.Count);
                var input = String.Join(",", data);
                Logger.Error(input);
                return;
            }

            var item = new AdjustmentHistoryItem { Mode = mode };

            Int32 parsedInt;
            // Codes 1 to 19 each map to one adjustment type; text that is not a number is logged
            // and drops the entry.
            if (Int32.TryParse(data[1], out parsedInt))
            {
                switch (parsedInt)
                {
                    case 1:
                        item.Type = AdjustmentType.External;
                        break;
                    case 2:
                        item.Type = AdjustmentType.FlexCal;
                        break;
                    case 3:
                        item.Type = AdjustmentType.ExtCalPointDependent;
                        break;
                    case 4:
                        item.Type = AdjustmentType.ExtCalPointIndependent;
                        break;
                    case 5:
                        item.Type = AdjustmentType.ExtCalLinear;
                        break;
                    case 6:
                        item.Type = AdjustmentType.ExtCalLinearTwoPoint;
                        break;
                    case 7:
                        item.Type = AdjustmentType.ExtCalLinearTwoPointThreeWeights;
                        break;
                    case 8:
                        item.Type = AdjustmentType.ExtCalLinearThreePoint;
                        break;
                    case 9:
                        item.Type = AdjustmentType.FlexCalPointDependent;
                        break;
                    case 10:
                        item.Type = AdjustmentType.External_LimitedView;
                        break;
                    case 11:
                        item.Type = AdjustmentType.FlexCalPointDependent_LimitedView;
                        break;
                    case 12:
                        item.Type = AdjustmentType.ExtCalPointIndependent_LimitedView;
                        break;
                    case 13:
                        item.Type = AdjustmentType.ExtCalLinear_LimitedView;
                        break;
                    case 14:
                        item.Type = AdjustmentType.CalFromGravity;
                        break;
                    case 15:
                        item.Type = AdjustmentType.ExtCalLinearTwoPointThreeWeights_LimitedView;
                        break;
                    case 16:
                        item.Type = AdjustmentType.ExtCalLinearThreePoint_LimitedView;
                        break;
                    case 17:
                        item.Type = AdjustmentType.ExtCalLinearTwoPoint_LimitedView;
                        break;
                    case 18:
                        item.Type = AdjustmentType.FlexCalServicePoint;
                        break;
                    case 19:
                        item.Type = AdjustmentType.FlexCalPointNotDetectable;
                        break;
                }
            }
            else
            {
                Logger.Error("Parse Error:" + data[1]);
                return;
            }

            if (Int32.TryParse(data[2], out parsedInt))
            {
                // Trigger codes 0 to 5 are mapped; any other number, or text that is not a number,
                // is logged and drops the entry.
                switch (parsedInt)
                {
                    case 0:
                        item.Trigger = AdjustmentTrigger.Manual;
                        break;
                    case 1:
                        item.Trigger = AdjustmentTrigger.Automatic;
                        break;
                    case 2:
                        item.Trigger = AdjustmentTrigger.Timer;
                        break;
                    case 3:
                        item.Trigger = AdjustmentTrigger.TimerAuto;
                        break;
                    case 4:
                        item.Trigger = AdjustmentTrigger.Sics;
                        break;
                    case 5:
                        item.Trigger = AdjustmentTrigger.AutomaticAfterStartup;
                        break;
                    default:
                        Logger.Error("Parse Result (Trigger):" + parsedInt);
                        return;
                }
            }
            else
            {
                Logger.Error("Parse Error (Trigger):" + data[2]);
                return;
            }
            
            DateTime result;
            // Date and time arrive as two fields and are joined with a space before an exact,
            // culture-invariant parse as day.month.year followed by 24-hour time.
            if (DateTime.TryParseExact(data[3] + " " + data[4], "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                item.Timestamp = result;
            }
            else
            {
                Logger.Error("Parse Error (Timestamp):" + data[3] + " " + data[4]);
                return;
            }

            // Temperatures, reference weight in grams and deviation are parsed with invariant
            // culture, so a dot is the decimal separator. Fields 9 to 12 are integer ids passed to
            // Converter. Any exception in this block drops the whole entry.
            try
            {
                item.TemperatureOne = Double.Parse(data[5], CultureInfo.InvariantCulture);
                item.TemperatureTwo = Double.Parse(data[6], CultureInfo.InvariantCulture);
                item.ReferenceWeight = Weight.FromString(data[7], Unit.Gram, CultureInfo.InvariantCulture);
                item.Deviation = Decimal.Parse(data[8], CultureInfo.InvariantCulture);
                item.WeighingMode = Converter.WeighingModeFromId(Int32.Parse(data[9]));
                item.EnvironmentMode = Converter.EnvironmentalConditionFromId(Int32.Parse(data[10]));
                item.ValueRelease = Converter.WeighingValueReleaseFromId(Int32.Parse(data[11]));
                item.AutoZero = Converter.AutoZeroStateFromId(Int32.Parse(data[12]));
            }
            catch (Exception e)
            {
                Logger.Error("Parse Error (Temp-Auto0):", e);
                return;
            }

            // Only Normal mode carries a technician name, in field 15; other modes get the
            // not-available text.
            item.ServiceTechnicianName = item.Mode == AdjustmentMode.Normal
                                            ? data[ 15 ]
                                            : Text.NA;


            // The inclination code follows the name, so it sits at index 16 in Normal mode and at
            // 15 otherwise. A Normal entry with 17 fields has the name at 15 and the code at 16,
            // while a non-Normal entry with 16 fields has the code at 15. Codes 0 to 3 are mapped,
            // and anything else drops the entry.
            if (int.TryParse(data[15 + (item.Mode == AdjustmentMode.Normal ? 1 : 0)], out parsedInt))
            {
                switch (parsedInt)
                {
                    case 0:
                        item.InclinationState = InclinationState.No;
                        break;
                    case 1:
                        item.InclinationState = InclinationState.OK;
                        break;
                    case 2:
                        item.InclinationState = InclinationState.Bad;
                        break;
                    case 3:
                        item.InclinationState = InclinationState.Unknown;
                        break;
                    default:
                        Logger.Error("Parse Result (InclinationState):" + parsedInt);
                        return;
                }
            }
            else
            {
                Logger.Error("Parse Error (InclinationState):" + data[15 + (item.Mode == AdjustmentMode.Normal ? 1 : 0)]);
                return;
            }

            // Reached only when every earlier check passed, so a partly parsed item is never
            // added.
            HistoryItems.Add(item);
        }
        
        /// <summary>
        /// Clears the list before reading, so repeated calls do not pile up entries; the second
        /// list read starts only after the first has completed.
        /// </summary>
        public override async Task ReadHistoryAsync(CancellationToken cancellationToken)
        {
            HistoryItems.Clear();

            // Read service/normal adjustment history list
            await new ListReadCommand(_sicsClient, ProcessNewServiceItem, "XU0002").ExecuteAsync(cancellationToken);
            await new ListReadCommand(_sicsClient, ProcessNewUserItem, "XU0003").ExecuteAsync(cancellationToken);
        }
    }
}
