/*
 * Builds the two 8-character codes of a challenge-response login. A request code is derived from a
 * fresh GUID. A response code hashes four parts together: the device serial number, the request
 * code, a fixed key and an access-level tag. It therefore changes if any of them, or their order,
 * changes. Both codes are the first eight uppercase hex digits of an MD5 digest.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PRIRONOR.Lars3.Properties;

namespace PRIRONOR.Lars3.Checkweigher
{
    /// <summary>
    /// Provides methods for authenticating the user.
    /// </summary>
    public static class Authenticator
    {
        /// <summary>
        /// Both codes are cut to this length. CreateResponseCode accepts request codes of exactly
        /// this length and no other.
        /// </summary>
        private const int CodeLength = 8;
        private const string CWP     = "<CWP_SECRET>";

        /// <summary>
        /// Creates request code for authenication.
        /// </summary>
        public static string CreateRandomRequestCode()
        {
            var guid   = Guid.NewGuid();
            var hash   = new StringBuilder();
            using (var md5 = MD5.Create())
            {
                // The 16 bytes of a new GUID give a different digest on every call, so each login
                // gets its own request code.
                var result = md5.ComputeHash(guid.ToByteArray());

                // "X2" writes two uppercase hex digits per byte, so 0x0A becomes "0A". The 16-byte
                // digest gives 32 characters, and only the first eight are returned.
                foreach (var c in result) hash.Append(c.ToString("X2"));
            }

            return hash.ToString(0, CodeLength);
        }

        /// <summary>
        /// Creates response code for authentication.
        /// </summary>
        /// <param name="requestCode">Request code.</param>
        /// <param name="serialNumber">Serial number of the device.</param>
        /// <param name="accessLevel">Access level.</param>
        public static string CreateResponseCode(string requestCode, string serialNumber, AccessLevel accessLevel)
        {
            // Too short and too long are reported with separate localized messages. A null request
            // code fails here with NullReferenceException.
            if (requestCode.Length < CodeLength)
            {
                throw new ArgumentException(string.Format(Text.ArgumentExceptionMinCharacters, CodeLength));
            }
            if (requestCode.Length > CodeLength)
            {
                throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, CodeLength));
            }

            string access;

            switch (accessLevel)
            {
                case AccessLevel.Service1:
                    access = "@Service1";
                    break;
                case AccessLevel.Service2:
                    access = "@Service2";
                    break;
                case AccessLevel.Service3:
                    access = "@Service3";
                    break;
                default:
                    // Any AccessLevel value other than the three service levels cannot produce a
                    // tag and is rejected.
                    throw new ArgumentOutOfRangeException(nameof(accessLevel), accessLevel, null);
            }

            var buffer = new byte[] { }.ToList();
            var parts  = new[]
            {
                serialNumber, requestCode, CWP, access
            };

            // The parts are appended as UTF-8 bytes in this fixed order with no separator between
            // them, and then hashed as one buffer.
            parts.ToList().ForEach(e => buffer.AddRange(Encoding.UTF8.GetBytes(e)));

            var hash = new StringBuilder();
            using (var md5 = MD5.Create())
            {
                var result = md5.ComputeHash(buffer.ToArray());
                foreach (var c in result) hash.Append(c.ToString("X2"));
            }

            return hash.ToString(0, CodeLength);
        }
    }
}
