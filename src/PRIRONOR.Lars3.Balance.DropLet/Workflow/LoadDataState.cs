namespace PRIRONOR.Lars3.Balance.DropLet.Workflow
{
	/// <summary>
	/// Possible states of RetriveDataActivity.
	/// </summary>
	internal enum LoadDataState
	{
		/// <summary>
		/// By default, the state is set to initialized.
		/// </summary>
		Initialized = 0,

		/// <summary>
		/// Activity obtained data from Cell Location.
		/// </summary>
		CellDataLoaded = 1,

		/// <summary>
		/// Activity obtained data from Type Location.
		/// </summary>
		TypeDataLoaded = 2
	}
}
