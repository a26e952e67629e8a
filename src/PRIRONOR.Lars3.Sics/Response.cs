using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// One reply line of the balance: the response code (the first token, e.g. "S" or "I4") and
    /// the tokens after it. Data[0] is the status ("A", "B", "S", "D", "I", "L", "+", "-" ...);
    /// a quoted string is one token without its quotes, so "" gives an empty token.
    /// </summary>
    public class Response
    {
        public Response(string responseCode, IEnumerable<string> data)
        {
            ResponseCode = responseCode ?? string.Empty;
            Data = new ReadOnlyCollection<string>((data ?? Enumerable.Empty<string>()).ToList());
        }

        public string ResponseCode { get; }

        public IReadOnlyList<string> Data { get; }

        /// <summary>
        /// Splits a reply line into its tokens. Whitespace outside quotes separates tokens.
        /// </summary>
        public static Response Parse(string line)
        {
            var tokens = Tokenize(line);
            if (tokens.Count == 0)
            {
                return new Response(string.Empty, tokens);
            }

            return new Response(tokens[0], tokens.Skip(1));
        }

        /// <summary>
        /// Tokenizes a SICS line; a token that starts with a quote runs to the next quote.
        /// </summary>
        public static List<string> Tokenize(string line)
        {
            var tokens = new List<string>();
            if (line == null)
            {
                return tokens;
            }

            int i = 0;
            while (i < line.Length)
            {
                if (char.IsWhiteSpace(line[i]))
                {
                    i++;
                    continue;
                }

                var token = new StringBuilder();
                if (line[i] == '"')
                {
                    i++;
                    while (i < line.Length && line[i] != '"')
                    {
                        token.Append(line[i++]);
                    }

                    i++;
                }
                else
                {
                    while (i < line.Length && !char.IsWhiteSpace(line[i]))
                    {
                        token.Append(line[i++]);
                    }
                }

                tokens.Add(token.ToString());
            }

            return tokens;
        }

        public override string ToString()
        {
            return (ResponseCode + " " + string.Join(" ", Data)).Trim();
        }
    }
}
