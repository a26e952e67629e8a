namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// View of the ConnectActivity.
    /// </summary>
    public partial class ConnectActivityView
    {
        public ConnectActivityView()
        {
            InitializeComponent();
        }
    }
}
