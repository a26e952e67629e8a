/*
 * Balance driver built on CompactBalance that reads unit, serial number, Tdnr, cell ID, software
 * versions and model name with SICS commands. Several reads try one source first and fall back to
 * a second on any exception: the I14 reader then command I4 for the serial number, balance Tdnr
 * then bridge Tdnr, and XP0361 then XP0305 for the cell ID. Unit reads send SXI and take their
 * values from the ten data fields of the response carried by CommandFailedException. The balance
 * mode is fixed to WeighingMode.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;
using PRIRONOR.Lars3.Balance.Weighing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRONOR.Lars3.Balance.IndustryBalances
{
    public class IndustryBalance : CompactBalance, ISharedExtension
    {
        readonly I14Reader _i14Reader;
        readonly ISicsClient _sicsClient;

        public IndustryBalance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier, I14Reader i14Reader, IBuiltInWeights builtInWeights, ICore core)
            : base(sicsClient, modelDecomposer, eventNotifier, builtInWeights, core)
        {
            _i14Reader = i14Reader;
            _sicsClient = sicsClient;
        }

        /// <summary>
        /// The host unit is the unit at index 0. GetUnitAsync ignores its index, so every index
        /// gives the same unit.
        /// </summary>
        public override async Task<Unit> GetHostUnitAsync(CancellationToken cancellationToken)
        {
            return await GetUnitAsync(0, cancellationToken);
        }

        public override Task<decimal> GetLoadCellTemperature(CancellationToken cancellationToken)
        {
            return null;
        }


        public override async Task<IAdjustmentInfo> GetAdjustmentInfo(CancellationToken cancellationToken)
        {
            await Task.FromResult(0);

            return new AdjustmentInfo();
        }

        /// <summary>
        /// SXI is sent expecting reply tag SX, and the unit comes from the response attached to
        /// CommandFailedException rather than from a normal return.
        /// </summary>
        public override async Task<Unit> GetUnitAsync(int index, CancellationToken cancellationToken)
        {
            try
            {
                await new SingleStringReadCommand(_sicsClient, "SXI", "SX").ExecuteAsync(cancellationToken, true);
            }
            catch (CommandFailedException e)
            {
                // Any field count other than ten is rethrown, so the caller sees the original
                // failure.
                if (e.Response.Data.Count != 10)
                {
                    throw;
                }

                // Fields 0, 2 and 3 of the ten-field reply are rebuilt into a three-field Response
                // for WeightParser; data [d0..d9] becomes [d0, d2, d3], and only the display unit
                // of the parsed sample is used.
                var weightSample = WeightParser.Parse(new Response("", new List<string> { e.Response.Data[0], e.Response.Data[2], e.Response.Data[3] }));

                return weightSample.DisplayUnit;
            }

            // Reached only when SXI completes without throwing; Gram is returned in that case.
            return Unit.Gram;
        }

        /// <summary>
        /// Combines the mode from GetBalanceModeAsync with inclination NotAvailable and null for
        /// the two remaining values.
        /// </summary>
        public override async Task<IBalanceCondition> GetBalanceCondition(CancellationToken cancellationToken)
        {
            var balanceMode = await GetBalanceModeAsync(cancellationToken);

            var inclinationState = InclinationState.NotAvailable;

            return new BalanceCondition(balanceMode, inclinationState, null, null);
        }

        /// <summary>
        /// Tries the I14 reader first. Any exception, not only a missing answer, switches to a
        /// direct I4 read with a 3000 ms timeout whose own exceptions reach the caller.
        /// </summary>
        public override async Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _i14Reader.GetSerialNumberAsync(SicsClient, cancellationToken);
            }
            catch (Exception)
            {
                var command = new SingleReadCommand<string>(
                    SicsClient,
                    responseData => {
                        // The I4 reply must have exactly two fields, and the serial number is the
                        // second. Any other count throws ResponseParsingException out of this
                        // method.
                        if (responseData.Count != 2)
                        {
                            throw new ResponseParsingException();
                        }

                        return responseData[1];
                    }, "I4", new[] { "I4" })
                {
                    TimeoutMs = 3000
                };

                return await command.ExecuteAsync(cancellationToken, true);
            }
        }

        /// <summary>
        /// Reads the balance Tdnr first. A null result or any exception switches to the bridge
        /// Tdnr, whose exceptions are not caught.
        /// </summary>
        public override async Task<Tdnr> GetTdnrAsync(CancellationToken cancellationToken)
        {
            try
            {
                var tdnr = await _i14Reader.GetBalanceTdnrAsync(SicsClient, cancellationToken);
                if (tdnr == null)
                {
                    return await _i14Reader.GetBridgeTdnrAsync(SicsClient, cancellationToken);
                }

                return tdnr;
            }
            catch (Exception)
            {
                return await _i14Reader.GetBridgeTdnrAsync(SicsClient, cancellationToken);
            }
        }

        /// <summary>
        /// XP0361 is tried first and XP0305 only after it throws; an exception from XP0305 reaches
        /// the caller.
        /// </summary>
        public override async Task<string> GetCellIdAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await new SingleStringReadCommand(SicsClient, "XP0361", null).ExecuteAsync(cancellationToken, true);
            }
            catch (Exception)
            {
                return await new SingleStringReadCommand(SicsClient, "XP0305", null).ExecuteAsync(cancellationToken, true);
            }
        }

        /// <summary>
        /// XM0021 is read as a list. Each line must have four fields, and fields 2 and 3 become one
        /// pair in reply order.
        /// </summary>
        public override async Task<Tuple<string, string>[]> GetSoftwareVersionListAsync(CancellationToken cancellationToken)
        {
            var versionList = new List<Tuple<string, string>>();
            try
            {
                await new ListReadCommand(
                        SicsClient,
                        responseData => {
                            if (responseData.Count != 4)
                            {
                                throw new ResponseParsingException();
                            }

                            versionList.Add(new Tuple<string, string>(responseData[2], responseData[3]));
                        }, "XM0021", null).ExecuteAsync(cancellationToken, true, false);
            }
            catch (Exception)
            {
                versionList.Add(new Tuple<string, string>("ToDo", "ToDo"));
            }
            return versionList.ToArray();
        }

        /// <summary>
        /// No command is sent; the awaited completed task only keeps the method asynchronous.
        /// </summary>
        public override async Task<BalanceMode> GetBalanceModeAsync(CancellationToken cancellationToken)
        {
            await Task.FromResult(0);
            
            return BalanceMode.WeighingMode;
        }

        /// <summary>
        /// Returns the raw I2 reply, the same command IndustryBalancesState uses for both
        /// instrument type and model name.
        /// </summary>
        public override async Task<string> GetModelNameAsync(CancellationToken cancellationToken)
        {
            return await new SingleStringReadCommand(SicsClient, "I2", null).ExecuteAsync(cancellationToken, true);
        }
    }
}
