using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Prism.Interactivity.InteractionRequest;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.Core.Record;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Shell;
using Stubs.Dsm;

namespace PRIRONOR.Lars3.Tests.Harness
{
    /// <summary>
    /// Starts the program headless as App does (Bootstrapper, Core, Executor, EventNotifier, DSM
    /// stand-in). Use: <c>var h = new ProgramHarness(new[] { typeof(MyDevice) }, myDeviceInfoXml);</c>
    /// (no XML: the shipped device infos of the test output), <c>await h.StartAsync();</c>, then
    /// <c>await h.LoadOfflineAsync("Model")</c> or <c>h.AddDevice(..)</c> + <c>await h.ConnectAsync()</c>,
    /// <c>var a = await h.RunActivityAsync("Full.Type.Name")</c>, drive <c>a</c>, <c>await h.WaitIdleAsync()</c>,
    /// then check <c>h.Executor</c>, <c>h.LastRecord</c>. ConnectionRequiredEvents are canceled
    /// (CancelConnectionRequests) and counted; <c>h.Answer(viewModel.SomeRequest)</c> answers a view
    /// model's interaction requests as the shell window does.
    /// </summary>
    public sealed class ProgramHarness : IDisposable
    {
        private readonly List<Task> _answers = new List<Task>();
        private readonly string _temporaryInstallation;
        private readonly Type[] _auxiliaryTypes;

        /// <summary>
        /// The program keeps the type and the device of the customer report it writes in static fields (029
        /// CustomerReportBaseFileHandler: one program a process), which the programs of tests running at the same
        /// time would change in between. A started program runs beside the others; a test that runs a report
        /// workflow or writes a report (RunAloneAsync) waits until they have ended and keeps new ones from
        /// starting until it is disposed.
        /// </summary>
        private static readonly SemaphoreSlim Turnstile = new SemaphoreSlim(1, 1);
        private static readonly SemaphoreSlim Room = new SemaphoreSlim(1, 1);
        private static readonly SemaphoreSlim Programs = new SemaphoreSlim(1, 1);
        private static int _programsBeside;
        private bool _beside;
        private bool _alone;

        /// <summary>
        /// Records, exports and downloads go to a folder of this test run (the application data
        /// folder is read from XDG_CONFIG_HOME on Linux).
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryApplicationData()
        {
            var folder = Path.Combine(Path.GetTempPath(), "lars3-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            };
        }

        /// <param name="auxiliaryTypes">Types joining every device container (e.g. a test IDevice).</param>
        /// <param name="deviceInfoXml">Extra device-info files; given any, the installation is a temp copy.</param>
        public ProgramHarness(IEnumerable<Type> auxiliaryTypes = null, params string[] deviceInfoXml)
            : this(deviceInfoXml.Length > 0 ? CreateInstallation(true, deviceInfoXml) : null, auxiliaryTypes)
        {
        }

        /// <param name="temporaryInstallation">A temp installation folder (deleted on Dispose); none: the test output.</param>
        private ProgramHarness(string temporaryInstallation, IEnumerable<Type> auxiliaryTypes)
        {
            _auxiliaryTypes = (auxiliaryTypes ?? Type.EmptyTypes).ToArray();
            _temporaryInstallation = temporaryInstallation;
            Dsm = Bootstrapper.CreateDsm();
            Customer = Dsm.AddCustomer("C-1", "Test laboratory");
            Program = new Bootstrapper(temporaryInstallation ?? AppContext.BaseDirectory, Dsm);
        }

        /// <summary>
        /// The program on a temp copy of the installation with the shipped device infos only, whose
        /// shared folder a test may fill (e.g. with type data).
        /// </summary>
        public static ProgramHarness OnOwnInstallation()
        {
            return new ProgramHarness(CreateInstallation(true), null);
        }

        public Bootstrapper Program { get; }
        public DsmDatabase Dsm { get; }
        public DsmCustomerRecord Customer { get; }
        public DsmUserRecord User => Dsm.User;
        public Core.Core Core => Program.Core;
        public Executor Executor => Program.Executor;

        /// <summary>Whether a ConnectionRequiredEvent is canceled (else the executor retries it).</summary>
        public bool CancelConnectionRequests { get; set; } = true;
        public int ConnectionRequests { get; private set; }
        public List<Exception> Errors { get; } = new List<Exception>();
        public List<INotification> Interactions { get; } = new List<INotification>();

        /// <summary>The XML of the record the RecordService wrote last.</summary>
        public string LastRecord => File.ReadAllText(((RecordService)Resolve<IRecordService>()).LastRecordFile);

        /// <summary>
        /// A temp installation folder: Extension/Device/ with the shipped device infos (if asked)
        /// and the given ones.
        /// </summary>
        public static string CreateInstallation(bool withShipped, params string[] deviceInfoXml)
        {
            var root = Path.Combine(Path.GetTempPath(), "lars3-installation-" + Guid.NewGuid().ToString("N"));
            var devices = Directory.CreateDirectory(Path.Combine(root, "Extension", "Device")).FullName;
            if (withShipped)
                foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Extension", "Device"), "*.xml"))
                    File.Copy(file, Path.Combine(devices, Path.GetFileName(file)));
            for (var i = 0; i < deviceInfoXml.Length; i++)
                File.WriteAllText(Path.Combine(devices, "ZTest" + i + ".xml"), deviceInfoXml[i]);
            return root;
        }

        /// <summary>Bootstrapper.StartAsync: core Ready and bound to the DSM stand-in.</summary>
        public async Task StartAsync()
        {
            if (!_beside && !_alone)
            {
                if (!await Turnstile.WaitAsync(TimeSpan.FromMinutes(10)))
                    throw new TimeoutException("The program of a test that ran alone was not disposed");
                Turnstile.Release();
                await Programs.WaitAsync();
                if (++_programsBeside == 1)
                    await Room.WaitAsync();
                Programs.Release();
                _beside = true;
            }
            await Program.StartAsync(_auxiliaryTypes);
            Program.EventNotifier.Subscribe<ConnectionRequiredEvent>(e =>
            {
                ConnectionRequests++;
                e.IsCanceled = CancelConnectionRequests;
            });
            Program.EventNotifier.Subscribe<ErrorEvent>(e => Errors.Add(((ErrorEvent)e).RelatedException));
        }

        /// <summary>A device record of the test customer in the DSM stand-in.</summary>
        public DsmDeviceRecord AddDevice(string modelName, string serialNumber = null, string modelType = "")
        {
            return Dsm.AddDevice(Customer, serialNumber ?? "SN-" + Guid.NewGuid().ToString("N").Substring(0, 8), modelType, modelName);
        }

        /// <summary>Loads a device of the model without hardware (CoreState Disconnected).</summary>
        public async Task<DsmDeviceRecord> LoadOfflineAsync(string modelName)
        {
            var device = AddDevice(modelName);
            Core.LoadDeviceOffline();
            await Core.ConfirmDeviceIdentification(device);
            await WaitIdleAsync();
            return device;
        }

        /// <summary>Core.ConnectAsync; a device the DSM cannot match is confirmed as the given record.</summary>
        public async Task ConnectAsync(DsmDeviceRecord confirmAs = null)
        {
            await Core.ConnectAsync(CancellationToken.None);
            if (Core.CoreState == CoreState.IdentifyingDevice && confirmAs != null)
                await Core.ConfirmDeviceIdentification(confirmAs);
            await WaitIdleAsync();
        }

        public async Task<IActivity> RunActivityAsync(string fullTypeName)
        {
            var activity = await Executor.ActivateActivityAsync(fullTypeName);
            await WaitIdleAsync();
            return activity;
        }

        public async Task<IExecutable> RunExecutableAsync(string fullTypeName)
        {
            await RunAloneAsync();
            var executable = await Executor.ActivateExecutableAsync(fullTypeName);
            await WaitIdleAsync();
            return executable;
        }

        /// <summary>
        /// Waits until the programs of the other tests have ended; until this one is disposed no other starts.
        /// </summary>
        public async Task RunAloneAsync()
        {
            if (_alone)
                return;
            LeaveTheOthers();
            if (!await Turnstile.WaitAsync(TimeSpan.FromMinutes(10)))
                throw new TimeoutException("The program of a test that ran alone was not disposed");
            if (!await Room.WaitAsync(TimeSpan.FromMinutes(10)))
            {
                Turnstile.Release();
                throw new TimeoutException("The program of another test was not disposed");
            }
            _alone = true;
        }

        private void LeaveTheOthers()
        {
            if (!_beside)
                return;
            _beside = false;
            Programs.Wait();
            if (--_programsBeside == 0)
                Room.Release();
            Programs.Release();
        }

        /// <summary>
        /// Waits until the executor is Idle showing its executable's current activity, and every
        /// answered interaction has run.
        /// </summary>
        public async Task WaitIdleAsync(int timeoutMilliseconds = 30000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (Executor.State != ExecutorState.Idle || _answers.Any(t => !t.IsCompleted)
                   || !ReferenceEquals(Executor.CurrentActivity, Executor.CurrentExecutable?.CurrentActivity))
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Executor stays " + Executor.State);
                await Task.Delay(10);
            }
            await Task.WhenAll(_answers);
        }

        /// <summary>Waits for what a command (which returns at once) brings about.</summary>
        public static async Task Until(Func<bool> condition, int timeoutMilliseconds = 30000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException();
                await Task.Delay(20);
            }
        }

        /// <summary>
        /// The step the executor starts once it is idle (the activity's ActivatedAsync, already
        /// begun when RunActivityAsync returns); await it before StartAsync, which may not overlap it.
        /// </summary>
        public static Task ActivatedAsync(IActivity activity)
        {
            var currentTask = typeof(BaseActivity).GetProperty("CurrentTask", BindingFlags.NonPublic | BindingFlags.Instance);
            return (Task)currentTask.GetValue(activity) ?? Task.CompletedTask;
        }

        /// <summary>From the loaded device's container, else the core container.</summary>
        public T Resolve<T>()
        {
            return (((Context)Core.Context)?.Container ?? Program.Container).GetInstance<T>();
        }

        /// <summary>
        /// Answers the request's interactions as the shell window does: a confirmation is accepted
        /// (or declined), an accepted AcceptTask runs, then the callback.
        /// </summary>
        public void Answer(IInteractionRequest request, bool accept = true)
        {
            request.Raised += (sender, e) => _answers.Add(AnswerAsync(e, accept));
        }

        private async Task AnswerAsync(InteractionRequestedEventArgs e, bool accept)
        {
            Interactions.Add(e.Context);
            if (e.Context is IConfirmation confirmation)
                confirmation.Confirmed = accept;
            if (accept && e.Context is Confirmation { AcceptTask: not null } withTask)
                await withTask.AcceptTask(withTask);
            e.Callback();
        }

        public void Dispose()
        {
            LeaveTheOthers();
            if (_alone)
            {
                _alone = false;
                Room.Release();
                Turnstile.Release();
            }
            if (_temporaryInstallation != null && Directory.Exists(_temporaryInstallation))
                Directory.Delete(_temporaryInstallation, true);
        }
    }
}
