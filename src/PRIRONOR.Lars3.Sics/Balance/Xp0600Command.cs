namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Switches the balance mode (XP0600 with the mode number). The balance restarts into the
    /// new mode; the command is done when it reports itself with I4.
    /// </summary>
    public class Xp0600Command : StatusCommand
    {
        public Xp0600Command(ISicsClient sicsClient)
            : base(sicsClient, "XP0600", "I4")
        {
        }
    }
}
