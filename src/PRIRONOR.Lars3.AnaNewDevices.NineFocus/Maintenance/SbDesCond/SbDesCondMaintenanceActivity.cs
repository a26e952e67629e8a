/*
 * Runs a two-item maintenance checklist, conductivity and NTC 30k, for a connected SbDesCond
 * module, with the module and certification-tool files chosen through bindable index properties.
 * Initialization lists the connected modules and collects tool files from the config data folder.
 * StartJob then builds a maintenance XML from the chosen tool file and module serial number, saves
 * it as import.xml, pushes it to the device and starts the method through the executor. Results
 * come back through the executor's PropertyChanged event, which sets the checklist item and keeps
 * the result XML per test for the report. ModuleList, _serialNumbers and _channels are filled and
 * trimmed together, so SelectedModuleIndex addresses the same module in all three.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows;
using System.Xml.Linq;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.SbDesCond
{
	/// <summary>
	/// Implementing IWorkflowConfiguratorActivity lets a workflow preset the channel and tool files
	/// through SetConfiguration and read the current choice back through GetWorkflowConfiguration.
	/// </summary>
	public class SbDesCondMaintenanceActivity : ChecklistReportActivity, IWorkflowConfiguratorActivity
	{
		public override string Name => NineFocusText.SbCondTestTitle;
		public override IEnumerable<IChecklistItem> Checklist => _items;
		/// <summary>
		/// Each read builds a new option array through CreateOptions.
		/// </summary>
		public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();
		/// <summary>
		/// StartJob sets this to true only for the NTC 30k test.
		/// </summary>
		public bool NeedsDeviceGuiAttention { get; set; }

		private INineFocusActivityHelper _nineFocusActivityHelper;
		private ChecklistItem[] _items;
		private readonly ICore _core;
		/// <summary>
		/// OnActivatedAsync subscribes to this executor's PropertyChanged, OnCancelAsync
		/// unsubscribes, and OnDeactivate cancels it.
		/// </summary>
		public IMethodExecutor MethodExecutor;
		private MaintenanceXmlHelper _maintenanceXmlHelper;
		private bool testIsRunning;
		/// <summary>
		/// Display strings built from MeterToolFileList in the same order, so
		/// SelectedMeterToolSnrIndex addresses both lists.
		/// </summary>
		public List<string> MeterToolFilesSnrList { get; set; } = new List<string>();

		private readonly IDeviceCommunication
			_deviceCommunication;

		public bool TestIsRunning
		{
			get => testIsRunning;
			set
			{
				testIsRunning = value;
				RaisePropertyChanged("TestIsRunning");
			}
		}

		private XmlHelper _xmlHelper;
		/// <summary>
		/// Stays null when no module manager was injected; the module lists then stay empty.
		/// </summary>
		private List<INineFocusModuleDefinition> _foundModules;
		
		/// <summary>
		/// The methodresult of the last method for the report.
		/// </summary>
		private Dictionary<NineFocusTest, XDocument> _methodResultDictionary;


		private INineFocusBaseModuleManager _nineFocusBaseModuleManager;
		/// <summary>
		/// Checklist item text of the job last started; the executor event handler uses it to find
		/// which item gets the result.
		/// </summary>
		private string actTestString = "";

		/// <summary>
		/// Full paths of the meter tool files, indexed by SelectedMeterToolSnrIndex in StartJob.
		/// </summary>
		private List<string> MeterToolFileList = new List<string>();
		public List<string> IsfetToolFilesSnrList { get; set; } = new List<string>();
		private List<string> IsfetToolFileList = new List<string>();
		/// <summary>
		/// Tool XML used by each test, stored before the file is pushed, so it is kept even when
		/// the job later fails; a rerun of the same test replaces it.
		/// </summary>
		private Dictionary<NineFocusTest, XDocument> _usedCertificationToolData = new Dictionary<NineFocusTest, XDocument>();

		/// <summary>
		/// Serial numbers and channels of the found modules, index-aligned with ModuleList.
		/// </summary>
		private List<string> _serialNumbers = new List<string>();
		private List<int> _channels = new List<int>();

		/// <summary>
		/// Entries have the form "&lt;Channel&gt;: &lt;n&gt;    &lt;SNR&gt;: &lt;serial&gt;";
		/// SetConfiguration finds a channel by matching the start of each entry.
		/// </summary>
		private ObservableCollection<string> moduleList = new ObservableCollection<string>();

		public ObservableCollection<string> ModuleList
		{
			get => moduleList;
			set
			{
				moduleList = value;
				RaisePropertyChanged("ModuleList");
			}
		}

		public int SelectedModuleIndex
		{
			get => _selectedModuleIndex;
			set
			{
				_selectedModuleIndex = value;
				RaisePropertyChanged("SelectedModuleIndex");
			}
		}

		public int SelectedMeterToolSnrIndex
		{
			get => _selectedMeterToolSnrIndex;
			set
			{
				_selectedMeterToolSnrIndex = value;
				RaisePropertyChanged("SelectedMeterToolSnrIndex");
			}
		}

		/// <summary>
		/// Not used by StartJob; SetConfiguration sets it together with the first meter index, and
		/// GetWorkflowConfiguration exports it when it differs from that index.
		/// </summary>
		public int SelectedMeterTool2SnrIndex
		{
			get => _selectedMeterTool2SnrIndex;
			set
			{
				_selectedMeterTool2SnrIndex = value;
				RaisePropertyChanged("SelectedMeterTool2SnrIndex");
			}
		}

		public int SelectedIsfetToolSnrIndex
		{
			get => _selectedIsfetToolSnrIndex;
			set
			{
				_selectedIsfetToolSnrIndex = value;
				RaisePropertyChanged("SelectedIsfetToolSnrIndex");
			}
		}

		private int _selectedModuleIndex;
		private int _selectedMeterToolSnrIndex;
		private int _selectedMeterTool2SnrIndex;
		private int _selectedIsfetToolSnrIndex;

		protected override void CreateRecord()
		{
			var testDescription = NineFocusText.MaintenanceTitle + " " +
										   NineFocusText.SbCondTestTitle;

			// The record describes the module at SelectedModuleIndex, using the found modules and
			// the serial number list.
			_nineFocusActivityHelper.CreateModuleRecord(GetType().FullName, Checklist, _foundModules, _serialNumbers, SelectedModuleIndex,
				Remark, testDescription);
		}
		/// <summary>
		/// N/A is preselected, so a fresh item reads as not available until a job sets Passed or
		/// Failed.
		/// </summary>
		private static IChecklistItemOption[] CreateOptions()
		{
			return new IChecklistItemOption[]
				{
					new ChecklistItemOption()
					{
						Name = "Balance:ChecklistResultPass",
						RelatedResult = ExecutorResult.Passed
					},
					new ChecklistItemOption()
					{
						Name = "Balance:ChecklistResultFail",
						RelatedResult = ExecutorResult.Failed
					},
					new ChecklistItemOption()
					{
						Name = "Balance:NA",
						RelatedResult = ExecutorResult.NotAvailable,
						IsChecked = true
					}
				};
		}

		protected override void OnDeactivate()
		{
			// The running method is cancelled before the base deactivation runs.
			MethodExecutor.Cancel();
			base.OnDeactivate();
		}

		public SbDesCondMaintenanceActivity(
			IRecordService recordService,   IMethodExecutor methodExecutor, ICore core,
			INineFocusActivityHelper nineFocusActivityHelper, MaintenanceXmlHelper maintenanceXmlHelper,
			XmlHelper xmlHelper,IDeviceCommunication deviceCommunication, INineFocusBaseModuleManager nineFocusBaseModuleManager 
			)
			: base(ChecklistActivityState.AwaitingStart, recordService)
		{
			_nineFocusActivityHelper = nineFocusActivityHelper;
			MethodExecutor = methodExecutor;
			_maintenanceXmlHelper = maintenanceXmlHelper;
			_xmlHelper = xmlHelper;
            _deviceCommunication = deviceCommunication;
            _nineFocusBaseModuleManager = nineFocusBaseModuleManager;
			_core = core;

			_methodResultDictionary = new Dictionary<NineFocusTest, XDocument>();
		}

		protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
		{
			// Without a connected core the activity completes at once and never subscribes to the
			// executor.
			if (_core.CoreState != CoreState.Connected)
			{
				RaiseCompleted();
				return;
			}

			// Outside a workflow the activity starts directly, without waiting for a workflow to
			// start it.
			if (!IsPartOfAWorkflow) { State = ChecklistActivityState.Started; };

			MethodExecutor.PropertyChanged += MethodExecutorOnPropertyChanged;
			await base.OnActivatedAsync(cancellationToken);
		}

		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			_foundModules = _nineFocusBaseModuleManager?.GetListOfModuleTypeConnected(ModuleType.SbDesCond);

			if (_foundModules != null)
			{
				foreach (var moduleDefinition in _foundModules)
				{
					// The display text is built from the resource strings, channel and serial
					// number; the serial and channel lists get the same position.
					ModuleList.Add(NineFocusText.Channel + @": " + moduleDefinition.ModuleChannel + @"    " +
									NineFocusText.SNR + @": " + moduleDefinition.ModuleSerialNumber);
					_serialNumbers.Add(moduleDefinition.ModuleSerialNumber);
					_channels.Add(moduleDefinition.ModuleChannel);
				}
			}

			// Standard selection:
			SelectedModuleIndex = 0;
			SelectedMeterToolSnrIndex = 0;
			SelectedIsfetToolSnrIndex = 0;

			// Only files whose names contain the given substring are taken; the two substrings
			// separate meter files from ISFET files.
			CreateMeterToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_meter");
			CreateIsfetToolFileList(CommonBaseConstants.ConfigDataPath, "calibkit_cond_ISFET");

			await base.OnInitializeAsync(cancellationToken);
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so this is (Started and remark or any checked option)
		/// or ReadyToFinish; since fresh items have N/A checked, the option test already holds once
		/// items exist.
		/// </summary>
		public override bool HasUnsavedData => State == ChecklistActivityState.Started
											   && (Remark.Length > 0 ||
												   Checklist.Any(
													   item =>
														   item.Options.Any(
															   option => option.IsChecked)))
											   || State == ChecklistActivityState.ReadyToFinish;

		protected override async Task OnCancelAsync()
		{
			MethodExecutor.PropertyChanged -= MethodExecutorOnPropertyChanged;
			await base.OnCancelAsync();
		}

		private void MethodExecutorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only executor state changes are handled; other property changes are ignored.
			if (e.PropertyName == nameof(MethodExecutor.MethodExecutorState))
			{
				if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodCancelledState)
				{
					TestIsRunning = false;
				}

				if (MethodExecutor.MethodExecutorState == MethodExecutorState.MethodFinishedState
					|| MethodExecutor.MethodExecutorState == MethodExecutorState.ExecuteMethodErrorState)
				{
					// Any result other than Passed is written as Failed, so an error state also
					// fails the item named by actTestString.
					_nineFocusActivityHelper.SetResult(MethodExecutor.Result == ExecutorResult.Passed ? ExecutorResult.Passed : ExecutorResult.Failed, actTestString, Checklist);
					if (MethodExecutor.ResultXml != null)
					{
						// Keyed by the executor's test type; a null result XML leaves any earlier
						// entry in place.
						_methodResultDictionary[MethodExecutor.TestType] = MethodExecutor.ResultXml;
					}

					TestIsRunning = false;
				}
			}
		}

		protected override void OnReset()
		{
			const string mandatory = "NineFocus:Mandatory";

			// New items with new options clear all earlier results; the item texts are what the
			// helper's SetResult and GetResult look up.
			_items = new[]
			{
				new ChecklistItem(@"A)", NineFocusText.Conductivity, mandatory, CreateOptions()),
				new ChecklistItem(@"B)", NineFocusText.Ntc30k, mandatory, CreateOptions())
			};

			base.OnReset();
		}

		protected override void AppendChecklistTable(FormattedResult formattedResult)
		{
			_nineFocusActivityHelper.AppendChecklistTable(formattedResult, Checklist);
		}

		private void CreateMeterToolFileList(string path, string containsString)
		{
			// Replaces the path list but appends to the SNR list, so the SNR list matches only
			// when this runs once.
			MeterToolFileList = Directory.GetFiles(path)
				.Where(file => Path.GetFileName(file).Contains(containsString)).ToList();

			foreach (var s in MeterToolFileList)
			{
				// The path is cut at its first underscore and the file name taken, e.g.
				// dir\1234_calibkit_meter.xml gives "Meter SNR: 1234"; the filter guarantees an
				// underscore exists.
				MeterToolFilesSnrList.Add(@"Meter SNR: " + Path.GetFileName(s.Substring(0, s.IndexOf(@"_", StringComparison.Ordinal))));
			}
		}

		private void CreateIsfetToolFileList(string path, string containsString)
		{
			IsfetToolFileList = Directory.GetFiles(path)
				.Where(file => Path.GetFileName(file).Contains(containsString)).ToList();

			foreach (var s in IsfetToolFileList)
			{
				// Same cut as for meter files, e.g. dir\55_calibkit_cond_ISFET.xml gives "ISFET
				// SNR: 55".
				IsfetToolFilesSnrList.Add(@"ISFET SNR: " + Path.GetFileName(s.Substring(0, s.IndexOf(@"_", StringComparison.Ordinal))));
			}
		}

		public async Task StartJob(NineFocusTest index)
		{
			try
			{
				// Set before preparation so the running state covers file loading and pushing as
				// well; the catch below and the executor event clear it.
				TestIsRunning = true;
				switch (index)
				{
					case NineFocusTest.SbDesConductivityMaintenance:
						var doc = _maintenanceXmlHelper.CreateMaintenanceXml(NineFocusTest.SbDesConductivityMaintenance);
						// An empty tool list or out-of-range selection throws here and lands in
						// the catch, which fails the item.
						var tooldoc = _xmlHelper.GetToolXml(IsfetToolFileList[SelectedIsfetToolSnrIndex]);
						_usedCertificationToolData[NineFocusTest.SbDesConductivityMaintenance] = tooldoc;

						// The template gets the selected module's serial number, then the ISFET
						// calibration values, then one certified value per resistor.
						_xmlHelper.ChangeXmlValue(ref doc, "param", "snr", _serialNumbers[SelectedModuleIndex]);
						_xmlHelper.ChangeAllCalibIsfetValues(tooldoc, ref doc);
						// Each name must match a resistor entry in both the tool file and the
						// template; the six steps run 10 Ω up to 1 MΩ.
						var resName = "Conductivity 10 Ω";
						_xmlHelper.ChangeResistorCertValues(ref doc, resName, _xmlHelper.GetCertResistorValueFromToolFile(tooldoc, resName));
						resName = "Conductivity 150 Ω";
						_xmlHelper.ChangeResistorCertValues(ref doc, resName, _xmlHelper.GetCertResistorValueFromToolFile(tooldoc, resName));
						resName = "Conductivity 1.5 kΩ";
						_xmlHelper.ChangeResistorCertValues(ref doc, resName, _xmlHelper.GetCertResistorValueFromToolFile(tooldoc, resName));
						resName = "Conductivity 15 kΩ";
						_xmlHelper.ChangeResistorCertValues(ref doc, resName, _xmlHelper.GetCertResistorValueFromToolFile(tooldoc, resName));
						resName = "Conductivity 150 kΩ";
						_xmlHelper.ChangeResistorCertValues(ref doc, resName, _xmlHelper.GetCertResistorValueFromToolFile(tooldoc, resName));
						resName = "Conductivity 1 MΩ";
						_xmlHelper.ChangeResistorCertValues(ref doc, resName, _xmlHelper.GetCertResistorValueFromToolFile(tooldoc, resName));

                        // Both tests write the same temp file, so each run overwrites the previous
                        // import.xml.
                        doc.Save(CommonBaseConstants.StdTempPath + "\\import.xml");

                        // The file is pushed to the device application file system under the name
                        // import.xml before the method starts.
                        await _deviceCommunication.PushFile(
                            CancellationTokenSource.Token, ServiceInterface.DeviceFileSystem.Application,
                            "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");

                        await DoNineFocusJob(NineFocusTest.SbDesConductivityMaintenance, NineFocusText.Conductivity);
						break;
					case NineFocusTest.SbDesNtc30kMaintenance:
						NeedsDeviceGuiAttention = true;

						// The NTC test uses a meter tool file instead of an ISFET one, with five
						// NTC points from 0 °C to 100 °C.
						var tooldocMeter = _xmlHelper.GetToolXml(MeterToolFileList[SelectedMeterToolSnrIndex]);
						_usedCertificationToolData[NineFocusTest.SbDesNtc30kMaintenance] = tooldocMeter;

						var doc2 = _maintenanceXmlHelper.CreateMaintenanceXml(NineFocusTest.SbDesNtc30kMaintenance);

						_xmlHelper.ChangeXmlValue(ref doc2, "param", "snr", _serialNumbers[SelectedModuleIndex]);
						_xmlHelper.ChangeAllCalibMeterValues(tooldocMeter, ref doc2);
						var res1 = "NTC 30 kΩ, 0 °C";
						_xmlHelper.ChangeResistorCertValues(ref doc2, res1, 
							_xmlHelper.GetCertResistorValueFromToolFile(tooldocMeter, res1));
						res1 = "NTC 30 kΩ, 25 °C";
						_xmlHelper.ChangeResistorCertValues(ref doc2, res1, 
							_xmlHelper.GetCertResistorValueFromToolFile(tooldocMeter, res1));
						res1 = "NTC 30 kΩ, 50 °C";
						_xmlHelper.ChangeResistorCertValues(ref doc2, res1, 
							_xmlHelper.GetCertResistorValueFromToolFile(tooldocMeter, res1));
						res1 = "NTC 30 kΩ, 75 °C";
						_xmlHelper.ChangeResistorCertValues(ref doc2, res1, 
							_xmlHelper.GetCertResistorValueFromToolFile(tooldocMeter, res1));
						res1 = "NTC 30 kΩ, 100 °C";
						_xmlHelper.ChangeResistorCertValues(ref doc2, res1, 
							_xmlHelper.GetCertResistorValueFromToolFile(tooldocMeter, res1));

                        doc2.Save(CommonBaseConstants.StdTempPath + "\\import.xml");

                        await _deviceCommunication.PushFile(
                            CancellationTokenSource.Token, ServiceInterface.DeviceFileSystem.Application,
                            "import.xml", CommonBaseConstants.StdTempPath + "\\import.xml");

                        await DoNineFocusJob(NineFocusTest.SbDesNtc30kMaintenance, NineFocusText.Ntc30k);
						break;
				}
			}
			catch (Exception ex)
			{
				// Any failure while preparing, pushing or starting the job is written to the
				// console, fails the job's item and ends the running state.
				Console.WriteLine(ex);
				// The failed item is chosen from the requested test, since actTestString may not
				// yet be set when preparation fails.
				_nineFocusActivityHelper.SetResult(ExecutorResult.Failed,
					index == NineFocusTest.SbDesConductivityMaintenance ? NineFocusText.Conductivity : NineFocusText.Ntc30k, Checklist);
				TestIsRunning = false;
			}
		}

		public bool AreAllMandatoryTestsDone()
		{
			if (!IsPartOfAWorkflow)
			{
				//activity is not part of a workflow -> the user can press next
				return true;
			}
			// Done means both items are no longer N/A, so a failed test also counts as done.
			return _nineFocusActivityHelper.GetResult(NineFocusText.Conductivity, Checklist) != ExecutorResult.NotAvailable
				&& _nineFocusActivityHelper.GetResult(NineFocusText.Ntc30k, Checklist) != ExecutorResult.NotAvailable;
		}

		private async Task DoNineFocusJob(NineFocusTest actJob, string textIdentifier)
		{
			TestIsRunning = true;
			actTestString = textIdentifier;
			// The item is reset to N/A first, so a stale result is not shown while the new job
			// runs.
			_nineFocusActivityHelper.SetResult(ExecutorResult.NotAvailable, textIdentifier, Checklist);
			// The executor call runs on a thread-pool task; its final result arrives through
			// MethodExecutorOnPropertyChanged.
			await Task.Run(async () =>
			{
				await MethodExecutor.ExecuteMethod(actJob, null, CancellationTokenSource.Token, true);
			});
		}

		#region IWorkflowConfiguratorActivity

		public override bool SetConfiguration(object nineFocusActivityConf)
		{
			var conf = nineFocusActivityConf as NineFocusActivityConfiguration;
			if (conf == null)
			{
				return false;
			}

			// Channel -1 means no channel preset, and the module list is then left as it is.
			var channel = conf.ModulChannel;
			var oSelChAval = conf.isOnlySelectedChannelAvailable;

			if (channel != -1)
			{
				var channelText = NineFocusText.Channel + @": " + channel;

				// With only-selected set, non-matching entries are removed from all three lists
				// and i steps back to recheck the shifted position; e.g. channels 1, 2, 3 with
				// preset 2 leave one entry at index 0, without the flag nothing is removed and
				// index 1 is selected.
				for (int i = 0; i < ModuleList.Count; i++)
				{
					if (!ModuleList[i].StartsWith(channelText))
					{
						if (oSelChAval == true)
						{
							ModuleList.RemoveAt(i);
							_serialNumbers.RemoveAt(i);
							_channels.RemoveAt(i);
							i--;
						}
					}
					else
					{
						SelectedModuleIndex = i;
					}
				}

				// After filtering, matching entries sit at the front, so index 0 is the preset
				// module.
				if (oSelChAval)
				{
					//if there is only one module -> select to selected module automatically anyway
					SelectedModuleIndex = 0;
				}
			}

			// Set the selected Meter Tool SNR
			if (conf.SelectedToolSnrNtc30kIndex != NineFocusActivityConfiguration.UNDEFINED && MeterToolFilesSnrList.Count > conf.SelectedToolSnrNtc30kIndex)
			{
				// Applied only when defined and inside the SNR list; both meter indices get the
				// same value.
				SelectedMeterToolSnrIndex = conf.SelectedToolSnrNtc30kIndex;
				SelectedMeterTool2SnrIndex = conf.SelectedToolSnrNtc30kIndex;
			}

			// Set the selected ISFET Tool SNR
			if (conf.SelectedIsFetToolSnrIndex != NineFocusActivityConfiguration.UNDEFINED && IsfetToolFileList.Count > conf.SelectedIsFetToolSnrIndex)
			{
				// The bound is checked against the path list, which has the same count as the
				// ISFET SNR list after initialization.
				SelectedIsfetToolSnrIndex = conf.SelectedIsFetToolSnrIndex;
			}

			return true;
		}

		public override object GetConfiguration()
		{
			// Only the name and an undefined channel are returned; tool selections are exported by
			// GetWorkflowConfiguration instead.
			return new NineFocusActivityConfiguration(Name)
			{
				ModulChannel = NineFocusActivityConfiguration.UNDEFINED
			};
		}

		public object GetWorkflowConfiguration()
		{
			var conf = new NineFocusActivityConfiguration(Name)
			{
				ModulChannel = NineFocusActivityConfiguration.UNDEFINED,
				isOnlySelectedChannelAvailable = false,

				SelectedIsFetToolSnrIndex = SelectedIsfetToolSnrIndex,
				isOnlySelectedIsFetToolSnrAvailable = false,

				SelectedToolSnrNtc30kIndex = SelectedMeterToolSnrIndex,
				isOnlySelectedToolSnrNtc30kIndexAvailable = false
			};
			// When the two meter indices differ, the second one replaces the exported NTC tool
			// index.
			if (SelectedMeterToolSnrIndex != SelectedMeterTool2SnrIndex)
			{
				conf.SelectedToolSnrNtc30kIndex = SelectedMeterTool2SnrIndex;
				conf.isOnlySelectedToolSnrNtc30kIndexAvailable = false;
			}

			return conf;
		}

		#endregion IWorkflowConfiguratorActivity

		#region Report

		/// <summary>
		/// Reads the selected module's serial number and channel by SelectedModuleIndex, so at
		/// least one module must be in the lists; then adds the stored result XML and tool data per
		/// test.
		/// </summary>
		protected override void AddMoreActivityResultData(ref BinSection BinEntry)
		{
			NineFocusActivityReportHelper.AddModulTypeToBinEntry(ModuleType.SbDesCond, ref BinEntry);
			NineFocusActivityReportHelper.AddSerialNoToBinEntry(_serialNumbers[SelectedModuleIndex], ref BinEntry);
			NineFocusActivityReportHelper.AddChannelToBinEntry(_channels[SelectedModuleIndex].ToString(), ref BinEntry);
			NineFocusActivityReportHelper.AddMethodResultsToBinEntry(this, ref BinEntry, _methodResultDictionary);
			NineFocusActivityReportHelper.AddMethodResultToolDataToBinEntry(this, ref BinEntry, _usedCertificationToolData);
            
		}
		#endregion Report
	}
}
