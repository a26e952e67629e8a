using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using System.Windows;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.DirectConnect
{
    public class DirectConnectMiraCalActivityViewModel : DirectConnectBaseActivityViewModel
    {        
        public DirectConnectMiraCalActivityViewModel(DirectConnectMiraCalActivity activity) :
            base(activity)
        {            
        }
    }
}
