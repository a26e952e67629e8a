namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Restarts the balance (XP0400). Done with the acknowledgement or with the identification
    /// line ("I4") the balance sends when it is up again.
    /// </summary>
    public class Xp0400Command : StatusCommand
    {
        public Xp0400Command(ISicsClient sicsClient)
            : base(sicsClient, "XP0400", new[] { "XP0400", "I4" })
        {
            TimeoutMs = 20000;
        }
    }
}
