namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Sends a complete command line as written, e.g. "XP0301 1 0"; the first word is the request
    /// and response code and the command is done with an "A" reply.
    /// </summary>
    public class TextCommand : StatusCommand
    {
        public TextCommand(ISicsClient sicsClient, string asciiCommand)
            : base(sicsClient, CommandCode(asciiCommand))
        {
            AddArgumentNoQuotes(asciiCommand.Trim().Substring(RequestCode.Length));
        }

        private static string CommandCode(string asciiCommand)
        {
            var tokens = Response.Tokenize(asciiCommand);
            if (tokens.Count == 0)
            {
                throw new System.ArgumentException("The command line is empty.", nameof(asciiCommand));
            }

            return tokens[0];
        }
    }
}
