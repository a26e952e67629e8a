namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data
{
	/// <summary>
	/// The models of this device family; <see cref="OsmanthusConstants.OsmanthusModelType"/> gives
	/// the model name of each, as the device database and the instrument report it.
	/// </summary>
	public enum UvVisModelList
	{
		None,
		EasyUv,
		EasyVis
	}
}
