namespace PRIRONOR.Lars3.Balance.DropLet
{
	/// <summary>
	/// The various error states that may occur when loading from the context file.
	/// </summary>
	public enum PageErrorState
	{
		/// <summary>
		/// No Error
		/// </summary>
		NoPageError,
		/// <summary>
		/// All location data failed to load. 
		/// </summary>
		AllDataError, 
		/// <summary>
		/// Data loaded but the date was not found. 
		/// </summary>
		DateWithoutCellDataError
	}
}
