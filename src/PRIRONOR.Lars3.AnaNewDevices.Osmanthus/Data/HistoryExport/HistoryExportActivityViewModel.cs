/*
 * Presents HistoryExportActivity to the user through three commands: fetch the file, open the
 * export folder, and finish. Whenever the activity raises PropertyChanged, every derived display
 * property is re-announced and both command states are re-queried. This keeps the buttons in step
 * with the activity's executor state and its fetch flag.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data.HistoryExport
{
	public class HistoryExportActivityViewModel : ExecutorBaseActivityViewModel
	{
		private readonly HistoryExportActivity _activity;

		public DelegateCommand GetFileCommand { get; }

		public DelegateCommand OpenFileFolderCommand { get; }

		public DelegateCommand FinishCommand { get; }

		public string ResultFileName => _activity.ResultFileName;

		public bool ShowResultFileName => ResultFileName != string.Empty;

		/// <summary>
		/// Get File is allowed only before a fetch and while the executor can proceed. Finish is
		/// allowed only after a fetch, so the two are never enabled together.
		/// </summary>
		private bool CanGetFile()
		{
			return _activity.CanGetFile && CanProceed() ? true : false;
		}

		private bool CanFinish()
		{
			return !_activity.CanGetFile && CanProceed() ? true : false;
		}

		public bool ShowButtons => OsmanthusExecutorState != OsmanthusExecutorState.FinishedState;

		public bool ShowOpenFileFolderButton => _activity
												.OsmanthusExecutorState ==
											OsmanthusExecutorState
												.MethodFinishedState;

		public override string ProceedLabel => CommonBaseClassesText.Finish;

		public override Instruction Instruction
		{
			get
			{
				// In the listed states, the export instructions are shown; any other state uses
				// the base instruction.
				switch (_activity.OsmanthusExecutorState)
				{
					case OsmanthusExecutorState.PrepareMeasurementState:
					case OsmanthusExecutorState.PrepareMethodState:
					case OsmanthusExecutorState.FinishedState:
					case OsmanthusExecutorState.ReadingResultState:

						return new Instruction
						(
							OsmanthusText.SelectGetFileToCopyHistoryFile,
							OsmanthusText.ToCollectSelectOpenFileFolder + "\n" +
							OsmanthusText.CopyTheFile
						);

					default:
						return base.Instruction;
				}
			}
		}

		public HistoryExportActivityViewModel
		(
			HistoryExportActivity activity,
			ICore core
		) : base(activity, core)
		{
			_activity = activity;

			_activity.PropertyChanged += Activity_PropertyChanged;

			GetFileCommand = new DelegateCommand
			(
				async () =>
				{
					await GetFile();
				}, CanGetFile
			);

			OpenFileFolderCommand = new DelegateCommand(OpenFileFolder);

			FinishCommand = new DelegateCommand
			(
				async () =>
				{
					await Finish();
				}, CanFinish
			);
		}

		private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChanged(nameof(ShowOpenFileFolderButton));

			RaisePropertyChanged(nameof(ShowButtons));

			RaisePropertyChanged(nameof(ResultFileName));

			RaisePropertyChanged(nameof(ShowResultFileName));

			GetFileCommand.RaiseCanExecuteChanged();

			FinishCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Exceptions from the activity are swallowed here so the command delegate does not throw.
		/// The activity logs fetch failures itself.
		/// </summary>
		private async Task GetFile()
		{
			try
			{
				await _activity.GetFile();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The folder is created if missing, so Process.Start always gets an existing path to hand
		/// to the shell.
		/// </summary>
		private void OpenFileFolder()
		{
			var folderPath = _activity.OutputPath;

			if (!Directory.Exists(folderPath))
			{
				Directory.CreateDirectory(folderPath);
			}

			Process.Start(folderPath);
		}

		private async Task Finish()
		{
			try
			{
				await _activity.Finish();
			}
			catch (Exception)
			{
			}
		}
	}
}
