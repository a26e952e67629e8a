using System.ComponentModel.DataAnnotations;

namespace PRIRONOR.Lars3.Balance.DirectConnect
{
    /// <summary>
    /// The service the calibration program asked for in a direct connect request.
    /// </summary>
    public enum RequestedService
    {
        [Display(Name = "Connect device")]
        ConnectDevice,
        [Display(Name = "Test load configuration")]
        TestLoadConfiguration,
        [Display(Name = "Electrical configuration")]
        ElectricalConfiguration,
        [Display(Name = "Order download")]
        OrderDownload,
        [Display(Name = "Test order cancel")]
        TestOrderCancel,
        [Display(Name = "Test results")]
        TestResults,
        [Display(Name = "Check status")]
        CheckStatus
    }
}
