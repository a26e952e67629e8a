namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.Executor
{
	/// <summary>
	/// How far an <see cref="ExecutorBaseActivity"/> got with its method.
	/// </summary>
	public enum OsmanthusExecutorState
	{
		/// <summary>Activated, not yet ready.</summary>
		InitializeState,
		/// <summary>Ready: the tool files can be chosen and the method started.</summary>
		PrepareMethodState,
		/// <summary>The method is being started on the instrument.</summary>
		PrepareMeasurementState,
		/// <summary>The tool files are being sent to the instrument.</summary>
		OpenAndSendConfigFileState,
		RunningState,
		/// <summary>The method ended; its result files are being copied from the instrument.</summary>
		ReadingResultState,
		/// <summary>The result files are here; Proceed writes the record.</summary>
		MethodFinishedState,
		MethodCancelledState,
		/// <summary>The step is completed.</summary>
		FinishedState,
		ErrorState,
		StartMethodErrorState,
		ExecuteMethodErrorState,
		ReadingResultError
	}
}
