using System.Globalization;
using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// The user settings dialog: shows the language the program runs in.
    /// </summary>
    public class SettingsViewModel : Notification, IConfirmation
    {
        public SettingsViewModel()
        {
            Title = "Settings";
            Content = CultureInfo.CurrentUICulture.DisplayName;
        }

        public bool Confirmed { get; set; }
    }
}
