/*
 * Error detail for loading a model type: none, not in the DSM, or not matching the DSM entry.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ModelType
{
    public enum LoadModelTypeErrorDetails
    {
        None,
        DeviceNotInDsm,
        DeviceDoesNotMatchDsmEntry
    }
}
