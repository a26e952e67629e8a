/*
 * Sends raw text commands to the balance one at a time, with exclusive access, through the shared
 * SicsClient.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Sics.Balance
{
	public class TextCommandManager : ITextCommandManager, ISharedExtension
	{
		private readonly ISicsClient _sicsClient;

		private ILogger logger = new Logger();

		public TextCommandManager(ISicsClient sicsClient)
		{
			if (sicsClient == null)
			{
				throw new ArgumentNullException("sicsClient");
			}

			_sicsClient = sicsClient;

		}

		public async Task<int> LoadCommandListAsync(List<string> commandList, CancellationToken cancellationToken)
		{
			if (commandList == null)
			{
				throw new ArgumentNullException("commandList");
			}

			// Syntax and parsing failures are only counted and the loop goes on; for five commands
			// of which two are rejected, the result is 2.
			int errorCounter = 0;
			foreach (string asciiCommand in commandList)
			{
				try
				{
					await new TextCommand(_sicsClient, asciiCommand).ExecuteAsync(cancellationToken, true);
				}
				catch (SyntaxErrorException)
				{
					errorCounter++;
				}
				catch (ResponseParsingException)
				{
					errorCounter++;
				}
				catch (Exception e)
				{
					logger.Error(e);
					throw;
				}

			}

			return errorCounter;
		}


		public async Task LoadSingleCommandAsync(string singleCommand, CancellationToken cancellationToken)
		{
			if (singleCommand == null)
			{
				throw new ArgumentNullException("singleCommand");
			}

			 // Unlike in LoadCommandListAsync, a rejected command is not caught here and reaches
			 // the caller.
			 await new TextCommand(_sicsClient, singleCommand).ExecuteAsync(CancellationToken.None, true);
		}
	}
}
