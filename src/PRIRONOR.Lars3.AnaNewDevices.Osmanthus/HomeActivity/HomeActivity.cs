using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.HomeActivity;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.HomeActivity
{
	/// <summary>
	/// Home activity of the Osmanthus instruments, the family's default item: the status and
	/// statistics of the connected instrument as its base reads and records them.
	/// </summary>
	public class HomeActivity : HomeBaseActivity
	{
		public HomeActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
			: base(core, deviceCommunication, recordService)
		{
		}
	}
}
