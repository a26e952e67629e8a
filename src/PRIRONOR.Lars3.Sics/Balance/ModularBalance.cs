/*
 * Extends the generic balance with commands for a balance built from a bridge and a terminal, each
 * with its own serial number, model designation, software version and Tdnr. Writes are built as
 * StatusCommand objects with a fixed command code plus arguments and run with exclusive access on
 * the inherited SicsClient. Reads are forwarded to one I14Reader created with the instance, and
 * SicsClient is passed on every call, so the reader holds no connection of its own.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance
{
	public class ModularBalance : Balance, IModularBalance
	{
		/// <summary>
		/// One reader per balance, shared by every query method below and exposed to subclasses
		/// through the I14Reader property.
		/// </summary>
		private readonly I14Reader _i14Reader = new I14Reader();

		public ModularBalance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier, IBuiltInWeights builtInWeights, ICore core)
			: base(sicsClient, modelDecomposer, eventNotifier, builtInWeights, core)
		{
		}

		/// <summary>
		/// Returns the command's task without awaiting it, so any failure surfaces to whoever
		/// awaits the result.
		/// </summary>
		public Task SetBridgeSerialNumberAsync(string serialNumber, CancellationToken cancellationToken)
		{
			return new StatusCommand(SicsClient, "XP0304")
				.AddArgument(serialNumber)
				.ExecuteAsync(cancellationToken, requiresExclusiveAccess: true);
		}

		/// <summary>
		/// This command can be executed with and without arguments. When it is executed without arguments the current
		/// parameter value applied in the balance is returned (reading). When it is executed with the argument param it can
		/// be used to select the parameter value during the adjustment. The change has been active after switching on the
		/// balance the next time (writing).
		/// </summary>
		/// <param name="cancellationToken">Allows the task to be cancelled</param>
		/// <param name="param">Parameter values</param>
		/// <param name="paramFactory">Factory related parameter values</param>
		/// <returns>The values which are the currently applied values in the balance.</returns>
		public async Task<Tuple<int, int>> SelectableApplications(CancellationToken cancellationToken, int param = -1, int paramFactory = -1)
		{
			// -1 marks "not given": any other param selects the write path, which sends param and
			// paramFactory as two arguments, with paramFactory sent as -1 when omitted.
			if (param != -1)
			{
				await new StatusCommand(SicsClient, "XP0322")
							.AddArgument(param)
							.AddArgument(paramFactory)
							.ExecuteAsync(cancellationToken, requiresExclusiveAccess: true);

				// A write yields null rather than the applied values, so callers must check for
				// null before reading Item1 or Item2.
				return null;
			}

			return await new SingleReadCommand<Tuple<int, int>>(SicsClient, (data) =>
			{
				// The reply must have exactly three fields; a reply whose fields 1 and 2 are 2 and
				// 5 gives Tuple(2, 5), and field 0 is not used. int.Parse throws if either field
				// is not an integer.
				if (data.Count != 3)
				{
					throw new ResponseParsingException();
				}

				return new Tuple<int, int>(int.Parse(data[1]), int.Parse(data[2]));
			}, "XP0322")
				.ExecuteAsync(cancellationToken, requiresExclusiveAccess: true);
		}

		public Task SetTerminalSerialNumberAsync(string serialNumber, CancellationToken cancellationToken)
		{
			return new StatusCommand(SicsClient, "XA1004")
				.AddArgument(serialNumber)
				.ExecuteAsync(cancellationToken, requiresExclusiveAccess: true);
		}

		/// <summary>
		/// Lets subclasses reuse the same reader instead of building another.
		/// </summary>
		protected I14Reader I14Reader
		{
			get { return _i14Reader; }
		}

		public Task<string> GetBridgeModelDesignationAsync(CancellationToken cancellationToken)
		{
			return _i14Reader.GetBridgeModelDesignationAsync(SicsClient, cancellationToken);
		}

		public Task<string> GetTerminalModelDesignationAsync(CancellationToken cancellationToken)
		{
			return _i14Reader.GetTerminalModelDesignationAsync(SicsClient, cancellationToken);
		}

		/// <summary>
		/// Virtual, like the other software-version getters and GetTerminalSerialNumberAsync, so a
		/// subclass can answer without going through the reader.
		/// </summary>
		public virtual Task<string> GetBridgeSoftwareVersionAsync(CancellationToken cancellationToken)
		{
			return _i14Reader.GetBridgeSoftwareVersionAsync(SicsClient, cancellationToken);
		}

		public virtual Task<string> GetTerminalSoftwareVersionAsync(CancellationToken cancellationToken)
		{
			return _i14Reader.GetTerminalSoftwareVersionAsync(SicsClient, cancellationToken);
		}

		public virtual Task<string> GetOptionSoftwareVersionAsync(CancellationToken cancellationToken)
		{
			return _i14Reader.GetOptionSoftwareVersionAsync(SicsClient, cancellationToken);
		}

		/// <summary>
		/// Overrides the base balance's serial number query so it also goes through the reader.
		/// </summary>
		public override Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
		{
			return _i14Reader.GetSerialNumberAsync(SicsClient, cancellationToken);
		}

		public Task<string> GetBridgeSerialNumberAsync(CancellationToken cancellationToken)
		{
			return _i14Reader.GetBridgeSerialNumberAsync(SicsClient, cancellationToken);
		}

		public virtual Task<string> GetTerminalSerialNumberAsync(CancellationToken cancellationToken)
		{
			return _i14Reader.GetTerminalSerialNumberAsync(SicsClient, cancellationToken);
		}

		public Task<Tdnr> GetBridgeTdnrAsync(CancellationToken cancellationToken)
		{
			return _i14Reader.GetBridgeTdnrAsync(SicsClient, cancellationToken);
		}

		public Task<Tdnr> GetTerminalTdnrAsync(CancellationToken cancellationToken)
		{
			return _i14Reader.GetTerminalTdnrAsync(SicsClient, cancellationToken);
		}

		/// <summary>
		/// This and the capability checks below return the reader's yes or no answer unchanged.
		/// </summary>
		public Task<bool> IsDosingSystem(CancellationToken cancellationToken)
		{
			return _i14Reader.IsDosingSystem(SicsClient, cancellationToken);
		}

		public Task<bool> IsOnlyLiquidSystem(CancellationToken cancellationToken)
		{
			return _i14Reader.IsOnlyLiquidSystem(SicsClient, cancellationToken);
		}

		public Task<bool> HasAutoSampler(CancellationToken cancellationToken)
		{
			return _i14Reader.HasAutoSampler(SicsClient, cancellationToken);
		}

		public Task<bool> HasMultiChannelComponent(CancellationToken cancellationToken)
		{
			return _i14Reader.HasMultiChannelComponent(SicsClient, cancellationToken);
		}

		public Task<bool> HasIonizer(CancellationToken cancellationToken)
		{
			return _i14Reader.HasIonizer(SicsClient, cancellationToken);
		}

		public Task<bool> HasTopDoor(CancellationToken cancellationToken)
		{
			return _i14Reader.HasTopDoor(SicsClient, cancellationToken);
		}
	}
}
