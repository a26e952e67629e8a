using System.ComponentModel.DataAnnotations;

namespace PRIRONOR.Lars3.Balance.DirectConnect
{
    /// <summary>
    /// How a direct connect request was answered.
    /// </summary>
    public enum RequestStatus
    {
        [Display(Name = "Acknowledged")]
        Acknowledged,
        [Display(Name = "Refused")]
        Refused,
        [Display(Name = "Timeout")]
        Timeout
    }
}
