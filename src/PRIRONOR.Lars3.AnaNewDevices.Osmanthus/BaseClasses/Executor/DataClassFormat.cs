namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.Executor
{
	/// <summary>
	/// Layout of the configuration files a method reads; zero, the default, means none.
	/// </summary>
	public enum DataClassFormat
	{
		NoFormat = 0,
		TestFormat = 1
	}
}
