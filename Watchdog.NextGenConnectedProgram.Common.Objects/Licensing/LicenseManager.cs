/*
 * Builds and checks 42-character license keys tied to a product code, a customer name and a MAC
 * address. A key is the 32-digit MD5 hex of those three strings joined together, followed by 10
 * hex digits holding a YYMMDD expiration value rotated left by 8 bits. Verify removes dashes,
 * decodes the expiration into its out parameter, then recomputes the hash and throws if it
 * differs. GetLocalPhysicallAddresses lists this machine's MAC addresses in a caller-chosen
 * format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Watchdog.NextGenConnectedProgram.Common.Objects.Licensing
{
    public class LicenseManager
    {
        private readonly MD5HashProvider md5HashProvider;

        public LicenseManager(MD5HashProvider md5HashProvider)
        {
            if (md5HashProvider == null)
            {
                throw new ArgumentNullException(nameof(md5HashProvider));
            }

            this.md5HashProvider = md5HashProvider;
        }

        public string Generate(int expirationDateTime, string productCode, string customerName, string macAddress)
        {
            // Only the decimal length is checked. 241231 passes and 10101 fails, but a negative
            // five-digit value such as -12345 also has six characters.
            if (expirationDateTime.ToString().Length != 6)
            {
                throw new ArgumentOutOfRangeException("Expiration date/time has incorrect format. Please provide value in following schema: YYMMDD");
            }

            var encodedLicenseKey = productCode + customerName + macAddress;

            var md5Hash = md5HashProvider.Generate(encodedLicenseKey);
            // For example, 241231 is hex 3AE4F; rotated left 8 bits it becomes 3AE4F00, padded to
            // 0003AE4F00. Six-digit values stay below 2^24, so no bits wrap round and the result
            // has at most eight hex digits.
            var expDateTimeHash = Convert.ToString(Shift(expirationDateTime, 8), 16).PadLeft(10, '0');

            // The MD5 part is 32 characters and the expiration part is 10, so every generated key
            // is 42 characters.
            return (md5Hash + expDateTimeHash).ToUpper();
        }

        public void Verify(string encodedLicenseKey, string productCode, string customerName, string macAddress, out int expirationDateTime)
        {
            if (string.IsNullOrEmpty(encodedLicenseKey))
            {
                throw new ArgumentNullException(nameof(encodedLicenseKey));
            }

            // Because dashes are removed first, keys grouped with hyphens for display are
            // accepted.
            encodedLicenseKey = encodedLicenseKey.Replace("-", string.Empty);

            if (encodedLicenseKey.Length != 42)
            {
                throw new ArgumentOutOfRangeException("encodedLicenseKey must be 42 chars long.");
            }

            // Skips the 32 hash characters and the two padding zeros. For example, 0003AE4F00
            // becomes 03AE4F00, which RevShift turns back into 241231.
            var expirationDateTimeHash = encodedLicenseKey.Substring(32).Substring(2);
            // Non-hex text throws FormatException here. The expiration is assigned before the hash
            // check and is not compared with the current date in this method.
            expirationDateTime = RevShift(Convert.ToInt32(expirationDateTimeHash, 16), 8);

            var existingMd5Hash = encodedLicenseKey.Substring(0, 32);
            var encodedLicenseKey2 = productCode + customerName + macAddress;
            var newMd5Hash = md5HashProvider.Generate(encodedLicenseKey2);

            // Case is ignored because Generate upper-cases the key while MD5HashProvider returns
            // lowercase hex.
            if (StringComparer.OrdinalIgnoreCase.Compare(newMd5Hash, existingMd5Hash) != 0)
            {
                throw new ApplicationException("Hash values verification failure.");
            }
        }

        /// <summary>
        /// Iteration is lazy, so interfaces are read only when the result is enumerated. Each
        /// interface yields one entry, for example 00-1A-2B-3C-4D-5E with separator "-". An
        /// interface without a hardware address yields an empty string.
        /// </summary>
        public IEnumerable<string> GetLocalPhysicallAddresses(string byteSeparator)
        {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface networkInterface in allNetworkInterfaces)
            {
                var interfaceProperties = networkInterface.GetIPProperties();
                // This string is part of the hashed input, so the separator chosen here changes
                // the resulting license hash.
                var macAddress = string.Join(byteSeparator, networkInterface.GetPhysicalAddress().GetAddressBytes().Select(z => z.ToString("X2"))).ToUpper();

                yield return macAddress;
            }
        }

        /// <summary>
        /// For the positive six-digit values passed in, the right-shifted part is zero, so the
        /// result equals val &lt;&lt; 8.
        /// </summary>
        private int Shift(int val, int bits)
        {
            return (val << bits) | (val >> (32 - bits));
        }

        /// <summary>
        /// Undoes Shift for those values: the bits moved into the top are zero, which leaves val
        /// &gt;&gt; 8.
        /// </summary>
        private int RevShift(int val, int bits)
        {
            return (val >> bits) | (val << (32 - bits));
        }
    }
}
