using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DaVinci.Analytical.McpToleranceProfile
{
    /// <summary>
    /// Represents the view part of <see cref="LoadMcpToleranceProfileSettingsActivity" />.
    /// </summary>
    public partial class LoadMcpToleranceProfileSettingsActivityView
    {
        ///<summary>
        /// Initializes a new instance of the <see cref="LoadMcpToleranceProfileSettingsActivityView"/> class.
        /// </summary>
        public LoadMcpToleranceProfileSettingsActivityView()
        {
            // Loads the XAML markup, which declares the view as an empty activity view with no
            // content of its own.
            InitializeComponent();
        }
    }
}
