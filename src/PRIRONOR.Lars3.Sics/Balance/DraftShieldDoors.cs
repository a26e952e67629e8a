/*
 * Drives draft shield doors through the SICS "WS" command. Reading it returns a status code
 * telling which doors are open, and writing it with an argument opens or closes them. GetState
 * decodes the status for one door, Open picks the code for the requested door using the
 * arrangement that derived classes supply, and Close writes 0. Opening width and arrangement are
 * left abstract for each derived class.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Base;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance
{
	public abstract class DraftShieldDoors : IDraftShieldDoors
	{
		#region members

		private readonly ISicsClient _sicsClient;

		#endregion

		#region construction

		protected DraftShieldDoors(ISicsClient sicsClient)
		{
			// Null is rejected here so every later command has a client.
			if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

			_sicsClient = sicsClient;
		}

		#endregion

		#region IDraftShieldDoors

		public abstract Task<int> GetOpeningWidthPercent(CancellationToken cancellationToken);

		public abstract Task SetOpeningWidthPercent(int percent, CancellationToken cancellationToken);

		public async Task<DraftShieldDoorsState> GetState(DraftShieldDoor door, CancellationToken cancellationToken)
		{
			// Each call reads the status afresh; nothing is cached between calls.
			int status = await new SingleIntReadCommand(_sicsClient, "WS").ExecuteAsync(cancellationToken, true);

			// Codes 1 to 7 encode which doors are open, and the requested door is reported Open
			// only if it is among them; e.g. status 6 asked about Door1 gives Closed. Code 0 is
			// Closed, and 8 and 9 give the same state for any door.
			switch (status)
			{
				case 0:
					return DraftShieldDoorsState.Closed;
				case 1:
					return door == DraftShieldDoor.Door2 ? DraftShieldDoorsState.Open : DraftShieldDoorsState.Closed;
				case 2:
					return door == DraftShieldDoor.Door1 ? DraftShieldDoorsState.Open : DraftShieldDoorsState.Closed;
				case 3:
					return door == DraftShieldDoor.Door3 ? DraftShieldDoorsState.Open : DraftShieldDoorsState.Closed;
				case 4:
					return door == DraftShieldDoor.Door1 || door == DraftShieldDoor.Door2 ? DraftShieldDoorsState.Open : DraftShieldDoorsState.Closed;
				case 5:	// weird SICS reply - if both door1 and door2 are open
					return DraftShieldDoorsState.Open;
				case 6:
					return door == DraftShieldDoor.Door2 || door == DraftShieldDoor.Door3 ? DraftShieldDoorsState.Open : DraftShieldDoorsState.Closed;
				case 7:
					return door == DraftShieldDoor.Door1 || door == DraftShieldDoor.Door3 ? DraftShieldDoorsState.Open : DraftShieldDoorsState.Closed;
				case 8:
					return DraftShieldDoorsState.OpeningDeactivated;
				case 9:
					return DraftShieldDoorsState.Opening;
				default:
					// An unlisted status raises ArgumentOutOfRangeException instead of mapping to
					// some state.
					throw new ArgumentOutOfRangeException("status", status, null);
			}
		}

		public async Task Open(DraftShieldDoor door, CancellationToken cancellationToken)
		{
			// For Default the arrangement chooses the code: 5 on a single door, 4 on left-right
			// dual doors, and 1 on any other arrangement.
			if (door == DraftShieldDoor.Default && DraftShieldDoorArrangement == DraftShieldDoorArrangement.SingleDoor)
			{
				await new StatusCommand(_sicsClient, "WS").AddArgument(5).ExecuteAsync(cancellationToken, true);
			}
			else if (door == DraftShieldDoor.Default && DraftShieldDoorArrangement == DraftShieldDoorArrangement.DualDoorsLeftRight)
			{
				await new StatusCommand(_sicsClient, "WS").AddArgument(4).ExecuteAsync(cancellationToken, true);
			}
			else
			{
				// The codes written for single doors match the status codes read back: Door2 is 1,
				// Door1 is 2, Door3 is 3.
				int mode;
				switch (door)
				{
					case DraftShieldDoor.Default:
						mode = 1;
						break;
					case DraftShieldDoor.Door1:
						mode = 2;
						break;
					case DraftShieldDoor.Door2:
						mode = 1;
						break;
					case DraftShieldDoor.Door3:
						mode = 3;
						break;
					// All opens both side doors (read back as code 4, Door1 and Door2 open).
					case DraftShieldDoor.All:
						mode = 4;
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(door), door, null);
				}

				await new StatusCommand(_sicsClient, "WS").AddArgument(mode).ExecuteAsync(cancellationToken, true);
			}				
		}

		/// <summary>
		/// Code 0 is written whatever door is passed, and a later GetState that reads 0 reports
		/// Closed for every door.
		/// </summary>
		public Task Close(DraftShieldDoor door, CancellationToken cancellationToken)
		{
			return new StatusCommand(_sicsClient, "WS").AddArgument(0).ExecuteAsync(cancellationToken, true);
		}

		public abstract DraftShieldDoorArrangement DraftShieldDoorArrangement { get; }

		public abstract OpeningWidthOptions OpeningWidthOptions { get; }

		/// <summary>
		/// Compares with the SingleDoor member, the same member checked in Open.
		/// </summary>
		public bool CanOpenDoorsIndividually => DraftShieldDoorArrangement != DraftShieldDoorArrangement.SingleDoor;

		#endregion
	}
}
