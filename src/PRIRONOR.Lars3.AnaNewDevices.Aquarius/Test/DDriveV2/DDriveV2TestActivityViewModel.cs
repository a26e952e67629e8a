using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.DDrive;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDriveV2
{
    /// <summary>
    /// ViewModel of the d-drive v2.0 test activity.
    /// </summary>
    public class DDriveV2TestActivityViewModel : DDriveTestBaseActivityViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DDriveV2TestActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The activity which contains the data.</param>
        /// <param name="mediaManager">The media manager to show instruction images.</param>
        public DDriveV2TestActivityViewModel(DDriveV2TestActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
