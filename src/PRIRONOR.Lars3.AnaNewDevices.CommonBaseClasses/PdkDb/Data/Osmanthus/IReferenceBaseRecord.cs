/*
 * Requires a settable model compatibility on reference records: All, EUV or EVIS.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Osmanthus
{
    public interface IReferenceBaseRecord
    {
        EModelCompatibility model_compatibility { get; set; }
    }
}
