namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno
{
    /// <summary>
    /// The logical device an interface of the balance is configured for, as its number in an XM0071
    /// interface row ("&lt;logical device&gt; &lt;days&gt;"); 0 when the interface is not assigned.
    /// </summary>
    public enum LogicalDevice
    {
        None = 0
    }
}
