/*
 * Runs the backup workflow. On initialization it picks Device mode when the core is connected and
 * Import mode otherwise. On activation it either lists the remote backup directory or goes
 * straight to selection and waits for ImportDirectory calls. Each found backup is added to
 * Backups, marked Stored when the backup manager already holds one with the same creation time,
 * and preselected otherwise. Backup() sends each selected entry that is not yet stored to the
 * manager, refreshes the statuses and sets State to StoringSucceeded or StoringFailed; Finish ends
 * the activity.
 */
using PRIRONOR.Lars3.Logging;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Checkweigher.Backup
{
	public class BackupActivity : PRIRONOR.Lars3.Activity.BaseActivity
	{
		private readonly ICore _core;
		private readonly IRemoteFileStore _fileStore;
		private readonly IBackupManager _backupManager;
		private BackupActivityMode _mode;
		private BackupActivityState _state;
		private readonly ILogger _logger = new Logger();
		private const string RemoteDirectory = "DBbackup";

		public ObservableCollection<IBackup> Backups { get; } = new ObservableCollection<IBackup>();

		public BackupActivity(ICore core, IRemoteFileStore fileStore, IBackupManager backupManager)
		{
			_core = core;
			_fileStore = fileStore;
			_backupManager = backupManager;
		}

		// Activity

		public override string Name
		{
			get
			{
				return Properties.CheckweigherText.BackupTitle;
			}
		}

		// ViewModel properties

		public BackupActivityMode Mode
		{
			get { return _mode; }
			private set
			{
				if (value != _mode)
				{
					_mode = value;
					RaisePropertyChanged(nameof(Mode));
				}
			}
		}

		public BackupActivityState State
		{
			get { return _state; }
			private set
			{
				if (value != _state)
				{
					_state = value;
					RaisePropertyChanged(nameof(State));
				}
			}
		}

		/// <summary>
		/// A path that does not exist is ignored without notice. Otherwise the backup is named
		/// after the last path segment and dated with the directory's creation time, which Backup
		/// then cuts to whole seconds.
		/// </summary>
		public async Task ImportDirectory(string directory)
		{
			if (!System.IO.Directory.Exists(directory))
			{
				return;
			}

			var backup = new Backup(System.IO.Path.GetFileName(directory), directory, System.IO.Directory.GetCreationTime(directory));
			Backups.Add(backup);
			// The refresh covers all of Backups, not just the new entry, so the Selected decision
			// below already knows whether this backup is stored.
			await UpdateBackupState(CancellationToken.None);
			backup.Selected = (backup.Status == Status.NotStored);
			RaisePropertyChanged(nameof(this.ImportDirectory));
		}

		//IActivity

		protected override Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			Mode = (_core.CoreState == CoreState.Connected ? BackupActivityMode.Device : BackupActivityMode.Import);
			return Task.FromResult(0);
		}

		protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
		{
			if (Mode == BackupActivityMode.Device)
			{
				State = BackupActivityState.ScanningBackups;

				try
				{
					// A failure while connecting, listing or checking statuses ends in
					// ScanningFailed; entries added before the failure stay in Backups.
					await ScanDeviceDirectory(cancellationToken);
					State = BackupActivityState.SelectingBackups;
				}
				catch (Exception e)
				{
					_logger.Error(e);
					State = BackupActivityState.ScanningFailed;
				}
			}
			else
			{
				State = BackupActivityState.SelectingBackups;
			}
		}

		//Private methods

		private async Task ScanDeviceDirectory(CancellationToken cancellationToken)
		{
			using (var client = _fileStore.CreateClient())
			{
				await client.ConnectAsync(cancellationToken);
				var listing = await client.GetListingAsync(RemoteDirectory, cancellationToken);

				foreach (var remoteItem in listing)
				{
					var backup = new Backup(System.IO.Path.GetFileName(remoteItem.FullName), remoteItem.FullName, remoteItem.Modified);
					Backups.Add(backup);
					await UpdateBackupState(cancellationToken);
					backup.Selected = (backup.Status == Status.NotStored);
				}

				await client.DisconnectAsync(cancellationToken);
			}
		}

		/// <summary>
		/// Compares every backup the manager holds with every listed backup by exact Created
		/// equality and marks each match Stored. Statuses are only ever set to Stored here and
		/// never reset. Any exception, cancellation included, is swallowed, so callers carry on
		/// with the statuses as they were.
		/// </summary>
		private async Task UpdateBackupState(CancellationToken cancellationToken)
		{
			try
			{
				var backups = await _backupManager.GetAllDsmBackups(cancellationToken);

				foreach (var dsmBackup in backups)
				{
					foreach (Backup localBackup in Backups)
					{
						if (localBackup.Created == dsmBackup.Created)
						{
							localBackup.Status = Status.Stored;
						}
					}
				}
			}
			catch
			{
				// ignored
			}
		}

		// ViewModelMethods

		public async Task Backup()
		{
			// Only allowed from SelectingBackups, so a second call while a storing pass is running
			// throws instead of starting another pass.
			if (State != BackupActivityState.SelectingBackups)
			{
				throw new InvalidOperationException();
			}

			State = BackupActivityState.StoringBackups;

			try
			{
				if (Mode == BackupActivityMode.Device)
				{
					foreach (var backup in Backups)
					{
						if (backup.Status == Status.NotStored && backup.Selected)
						{
							// Backups are stored one at a time in list order; CurrentTask exposes
							// the running step, and the token comes from the activity's
							// CancellationTokenSource.
							CurrentTask = _backupManager.CreateBackup(backup, CancellationTokenSource.Token);
							await CurrentTask;
						}
					}
				}
				else
				{
					foreach (var backup in Backups)
					{
						if (backup.Status == Status.NotStored && backup.Selected)
						{
							CurrentTask = _backupManager.ImportBackup(backup, CancellationTokenSource.Token);
							await CurrentTask;
						}
					}
				}

				CurrentTask = UpdateBackupState(CancellationTokenSource.Token);
				await CurrentTask;

				State = BackupActivityState.StoringSucceeded;
			}
			catch (Exception)
			{
				// The exception is rethrown after the state change, so the caller still sees it.
				State = BackupActivityState.StoringFailed;
				throw;
			}
		}

		public void Finish()
		{
			State = BackupActivityState.Finished;
			RaiseCompleted();
		}
	}
}
