/*
 * Implements the balance driver for AxMxUmx models on top of the shared Tigris Balance base,
 * turning each query and setting into SICS commands sent through the inherited SicsClient.
 * One-line replies are read with SingleReadCommand or SingleIntReadCommand. Multi-line replies use
 * ListReadCommand, whose per-line callback checks the field count and adds results to a local list
 * or dictionary captured by the closure; that collection is complete only after ExecuteAsync
 * returns. Writes build a StatusCommand with appended arguments. In the dictionaries built by the
 * minimum-weighing list methods, results are keyed under method index 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Sics.Balance;
using System.Threading;
using PRIRONOR.Lars3.Balance;
using Converter = PRIRONOR.Lars3.Sics.Balance.Converter;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx
{
    /// <summary>
    /// AxMxUmx specialisation of the Tigris balance. It overrides inclination, serial number,
    /// capability lists and the minimum-weighing members, and leaves connection handling to the
    /// base.
    /// </summary>
    public class Balance : PRIRONOR.Lars3.Balance.TigrisBalances.Balance
    {
        #region Environment

        /// <summary>
        /// Environment capability bit flags. Each is a distinct power of two, so OR-ing all five
        /// gives 1|2|4|8|16 = 31, the mask assumed when XP0371 cannot be read.
        /// </summary>
        private const int Environment_VeryStable = 1;
        private const int Environment_Stable = 2;
        private const int Environment_Standard = 4;
        private const int Environment_Unstable = 8;
        private const int Environment_VeryUnstable = 16;
        #endregion

        #region Value Release

        /// <summary>
        /// Value release capability bit flags, built the same way as the environment flags. All
        /// five OR-ed together also give 31, the mask assumed when XP0372 fails.
        /// </summary>
        private const int ValueRelease_VeryFast = 1;
        private const int ValueRelease_Fast = 2;
        private const int ValueRelease_ReliablyFast = 4;
        private const int ValueRelease_Reliably = 8;
        private const int ValueRelease_VeryReliably = 16;
        #endregion

        /// <summary>
        /// Records the messages of failed capability reads and of failed weighing parameter
        /// conversions before they are replaced or rethrown.
        /// </summary>
        private readonly Logger logger = new Logger();

        public Balance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier, IBuiltInWeights builtInWeights, ICore core)
            : base(sicsClient, modelDecomposer, eventNotifier, builtInWeights, core)
        {
        }

        public override Task<InclinationState> GetInclinationState(CancellationToken cancellationToken)
        {
            // Returns Levelled without sending any command, so this model never reports another
            // inclination state.
            return Task.FromResult(InclinationState.Levelled);
        }

        public override async Task<String> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Any exception from the I14 read, whether a timeout, a parse error or a rejected
                // command, falls through to the I4 read below.
                return await I14Reader.GetSerialNumberAsync(SicsClient, cancellationToken);
            }
            catch (Exception)
            {
                // fallback to get serial number (very old two port terminals didnt support I14 command and return I4)
                return await new SingleReadCommand<String>(SicsClient, (data) =>
                                                               {
                                                                   // The I4 reply must have exactly two fields. The
                                                                   // second field is returned as the serial number; any
                                                                   // other count raises ResponseParsingException.
                                                                   if (data.Count != 2)
                                                                   {
                                                                       throw new ResponseParsingException();
                                                                   }

                                                                   return data[1];
                                                               }, "I4", new[] { "I4" })
                                    {
                                        // Bounds the fallback read at 3000 ms. If this read also
                                        // fails, its exception reaches the caller, because nothing
                                        // catches it here.
                                        TimeoutMs = 3000
                                    }.ExecuteAsync(cancellationToken);
            }
        }

        public override async Task<System.Collections.Generic.IList<WeighingMode>> GetWeighingModesAsync(CancellationToken cancellationToken)
        {
            // weighing mode 
            int wmList = await new SingleIntReadCommand(SicsClient, "XP0348").ExecuteAsync(cancellationToken);
            // There is no fallback here, unlike the environment and value release lists, so a
            // failed XP0348 read propagates to the caller.
            return WeighingModes.GetWeighingModes(wmList);
        }

        public override async Task<System.Collections.Generic.IList<EnvironmentMode>> GetEnvironmentModesAsync(CancellationToken cancellationToken)
        {
            int envList;
            try
            {
                envList = await new SingleIntReadCommand(SicsClient, "XP0371").ExecuteAsync(cancellationToken);
            }
            catch (Exception E)
            {
                // The failure is only logged and not rethrown, so callers still receive a list.
                logger.Error(E.Message);
                // Assumes every environment flag, mask 31, so EnvironmentModes is handed the full
                // set instead of an error.
                envList = Environment_VeryStable | Environment_Stable | Environment_Standard | Environment_Unstable | Environment_VeryUnstable;
            }
            // environmental condition
            return EnvironmentModes.GetEnvironmentModes(envList);
        }

        public override async Task<System.Collections.Generic.IList<ValueRelease>> GetValueReleasesAsync(CancellationToken cancellationToken)
        {
            int valueReleaseList;
            try
            {
                // value release
                valueReleaseList = await new SingleIntReadCommand(SicsClient, "XP0372").ExecuteAsync(cancellationToken);
            }
            catch (Exception E)
            {
                // As with XP0371, a failed XP0372 read is logged and replaced rather than
                // rethrown.
                logger.Error(E.Message);
                // Same OR as the environment fallback in a different order: 8|16|4|2|1 = 31, all
                // five value release flags.
                valueReleaseList = ValueRelease_Reliably | ValueRelease_VeryReliably | ValueRelease_ReliablyFast | ValueRelease_Fast | ValueRelease_VeryFast;
            }
            return ValueReleases.GetValueReleases(valueReleaseList);
        }

        public override async Task<System.Tuple<string, string>[]> GetMinWeighNameAndTestParametersListAsync(CancellationToken cancellationToken)
        {
            // Filled by the callback below, one tuple per reply line of XP0351.
            List<Tuple<string, string>> minWeighList = new List<Tuple<string, string>>();
            ListReadCommand listCmd = new ListReadCommand(SicsClient, (data) =>
                {
                    // Methodname, Transfer
                    if (data.Count != 2)
                    {
                        throw new ResponseParsingException();
                    }

                    // The second field fills both tuple items, e.g. a line with fields [x, M]
                    // yields (M, M).
                    minWeighList.Add(new Tuple<string, string>(data[1], data[1]));
                }, "XP0351");
            // The callback runs during this await. A line with the wrong field count raises
            // ResponseParsingException inside the callback.
            await listCmd.ExecuteAsync(cancellationToken, true, false);
            return minWeighList.ToArray();
        }

        public override async Task<System.Tuple<string, string>[]> GetMinWeighSettingsListAsync(CancellationToken cancellationToken)
        {
            List<Tuple<string, string>> minWeighList = new List<Tuple<string, string>>();
            ListReadCommand listCmd = new ListReadCommand(SicsClient, (data) =>
                {
                    // Methodname, mnr, value, unit 
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    // Item1 is the third field and Item2 is the third and fourth fields joined,
                    // e.g. fields [a, 1, 10, g] give ("10", "10, g").
                    minWeighList.Add(new Tuple<string, string>(data[2], data[2] + ", " + data[3]));
                }, "XP0349");
            await listCmd.ExecuteAsync(cancellationToken, true, false);
            return minWeighList.ToArray();
        }

        public override async Task<Dictionary<int, Tuple<string, string>>> GetMinWeighMethodsListAsync(CancellationToken cancellationToken)
        {
            var minWeighList = new Dictionary<int, Tuple<string, string>>();
            ListReadCommand listCmd = new ListReadCommand(SicsClient, (data) =>
                {
                    // Methodname, Transfer
                    if (data.Count != 2)
                    {
                        throw new ResponseParsingException();
                    }

                    // The key is fixed at 1, so if XP0351 returned a second line, Dictionary.Add
                    // would throw ArgumentException on the duplicate key.
                    int index = 1; // LC Balance has only one weighing method  
                    minWeighList.Add(index, new Tuple<string, string>(data[1], data[1]));
                }, "XP0351");
            await listCmd.ExecuteAsync(cancellationToken, true, false);
            return minWeighList;
        }

        public override async Task<Tuple<string, string>> GetMinWeighMethodAsync(int methodIndex, CancellationToken cancellationToken)
        {
            Tuple<string, string> minWeigh = null;
            ListReadCommand listCmd = new ListReadCommand(SicsClient, (data) =>
            {
                // Methodname, Transfer
                if (data.Count != 2)
                {
                    throw new ResponseParsingException();
                }
                // Assigned on every line, so the last XP0351 line wins. If the reply has no lines,
                // null is returned.
                minWeigh = new Tuple<string, string>(data[1], data[1]);
            }, "XP0351");
            await listCmd.ExecuteAsync(cancellationToken, true, false);
            return minWeigh;
        }
        /// <summary>
        /// get all rangeIndices and methods
        /// </summary>
        /// <param name="cancellationToken">for canceling parameter receiving</param>
        /// <returns>Dictionary<method-index, Dictionary<rangeIndex,  Tuple<limit, MinDraftScale>>></returns>
        public override async Task<Dictionary<int, Dictionary<int, Tuple<string, string>>>> GetMinWeighLimitsListAsync(CancellationToken cancellationToken)
        {
            // Outer key is the method index (always 1 here), inner key the range index parsed from
            // the reply.
            var minWeighList = new Dictionary<int, Dictionary<int, Tuple<string, string>>>();
            ListReadCommand listCmd = new ListReadCommand(SicsClient, (data) =>
                {
                    // rangeIndex, limit, (j.) MinDraftScale    
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    int index = 1; // LC Balance has only one weighing method  
                    // The inner dictionary is created lazily on the first reply line. If the reply
                    // is empty, the outer dictionary stays empty.
                    if (!minWeighList.ContainsKey(index))
                    {
                        minWeighList.Add(index, new Dictionary<int, Tuple<string, string>>());
                    }
                    var dic = minWeighList[index];
                    int rangeIndex;
                    // A range index field that is not an integer fails the whole read with
                    // ResponseParsingException.
                    if (!int.TryParse(data[1], out rangeIndex))
                    {
                        throw new ResponseParsingException();
                    }

                    // A repeated range index keeps the first line's values, e.g. lines for ranges
                    // 1, 2, 1 give entries 1 and 2, both from their first lines.
                    if (!dic.ContainsKey(rangeIndex))
                    {
                        dic.Add(rangeIndex, new Tuple<string, string>(data[2], data[3]));
                    }
                }, "XP0349");
            await listCmd.ExecuteAsync(cancellationToken, true, false);
            return minWeighList;
        }
        /// <summary>
        /// get all rangeIndices and methods
        /// </summary>
        /// <param name="methodIndex">method index</param>
        /// <param name="cancellationToken">for canceling parameter receiving</param>
        /// <returns>Dictionary<rangeIndex,  Tuple<limit, MinDraftScale>></returns>
        public override async Task<Dictionary<int, Tuple<string, string>>> GetMinWeighLimitsAsync(int methodIndex, CancellationToken cancellationToken)
        {
            // Flat form of the list method above: range index mapped to (limit, MinDraftScale),
            // with no outer method level.
            var minWeighLimits = new Dictionary<int, Tuple<string, string>>();
            ListReadCommand listCmd = new ListReadCommand(SicsClient, (data) =>
                {
                    // rangeIndex, limit, (j.) MinDraftScale    
                    if (data.Count != 4)
                    {
                        throw new ResponseParsingException();
                    }

                    int rangeIndex;
                    if (!int.TryParse(data[1], out rangeIndex))
                    {
                        throw new ResponseParsingException();
                    }

                    // As in the list variant, duplicate range indices are skipped rather than
                    // passed to Add, which would throw.
                    if (!minWeighLimits.ContainsKey(rangeIndex))
                    {
                        minWeighLimits.Add(rangeIndex, new Tuple<string, string>(data[2], data[3]));
                    }
                }, "XP0349");
            await listCmd.ExecuteAsync(cancellationToken, true, false);
            return minWeighLimits;
        }

        public override async Task<Dictionary<int, WeighingSetting>> GetMinWeighWeighingParametersListAsync(CancellationToken cancellationToken)
        {
            // Entry 1 collects one setting per XP0353 line; value release is added afterwards from
            // XP0357.
            Dictionary<int, WeighingSetting> minWeighWeighingParameters = new Dictionary<int, WeighingSetting>();

            ListReadCommand listCmd = new ListReadCommand(SicsClient, (data) =>
            {
                // identification, base
                if (data.Count != 3)
                {
                    throw new ResponseParsingException();
                }

                int index = 1; // LC Balance has only one weighing method  
                if (!minWeighWeighingParameters.ContainsKey(index))
                {
                    // The WeighingSetting is created on the first line and then shared by the
                    // later lines, each of which sets one property.
                    minWeighWeighingParameters.Add(index, new WeighingSetting());
                }

                int identification;
                if (!int.TryParse(data[1], out identification))
                {
                    throw new ResponseParsingException();
                }

                int val;
                if (!int.TryParse(data[2], out val))
                {
                    throw new ResponseParsingException();
                }

                try
                {
                    // The first numeric field selects the property: 0 weighing mode, 1 environment
                    // mode, 2 auto zero. Any other id is a parse error.
                    switch (identification)
                    {
                        case 0:
                            minWeighWeighingParameters[index].WeighingMode = Converter.WeighingModeFromId(val);
                            break;
                        case 1:
                            minWeighWeighingParameters[index].EnvironmentMode = Converter.EnvironmentalConditionFromId(val);
                            break;
                        case 2:
                            minWeighWeighingParameters[index].AutoZero = Converter.AutoZeroStateFromId(val);
                            break;
                        default:
                            throw new ResponseParsingException();
                    }
                }
                catch (Exception E)
                {
                    // Converter failures and the default case both land here. They are logged and
                    // rethrown as ResponseParsingException, so callers see one exception type.
                    logger.Error(E.Message);
                    throw new ResponseParsingException();
                }
            }, "XP0353");
            await listCmd.ExecuteAsync(cancellationToken, true, false);

            int methodIndex = 1;    // There is always only one method in this balance type
            // Value release is not among the XP0353 lines, so it is read separately. If XP0353
            // returned no lines, entry 1 is missing and the indexer on the next line throws
            // KeyNotFoundException.
            int valueRelease = await new SingleIntReadCommand(SicsClient, "XP0357").ExecuteAsync(cancellationToken);
            minWeighWeighingParameters[methodIndex].ValueRelease = Converter.WeighingValueReleaseFromId(valueRelease);

            return minWeighWeighingParameters;
        }
        /// <summary>
        /// read weighing paramters for the method and building
        /// </summary>
        /// <param name="methodIndex">index of the weighing method</param>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>weighing parameter object</returns>
        public override async Task<WeighingSetting> GetMinWeighWeighingParametersAsync(int methodIndex, CancellationToken cancellationToken)
        {
            // Single-method form of the list method above. It returns the setting directly instead
            // of wrapping it under key 1.
            WeighingSetting minWeighWeighingParameters = new WeighingSetting();

            // Unlike the list variant, XP0353 is sent with methodIndex as an argument, and the
            // reply lines are parsed the same way.
            var listCmd = new ListReadCommand(SicsClient, (data) =>
            {
                // identification, base
                if (data.Count != 3)
                {
                    throw new ResponseParsingException();
                }

                int identification;
                if (!int.TryParse(data[1], out identification))
                {
                    throw new ResponseParsingException();
                }

                int val;
                if (!int.TryParse(data[2], out val))
                {
                    throw new ResponseParsingException();
                }

                try
                {
                    switch (identification)
                    {
                        case 0:
                            minWeighWeighingParameters.WeighingMode = Converter.WeighingModeFromId(val);
                            break;
                        case 1:
                            minWeighWeighingParameters.EnvironmentMode = Converter.EnvironmentalConditionFromId(val);
                            break;
                        case 2:
                            minWeighWeighingParameters.AutoZero = Converter.AutoZeroStateFromId(val);
                            break;
                        default:
                            throw new ResponseParsingException();
                    }
                }
                catch (Exception)
                {
                    // Same conversion to ResponseParsingException as the list variant, but without
                    // logging the original message.
                    throw new ResponseParsingException();
                }
            }, "XP0353").AddArgument(methodIndex);
            await listCmd.ExecuteAsync(cancellationToken, true, false);

            // XP0357 is read without the method argument, so value release comes from the same
            // read for any methodIndex.
            int valueRelease = await new SingleIntReadCommand(SicsClient, "XP0357").ExecuteAsync(cancellationToken);
            minWeighWeighingParameters.ValueRelease = Converter.WeighingValueReleaseFromId(valueRelease);

            return minWeighWeighingParameters;
        }

        public override async Task SaveMinWeighParametersAsync(int methodIndex, string methodName, string testParameters, CancellationToken cancellationToken)
        {
            // Writes testParameters as the single argument of XP0351, the same command the
            // minimum-weighing list reads query.
            await new StatusCommand(SicsClient, "XP0351").AddArgument(testParameters).ExecuteAsync(cancellationToken, true, false);
        }

        public override async Task SaveMinWeighSettingsAsync(int methodIndex, int rangeIndex, decimal tareValue, decimal smallestNetWeight, CancellationToken cancellationToken)
        {
            // Arguments are appended in the order range index, tare value, smallest net weight.
            await new StatusCommand(SicsClient, "XP0349").AddArgument(rangeIndex).AddArgument(tareValue).AddArgument(smallestNetWeight).ExecuteAsync(cancellationToken, true, false);
        }

        public override async Task SaveDueDateAsync(DateTime dueDateTime, CancellationToken cancellationToken)
        {
            // The format gives a leading space, then day and month as two digits and the year as
            // four, space-separated, e.g. " 07 09 2030". It is appended without quotes.
            await new StatusCommand(SicsClient, "XP0350").AddArgumentNoQuotes(dueDateTime.ToString(" dd MM yyyy")).ExecuteAsync(cancellationToken, true, false);
        }

        public override async Task SaveMinWeighWeighingParametersAsync(int methodIndex, WeighingSetting weighingSettings, CancellationToken cancellationToken)
        {
            // Four separate writes in sequence: weighing mode (id 0), environment (id 1), value
            // release via XP0357, then auto zero (id 2). Each is awaited, so a failing write stops
            // the ones after it.
            await new StatusCommand(SicsClient, "XP0353").AddArgument(0).AddArgument(Converter.IdFromWeighingMode(weighingSettings.WeighingMode)).ExecuteAsync(cancellationToken, true, false);
            await new StatusCommand(SicsClient, "XP0353").AddArgument(1).AddArgument(Converter.IdFromEnvironmentalCondition(weighingSettings.EnvironmentMode)).ExecuteAsync(cancellationToken, true, false);
            await new StatusCommand(SicsClient, "XP0357").AddArgument(Converter.IdFromWeighingValueRelease(weighingSettings.ValueRelease)).ExecuteAsync(cancellationToken, true, false);
            await new StatusCommand(SicsClient, "XP0353").AddArgument(2).AddArgument(Converter.IdFromAutoZeroState(weighingSettings.AutoZero)).ExecuteAsync(cancellationToken, true, false);
        }

        public override async Task<DateTime> GetMinWeighNextTestDateAsync(CancellationToken cancellationToken)
        {
            DateTime dueDate = await new SingleReadCommand<DateTime>(SicsClient, (data) =>
            {
                // The I17 reply must have four fields: day, month and year follow the first field.
                if (data.Count != 4)
                {
                    throw new ResponseParsingException();
                }

                // DateTime takes (year, month, day), hence the reversed field order. A non-numeric
                // field throws FormatException, and an impossible date throws
                // ArgumentOutOfRangeException.
                return new DateTime(int.Parse(data[3]), int.Parse(data[2]), int.Parse(data[1]));
            }, "I17").ExecuteAsync(cancellationToken);
            return dueDate;
        }

        public override async Task RestartSoftwareAsync(CancellationToken cancellationToken)
        {
            await RestartAsync(cancellationToken);
            // The caller resumes only 5000 ms after the restart command completes. Cancelling the
            // token ends this wait with an exception.
            await Task.Delay(5000, cancellationToken);
        }

        /// <summary>
        /// Sends no SICS command; it only waits 500 ms. A cancelled token ends the delay early with
        /// TaskCanceledException.
        /// </summary>
        public override async Task SetMinWeighMethod(int methodNumber, CancellationToken cancellationToken)
        {
            // this is handled by the terminal itself, set status command 'XP0358 <Methodnumber>' returns 'R247'
            // so wait for a while
            await Task.Delay(500, cancellationToken);
        }
    }
}
