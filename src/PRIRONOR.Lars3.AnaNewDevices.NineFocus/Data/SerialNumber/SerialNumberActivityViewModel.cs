/*
 * Reuses the shared serial number view model unchanged, handing the NineFocus activity straight to
 * the base constructor.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.SerialNumber;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.SerialNumber
{
    public class SerialNumberActivityViewModel : SerialNumberBaseActivityViewModel
    {
        public SerialNumberActivityViewModel(SerialNumberActivity activity) : base(activity)
        {
        }
    }
}
