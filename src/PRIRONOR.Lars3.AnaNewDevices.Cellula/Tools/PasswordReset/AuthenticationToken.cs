using System;
using System.Security.Cryptography;
using System.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Tools.PasswordReset
{
    class AuthenticationToken
    {
        private readonly string _requestCode;
        public AuthenticationToken(string requestCode)
        {
            _requestCode = requestCode;
        }
        public string ReplyCode => Encode(_requestCode);

        private static readonly string hexKey = "0000000000000000000000000000000000000000000000000000000000000000";

        private static string Encode(string requestCode) 
        { 
            byte[] key = HexStringToByteArray(hexKey);

            // Check if key is 32 bytes (256 bits)
            if (key.Length != 32)
            {
                throw new ArgumentException("Key must be 32 bytes for AES-256.");
            }

            // Create AES instance
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.Mode = CipherMode.ECB; // Ensure ECB mode
                // Create encryptor
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    // Data must be provided as an array of bytes
                    byte[] requestCodeArray = Encoding.UTF8.GetBytes(requestCode);

                    // The transformation
                    string base64 = Convert.ToBase64String(encryptor.TransformFinalBlock(requestCodeArray, 0, requestCodeArray.Length));

                    return base64.Substring(0, Math.Min(22, base64.Length));
                }
            }
        }

        private static byte[] HexStringToByteArray(string hex)
        {
            int length = hex.Length;
            byte[] bytes = new byte[length / 2];
            for (int i = 0; i < length; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return bytes;
        }
    }
}
