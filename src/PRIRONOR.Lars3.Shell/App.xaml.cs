using System;
using System.Windows;
using PRIRONOR.Lars3.Core;

namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// The program's start: the Bootstrapper builds and initializes the core, then the shell window
    /// is shown; the shell binds the core to the DSM session and starts the ConnectActivity.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var bootstrapper = new Bootstrapper(AppDomain.CurrentDomain.BaseDirectory, Bootstrapper.CreateDsm());
            try
            {
                bootstrapper.Initialize();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Start failed");
                Shutdown();
                return;
            }

            var assemblyName = typeof(App).Assembly.GetName();
            var shellViewModel = new ShellViewModel(assemblyName.Name + " " + assemblyName.Version, bootstrapper.Core, bootstrapper.DsmService,
                bootstrapper.Executor, new ViewModelLocator(bootstrapper.Core), bootstrapper.EventNotifier, new DriverManager());
            var shellView = new ShellView { DataContext = shellViewModel };
            MainWindow = shellView;
            shellView.Show();

            // The shell sees the core Initialized now and binds it to the DSM session.
            bootstrapper.Core.RefreshCoreState();
        }
    }
}
