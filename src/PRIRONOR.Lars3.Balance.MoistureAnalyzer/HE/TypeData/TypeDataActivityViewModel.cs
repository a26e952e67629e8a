/*
 * HE type data view model; it passes everything to the shared base.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.TypeData
{
    public class TypeDataActivityViewModel : TypeDataBaseActivityViewModel
    {
        public TypeDataActivityViewModel(TypeDataActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
