using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ModelType
{
    /// <summary>
    /// View for Load Model Type activity
    /// </summary>
    public partial class LoadModelTypeActivityView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoadModelTypeActivityView"/> class.
        /// </summary>
        public LoadModelTypeActivityView()
        {
            // Loads the compiled XAML for the load model type view.
            InitializeComponent();
        }
    }
}
