// Stand-in for a laboratory balance with the SICS text interface: splitting and writing the text
// lines of the interface ("CODE arg arg", quoted strings as one token).
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SicsBalance
{
    /// <summary>
    /// Splits a SICS line into tokens and writes reply lines.
    /// </summary>
    public static class SicsLine
    {
        public static List<string> Tokenize(string line)
        {
            var tokens = new List<string>();
            int i = 0;
            while (line != null && i < line.Length)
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

        /// <summary>
        /// Joins the code, the status and the values; a value that is empty or holds a space is
        /// put in quotes.
        /// </summary>
        public static string Format(string code, string status, IEnumerable<string> values = null)
        {
            var parts = new List<string> { code };
            if (status != null)
            {
                parts.Add(status);
            }

            if (values != null)
            {
                parts.AddRange(values.Select(v => v == null || v.Length == 0 || v.Any(char.IsWhiteSpace) ? "\"" + v + "\"" : v));
            }

            return string.Join(" ", parts);
        }
    }
}
