/*
 * Computes the MD5 digest of a string's UTF-8 bytes and returns it as 32 lowercase hex characters.
 * Each call creates and disposes its own MD5 instance.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Watchdog.NextGenConnectedProgram.Common.Objects.Licensing
{
    public class MD5HashProvider
    {
        public string Generate(string plainText)
        {
            var md5Hash = string.Empty;

            using (MD5 md5Hasher = MD5.Create())
            {
                md5Hash = GetMd5Hash(md5Hasher, plainText);
            }

            return md5Hash;
        }

        private string GetMd5Hash(MD5 md5Hash, string input)
        {
            // A null input makes Encoding.GetBytes throw ArgumentNullException.
            byte[] encodedBytes = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            var result = new StringBuilder();

            for (int i = 0; i < encodedBytes.Length; i++)
            {
                // x2 pads each byte to two digits, so 0x0A becomes 0a and the length stays fixed
                // at 32.
                result.Append(encodedBytes[i].ToString("x2"));
            }

            return result.ToString();
        }
    }
}
