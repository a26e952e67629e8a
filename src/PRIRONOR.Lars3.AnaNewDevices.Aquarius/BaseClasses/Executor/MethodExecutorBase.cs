using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using ServiceInterface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor
{
	/// <summary>
	/// Runs one test on the device: pushes config files, starts the method, polls its state on a
	/// background task, pulls result files, sets Result and files the record.
	/// </summary>
	public abstract class MethodExecutorBase : ObservableObject, IMethodExecutorBase
	{
		private MethodExecutorState _methodExecutorState = MethodExecutorState.InitializeState;

		private static readonly ILogger Logger = new PRIRONOR.Lars3.Logging.Logger();

		protected readonly ICore _core;
		protected readonly IDeviceCommunication _deviceCommunication;
		protected readonly IRecordService _recordService;
		private readonly IArmService _armService;

		protected IMethod _method;
		protected bool _stopWorker;

		protected string _errorMessageFromDevice;
		public AquariusTest TestType { get; set; }

		public IModuleData ModuleData { get; set; }

		public string ResultFilename { get; protected set; }

		public string ErrorMessageFromDevice => _errorMessageFromDevice;

		public MethodExecutorState MethodExecutorState
		{
			get
			{
				return _methodExecutorState;
			}
			set
			{
				// Logs the old and new values before the assignment; the event is raised on every
				// set, even when the value is unchanged.
				Logger.Debug(string.Format("MethodExecutorState changed from {0} to {1}.", MethodExecutorState, value));
				_methodExecutorState = value;
				RaisePropertyChanged("MethodExecutorState");
			}
		}

		private ExecutorResult _result;
		public ExecutorResult Result
		{
			get
			{
				return _result;
			}
			protected set
			{
				if (value != _result)
				{
					_result = value;
					RaisePropertyChanged("Result");
				}
			}
		}

		public MethodExecutorBase(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService)
		{
			_core = core;
			_deviceCommunication = deviceCommunication;
			_recordService = recordService;
			_armService = armService;

			// The state is set twice so that the log and listeners see the move from
			// InitializeState to SelectConfigFileState.
			MethodExecutorState = MethodExecutorState.InitializeState;

			MethodExecutorState = MethodExecutorState.SelectConfigFileState;
		}

		public virtual async Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData, CancellationToken cancellationToken)
		{
			Result = ExecutorResult.NotAvailable;

			// Only allow to continue if the titrator is connected.
			if (_core.CoreState != CoreState.Connected)
			{
				// The titrator seems offline, abort/cancel the current method.
				throw new ConnectionRequiredException();
			}

			MethodExecutorState = MethodExecutorState.PreparingDeviceBeforeExecuting;
			await _deviceCommunication.PerformConnectionCheck(cancellationToken);

			// If there is an existing method running, immediately cancel it
			CancelMethod();

			if (configFileFullPathList.Count > 0)
			{
				MethodExecutorState = MethodExecutorState.OpenAndSendConfigFileState;

				foreach (string item in configFileFullPathList)
				{
					try
					{
						string fileName = Path.GetFileName(item);

						// Files go into the module file system under their bare name, so two paths
						// with the same file name overwrite each other on the device.
						await _deviceCommunication.PushFile(cancellationToken, DeviceFileSystem.Module, fileName, item);
					}
					catch (Exception ex)
					{
						Logger.Error(ex);
						_errorMessageFromDevice = ex.Message;

						MethodExecutorState = MethodExecutorState.ErrorState;
						// The first push that fails stops the whole run; the method is not started
						// and Result stays None.
						return;
					}
				}
			}

			try
			{
				_method = null;

				TestType = testType;
				ModuleData = moduleData;
				_recordService.StartRecord(this.GetType().FullName);

				MethodExecutorState = MethodExecutorState.RunningState;

				// The worker starts before the method exists; it does nothing until _method is
				// set.
				StartBackgroundWorker(cancellationToken);

				string methodName = AquariusConstants.MethodName[testType];
				_method = await _deviceCommunication.ExecuteMethodAsync(cancellationToken, methodName, string.Empty);

				_method.RegisterEventHandler(Method_StateChanged);

				// The method may already have finished before the state change handler was registered,
				// so Method_StateChanged is never called for it.
				if (_method.GetState() == MethodState.Finished)
				{
					MethodExecutorState = MethodExecutorState.ReadingResultState;
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex.Message);
				_errorMessageFromDevice = ex.Message;
				_stopWorker = true;

				// This exact device message is mapped to its own error state; any other text is
				// treated as a general error.
				if (ex.Message == "The operation failed on the device")
				{
					MethodExecutorState = MethodExecutorState.ExecuteMethodErrorState;
				}
				else
				{
					MethodExecutorState = MethodExecutorState.ErrorState;
				}
			}
		}

		/// <summary>
		/// Starts a software update with the given file; unlike ExecuteMethod, no method object or
		/// background worker is involved, so on success the state stays RunningState.
		/// </summary>
		public async Task StartSoftwareUpdate(CancellationToken cancellationToken, string fileName)
		{
			Result = ExecutorResult.NotAvailable;

			if (_core.CoreState != CoreState.Connected)
			{
				throw new ConnectionRequiredException();
			}

			MethodExecutorState = MethodExecutorState.PreparingDeviceBeforeExecuting;
			await _deviceCommunication.PerformConnectionCheck(cancellationToken);

			// If there is an existing method running, immediately cancel it
			CancelMethod();

			try
			{
				_method = null;

				_recordService.StartRecord(this.GetType().FullName);

				MethodExecutorState = MethodExecutorState.RunningState;

				await _deviceCommunication.StartSoftwareUpdate(cancellationToken, fileName);
			}
			catch (Exception ex)
			{
				Logger.Error(ex.Message);
				_errorMessageFromDevice = ex.Message;

				if (ex.Message == "The operation failed on the device")
				{
					MethodExecutorState = MethodExecutorState.ExecuteMethodErrorState;
					Result = ExecutorResult.Failed;

					return;
				}
				else
				{
					MethodExecutorState = MethodExecutorState.ErrorState;
					Result = ExecutorResult.Failed;
				}
			}
		}

		public void Cancel()
		{
			CancelMethod();
		}

		protected void CancelMethod()
		{
			Logger.Debug("Cancel started.");

			if (_method != null)
			{
				// Setting the flag ends the background worker loop on its next check.
				_stopWorker = true;

				// Deregistered before cancelling so the cancel does not feed state changes back
				// into MethodExecutorState.
				_method.DeregisterEventHandler(Method_StateChanged);

				try
				{
					Logger.Debug("_method.Cancel() started.");
					_method.Cancel();
					Logger.Debug("_method.Cancel() finished.");
				}
				catch
				{
					Logger.Debug("_method.Cancel() error encountered!");
				}

				CleanupMethod();
				_method = null;
			}

			Logger.Debug("Cancel finished.");
		}

		public void Cleanup()
		{
			CleanupMethod();
		}

		protected virtual void Method_StateChanged(object sender, MethodStateEventArgs e)
		{
			try
			{
				MethodState value = e.State;
				Logger.Debug(string.Format("Method state changed to: {0}", e.State));
				switch (value)
				{
				case MethodState.Running:
					// A Running event that arrives after Finished (events of a short method can come
					// in out of order) must not take the run back from reading its results.
					if (MethodExecutorState != MethodExecutorState.ReadingResultState)
					{
						MethodExecutorState = MethodExecutorState.RunningState;
					}
					break;
				case MethodState.Finished:
					// Finished only leads to reading results from RunningState, so a late Finished
					// event cannot restart result reading after an error or cancel.
					if (MethodExecutorState == MethodExecutorState.RunningState)
					{
						MethodExecutorState = MethodExecutorState.ReadingResultState;
					}
					break;
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
			}
		}

		protected void StartBackgroundWorker(CancellationToken cancellationToken)
		{
			_stopWorker = false;

			// Polls every 50 ms.
			BackgroundWorker(50, cancellationToken);
		}

		protected virtual void BackgroundWorker(int milliseconds, CancellationToken cancellationToken)
		{
			Task.Run(async delegate
			{
				while (!cancellationToken.IsCancellationRequested && !_stopWorker)
				{
					IMethodResult[] methodResults = null;
					try
					{
						if (_method != null)
						{
							// Because in a successful test, the status always stop at Finished first, then when we call BeginExecute,
							// it calls the StateChanged twice, so the ReadingResultState is never hit, only two Running and one
							// Finished states
							if (MethodExecutorState == MethodExecutorState.ReadingResultState)
							{
								// Stop supervisor and method
								_stopWorker = true;
								// After this wait, the whole run, including the pulls, is skipped
								// if the token is cancelled, leaving the state at
								// ReadingResultState.
								await Task.Delay(2000, cancellationToken);

								// Cancel the method first before executing the result reader. Doing this, ensures the result reader will
								// write to the current prior result file
								if (_method != null && _method.GetError() != MethodError.None)
								{
									if (_method.GetError() == MethodError.Cancelled)
									{
										await AbortMethod(_method, _deviceCommunication, cancellationToken);
									}

									CleanupMethod();

									Result = ExecutorResult.NoInfo;
									MethodExecutorState = MethodExecutorState.MethodCancelledState;

									break;
								}

								IMethodResult[] results = null;
								if (_method != null)
								{
									results = _method.GetResults().ToArray();
									methodResults = results;
								}

								string folder = CommonBaseConstants.CertificateTempPath;
								if (!Directory.Exists(folder))
								{
									Directory.CreateDirectory(folder);
								}

								if (results != null)
								{
									Logger.Debug(string.Format("Total files: {0}", methodResults.Length));
									for (int j = 0; j < methodResults.Length; j++)
									{
										Logger.Debug(methodResults[j].FileName);
									}

									string fileNameWithResult = string.Empty;

									// Result files are renamed after the test type, so that executing the same test
									// multiple times does not produce files that are merged by name.
									for (int i = 0; i < methodResults.Length; i++)
									{
										string fileNameToDevice = methodResults[i].FileName;

										string targetFolder = folder;
										// Example: a result file "r123.xml" from test X is saved
										// as "X.xml"; when more than one file comes back they go
										// into a subfolder named after the test under their own
										// names, so several results keep their own files.
										string fileNameToLocalDrive = TestType.ToString() + Path.GetExtension(fileNameToDevice);

										if (methodResults.Length > 1)
										{
											targetFolder = Path.Combine(folder, TestType.ToString());
											fileNameToLocalDrive = Path.Combine(TestType.ToString(), Path.GetFileName(fileNameToDevice));
										}

										if (fileNameToDevice.Contains(".xml"))
										{
											// If several XML files come back, the last one wins as
											// the result file.
											fileNameWithResult = fileNameToLocalDrive;
											ResultFilename = fileNameToLocalDrive; // need to set the Tag
										}

										Logger.Debug("Filename from device: " + methodResults[i].FileName);
										Logger.Debug("Start pull " + methodResults[i].FileName);

										if (!Directory.Exists(targetFolder))
										{
											Directory.CreateDirectory(targetFolder);
										}

										string filePathToLocalDrive = Path.Combine(folder, fileNameToLocalDrive);

										await _deviceCommunication.PullFile(cancellationToken, ServiceInterface.DeviceFileSystem.Temp, results[i].FileName, filePathToLocalDrive);

										Logger.Debug("Finish pull " + methodResults[i].FileName);
									}

									// This exception is used to avoid error caused by getting the result back from the titrator
									try
									{
										if (fileNameWithResult != string.Empty)
										{
											// Load the overall result (Pass, Fail) of the test to trigger the next test by the Message Core
											string fullPath = Path.Combine(folder, fileNameWithResult);
											ExecutorResult summaryResult = AquariusTableHelper.GetExecutorResultFromResultFile(fullPath);
											Result = summaryResult;

											FormattedResult formattedResult = GetFormattedResult(TestType, fullPath, _core.Context.DsmDevice.SerialNumber);
											_recordService.AppendPart(formattedResult);

											string customerID = _core.Context.DsmDevice.DsmCustomer.Id;
											// special case
											string deviceSerialNumber = ModuleData.SerialNumber;
											if (ModuleData.ModuleType == ModuleType.Terminal)
											{
												deviceSerialNumber = _core.Context.DsmDevice.SerialNumber;
											}

											PRIRONOR.Lars3.DSM.Arm.V1.Device device = null;

											try
											{
												// A failed lookup leaves device null and the record
												// is still finished.
												device = await _armService.GetDeviceAsync(customerID, deviceSerialNumber);
											}
											catch { }

											_recordService.FinishRecord(device, EnumToTranslatableKey.GetKey(TestType));
											CleanupMethod();

											device = null;
										}
									}
									catch
									{
										Logger.Debug("Contents of results");
										for (int j = 0; j < methodResults.Length; j++)
										{
											Logger.Debug(methodResults[j].FileName);
										}
										Logger.Debug("---End---");

										_errorMessageFromDevice = AquariusText.ErrorReadingResultFile;
										// raised when reading the result file failed. This occur if the result file is empty, or if the result file exist but malform
										Result = ExecutorResult.NoInfo;
										// keep this, because communication to the titrator must have been good, since we were able to pull the titrator
										MethodExecutorState = MethodExecutorState.ReadingResultError;

										CleanupMethod();

										break;
									}

									// Result can still be 'NONE' when no result could be read, which is treated as a failed test.
									if (Result == ExecutorResult.NotAvailable)
									{
										_errorMessageFromDevice = AquariusText.ErrorReadingResultFile;
										Result = ExecutorResult.NoInfo;

										MethodExecutorState = MethodExecutorState.ErrorState;

										CleanupMethod();

										break;
									}
								}
								else
								{
									_errorMessageFromDevice = AquariusText.NoResultFilesFound;
									Result = ExecutorResult.NoInfo;

									MethodExecutorState = MethodExecutorState.ErrorState;

									CleanupMethod();

									break;
								}

								// Reached only after a successful read; the loop then ends because
								// _stopWorker was set.
								MethodExecutorState = MethodExecutorState.MethodFinishedState;
							}
						}
					}
					catch (Exception ex)
					{
						// catch the exception to record this
						Logger.Debug(string.Format("last state = {0}", MethodExecutorState));

						Logger.Error(ex);

						if (methodResults != null)
						{
							Logger.Debug("Contents of results");
							for (int j = 0; j < methodResults.Length; j++)
							{
								Logger.Debug(methodResults[j].FileName);
							}
							Logger.Debug("---End---");
						}
						else
						{
							Logger.Debug("methodResults = null");
						}

						// Any unexpected failure ends as ErrorState and NotCompleted, but the loop
						// keeps polling until _stopWorker or the token stops it.
						_errorMessageFromDevice = ex.Message;
						MethodExecutorState = MethodExecutorState.ErrorState;
						Result = ExecutorResult.NoInfo;
					}

					// Wait for the specified duration before the next background worker cycle
					await Task.Delay(TimeSpan.FromMilliseconds(milliseconds), cancellationToken);

					methodResults = null;
				}
			}, cancellationToken);
		}

		public virtual FormattedResult GetFormattedResult(AquariusTest testType, string fullPath, string titratorSerialNumber)
		{
			return AquariusTableHelper.GetFormattedResultForRecord(testType, fullPath);
		}

		/// <summary>
		/// Default does nothing; derived classes override it to abort a cancelled method on the
		/// device.
		/// </summary>
		protected virtual Task AbortMethod(IMethod method, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
		{
			return Task.FromResult(default(int));
		}

		protected virtual void CleanupMethod()
		{
			Logger.Debug("Cleanup started.");
			if (_method != null)
			{
				_stopWorker = true;
				_method.DeregisterEventHandler(Method_StateChanged);

				// The operation failed on the device caused by Cleanup results downloaded
				try
				{
					Logger.Debug("_method.Cleanup() started.");
					// Errors from the device cleanup are only logged so _method is always cleared
					// afterwards.
					_method.Cleanup();
					Logger.Debug("_method.Cleanup() finished.");
				}
				catch
				{
					Logger.Debug("_method.Cleanup() error encountered!");
				}

				_method = null;
			}
			Logger.Debug("Cleanup finished.");
		}
	}
}
