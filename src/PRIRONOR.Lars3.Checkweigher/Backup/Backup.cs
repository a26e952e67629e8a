/*
 * Holds one backup candidate: its name, its location and its creation time cut to whole seconds,
 * plus a status and a selection flag whose setters raise change notifications for bound views.
 * Selection can only be switched on while the status is NotStored, and a Stored backup reports
 * itself as read-only.
 */
using System;

namespace PRIRONOR.Lars3.Checkweigher.Backup
{
	public class Backup : ObservableObject, IBackup
	{
		private bool _selected;
		private Status _status;

		public Backup(string name, string directory, DateTime created)
		{
			this.Name = name;
			this.Directory = directory;
			// Rebuilding from the date and time parts drops the milliseconds, so the exact ==
			// comparison in UpdateBackupState only needs the two times to agree to the second.
			this.Created = new DateTime(created.Year, created.Month, created.Day, created.Hour, created.Minute,
				created.Second);
		}

		public string Name { get; }

		public string Directory { get; }

		public DateTime Created { get; }

		public Status Status
		{
			get => _status;
			internal set
			{
				_status = value;
				RaisePropertyChanged("Status");
				RaisePropertyChanged("IsSelectable");
				RaisePropertyChanged("IsReadonly");
			}
		}

		public bool Selected
		{
			get => _selected;
			set
			{
				if (value && !IsSelectable)
				{
					return;
				}

				_selected = value;
				RaisePropertyChanged("Selected");
			}
		}

		public bool IsSelectable => this.Status == Status.NotStored;

		public string Remarks { get; set; }

		public bool IsReadonly => (Status == Status.Stored);
	}
}
