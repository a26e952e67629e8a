/*
 * Type-data view model for this balance family that forwards the type-data activity and media
 * manager to the shared base without adding behavior.
 */
using JetBrains.Annotations;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;

namespace PRIRONOR.Lars3.Balance.OemBalances.TypeData
{
    public class TypeDataActivityViewModel : TypeDataBaseActivityViewModel
    {
        public TypeDataActivityViewModel(
            [NotNull] TypeDataActivity activity,
            [NotNull] IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
