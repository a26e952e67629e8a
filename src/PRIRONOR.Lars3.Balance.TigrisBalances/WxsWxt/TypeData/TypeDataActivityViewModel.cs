/*
 * Exposes the activity's HasTerminal flag to the view and otherwise relies entirely on the base
 * type data view model.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.TypeData
{
    public class TypeDataActivityViewModel : TypeDataBaseActivityViewModel
    {
        #region Properties

        public bool HasTerminal => ((TypeDataActivity)Activity).HasTerminal;

        #endregion

        public TypeDataActivityViewModel(TypeDataActivity activity, IMediaManager mediaManager) : base(activity, mediaManager)
        {
        }
    }
}
