/*
 * Builds the balance's adjustment history by reading two lists over a SICS client and turning each
 * 22-field record into an AdjustmentHistoryItem. ReadHistoryAsync clears the shared observable
 * collection, then runs a list read for service adjustments followed by one for user adjustments.
 * Each command is given a callback that tags records with the matching mode. ProcessNewItem maps
 * the numeric codes in a record to enums, parses timestamp, temperatures, weight and deviation,
 * and appends the item. A lone "A" field is skipped, and any other malformed record throws
 * ResponseParsingException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.History;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.History;

namespace PRIRONOR.Lars3.Sics.Balance
{
	public class AdjustmentHistoryProvider : IAdjustmentHistoryProvider
	{
		#region members

		/// <summary>
		/// Protected, so derived classes overriding ReadHistoryAsync or ProcessNewItem can send
		/// commands on the same client.
		/// </summary>
		protected readonly ISicsClient _sicsClient;
		/// <summary>
		/// Created once and never replaced, so anything bound to HistoryItems keeps seeing the
		/// later Clear and Add calls and their change notifications.
		/// </summary>
		private readonly ObservableCollection<IHistoryItem> _historyItems;

		#endregion

		#region construction

		public AdjustmentHistoryProvider(ISicsClient sicsClient)
		{
			_sicsClient = sicsClient;
			_historyItems = new ObservableCollection<IHistoryItem>();
		}

		#endregion

		#region IAdjustmentHistoryProvider

		public ObservableCollection<IHistoryItem> HistoryItems => _historyItems;

		#endregion

		#region implementation

		/// <summary>
		/// Callback for the XM0029 list read; every record it receives is tagged as Service.
		/// </summary>
		protected void ProcessNewServiceItem(IReadOnlyList<string> data)
		{
			ProcessNewItem(data, AdjustmentMode.Service);
		}

		/// <summary>
		/// Callback for the XM0030 list read; every record it receives is tagged as User.
		/// </summary>
		protected void ProcessNewUserItem(IReadOnlyList<string> data)
		{
			ProcessNewItem(data, AdjustmentMode.User);
		}

		protected virtual void ProcessNewItem(IReadOnlyList<string> data, AdjustmentMode mode)
		{
			// A reply made of the single field "A" yields no item and no exception.
			if (data.Count == 1 && data[0] == "A")
			{//"A" (cancel)
				return;
			}

			// Every other record must have exactly 22 fields, because the steps below read fixed
			// positions within it.
			if (data.Count != 22)
			{
				throw new ResponseParsingException();
			}

			AdjustmentHistoryItem item = new AdjustmentHistoryItem();

			item.Mode = mode;

			// Field 1 selects the adjustment group and field 2 the kind within it, e.g. 3 then 5
			// gives BldgLinearTemperatureGradient. A pair outside the listed combinations, such as
			// 4 then 2, throws ResponseParsingException. int.Parse throws FormatException on
			// non-numeric text.
			int id = int.Parse(data[1]);
			switch (id)
			{
				case 0:
					switch (int.Parse(data[2]))
					{
						case 1:
							item.Type = AdjustmentType.ZeroPoint;
							break;
						case 2:
							item.Type = AdjustmentType.CalibrationPoint;
							break;
						case 3:
							item.Type = AdjustmentType.LinearityPoint;
							break;
						default:
							throw new ResponseParsingException();
					}
					break;
				case 1:
					switch (int.Parse(data[2]))
					{
						case 1:
							item.Type = AdjustmentType.TareZero;
							break;
						case 2:
							item.Type = AdjustmentType.TareLoad;
							break;
						case 3:
							item.Type = AdjustmentType.TareToleranceMin;
							break;
						case 4:
							item.Type = AdjustmentType.TareToleranceMax;
							break;
						case 5:
							item.Type = AdjustmentType.TareNominalWeight;
							break;
						case 6:
							item.Type = AdjustmentType.TareDeltaValue;
							break;
						case 7:
							item.Type = AdjustmentType.TareMinWeight;
							break;
						default:
							throw new ResponseParsingException();
					}
					break;
				case 2:
					switch (int.Parse(data[2]))
					{
						case 1:
							item.Type = AdjustmentType.BldgZero;
							break;
						case 2:
							item.Type = AdjustmentType.BldgZeroBacklight;
							break;
						case 3:
							item.Type = AdjustmentType.BldgZeroInternal;
							break;
						default:
							throw new ResponseParsingException();
					}
					break;
				case 3:
					switch (int.Parse(data[2]))
					{
						case 1:
							item.Type = AdjustmentType.BldgLinear;
							break;
						case 2:
							item.Type = AdjustmentType.BldgLinearBacklight;
							break;
						case 3:
							item.Type = AdjustmentType.BldgLinearInternal;
							break;
						case 4:
							item.Type = AdjustmentType.BldgLinearShield;
							break;
						case 5:
							item.Type = AdjustmentType.BldgLinearTemperatureGradient;
							break;
						default:
							throw new ResponseParsingException();
					}
					break;
				case 4:
					if (int.Parse(data[2]) == 1)
					{
						item.Type = AdjustmentType.BldgIndTemperatureGradient;
					}
					else
					{
						throw new ResponseParsingException();
					}
					break;
				case 5:
					switch (int.Parse(data[2]))
					{
						case 1:
							item.Type = AdjustmentType.SenSinglePoint;
							break;
						case 2:
							item.Type = AdjustmentType.SenMultiplePoints;
							break;
						case 3:
							item.Type = AdjustmentType.SenKilogramComparison;
							break;
						case 4:
							item.Type = AdjustmentType.SenKiloPoundComparison;
							break;
						case 7:
							item.Type = AdjustmentType.SenSinglePointZero;
							break;
						case 8:
							item.Type = AdjustmentType.SenMultiplePointsZero;
							break;
						case 9:
							item.Type = AdjustmentType.SenZeroDoesntMatchConversionRate;
							break;
						default:
							throw new ResponseParsingException();
					}
					break;
				case 6:
					switch (int.Parse(data[2]))
					{
						case 1:
							item.Type = AdjustmentType.BilShorterAutoZero;
							break;
						case 2:
							item.Type = AdjustmentType.BilAutoZeroInterval;
							break;
						case 3:
							item.Type = AdjustmentType.BilAutoZeroRange;
							break;
						default:
							throw new ResponseParsingException();
					}
					break;
				case 7:
					switch (int.Parse(data[2]))
					{
						case 1:
							item.Type = AdjustmentType.SenKCompTemperatureRange;
							break;
						case 2:
							item.Type = AdjustmentType.SenKCompFilter;
							break;
						case 3:
							item.Type = AdjustmentType.SenKCompAmplifier;
							break;
						case 4:
							item.Type = AdjustmentType.SenKCompAnalogToDigitalConverter;
							break;
						case 7:
							item.Type = AdjustmentType.SenKCompPCBTemperatureRange;
							break;
						default:
							throw new ResponseParsingException();
					}
					break;
				case 8:
					if (int.Parse(data[2]) == 1)
					{
						item.Type = AdjustmentType.SenKCompTreeMatrix;
					}
					else
					{
						throw new ResponseParsingException();
					}
					break;
				default:
					throw new ResponseParsingException();
			}//id

			// Field 3 is the trigger code, accepted only from 0 to 5.
			id = int.Parse(data[3]);
			switch (id)
			{
				case 0:
					item.Trigger = AdjustmentTrigger.Operator;
					break;
				case 1:
					item.Trigger = AdjustmentTrigger.Interval;
					break;
				case 2:
					item.Trigger = AdjustmentTrigger.Temperature;
					break;
				case 3:
					item.Trigger = AdjustmentTrigger.InternalRequest;
					break;
				case 4:
					item.Trigger = AdjustmentTrigger.Power;
					break;
				case 5:
					item.Trigger = AdjustmentTrigger.NetworkCommand;
					break;
				default:
					throw new ResponseParsingException();
			}//id

			// Fields 4 to 9 are year, month, day, hour, minute and second, in the DateTime
			// constructor's order. An impossible value such as month 13 makes the constructor
			// throw ArgumentOutOfRangeException.
			item.Timestamp = new DateTime(int.Parse(data[4]), int.Parse(data[5]), int.Parse(data[6]), int.Parse(data[7]), int.Parse(data[8]), int.Parse(data[9]));
			// Invariant culture keeps the period as decimal separator whatever the machine's
			// locale, here and for the weight and deviation below.
			item.TemperatureOne = double.Parse(data[10], CultureInfo.InvariantCulture);
			item.TemperatureTwo = double.Parse(data[11], CultureInfo.InvariantCulture);
			// The weight text is read with Unit.Milligram passed to Weight.FromString.
			item.ReferenceWeight = Weight.FromString(data[12], Unit.Milligram, CultureInfo.InvariantCulture);
			item.Deviation = decimal.Parse(data[13], CultureInfo.InvariantCulture);
			item.WeighingMode = Converter.WeighingModeFromId(int.Parse(data[14]));
			item.EnvironmentMode = Converter.EnvironmentalConditionFromId(int.Parse(data[15]));
			item.ValueRelease = Converter.WeighingValueReleaseFromId(int.Parse(data[16]));
			item.AutoZero = Converter.AutoZeroStateFromId(int.Parse(data[17]));
			// Field 20 is stored as text without parsing.
			item.ServiceTechnicianName = data[20];
			// Field 21 is the inclination state code, accepted only from 0 to 3.
			id = int.Parse(data[21]);
			switch (id)
			{
				case 0:
					item.InclinationState = InclinationState.Off;
					break;
				case 1:
					item.InclinationState = InclinationState.Tolerance;
					break;
				case 2:
					item.InclinationState = InclinationState.NotWithinTolerance;
					break;
				case 3:
					item.InclinationState = InclinationState.NotAvailable;
					break;
				default:
					throw new ResponseParsingException();
			}

			// A record is added only after every field has parsed; any throw above leaves the
			// collection without it.
			_historyItems.Add(item);
		}

		/// <summary>
		/// Clearing first makes each call replace the previous history. Service records come before
		/// user records because the second command starts only after the first is awaited. If a
		/// command throws or is cancelled, the collection holds only what was added before that
		/// point.
		/// </summary>
		public virtual async Task ReadHistoryAsync(CancellationToken cancellationToken)
		{
			_historyItems.Clear();
			await new ListReadCommand(_sicsClient, ProcessNewServiceItem, "XM0029").ExecuteAsync(cancellationToken, true);
			await new ListReadCommand(_sicsClient, ProcessNewUserItem, "XM0030").ExecuteAsync(cancellationToken, true);
		}

		#endregion
	}
}
