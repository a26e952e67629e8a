namespace PRIRONOR.Lars3.Balance.BaseClasses.Test
{
    /// <summary>
    /// Base of the settings of the balance tests: they notify the view of each change.
    /// </summary>
    public abstract class TestBaseSettings : ObservableObject
    {
    }
}
