using System;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;

namespace Vizier_XML
{
    /// <summary>
    /// Reads data that was encrypted with a private RSA key, using the matching public key:
    /// raw RSA, then the PKCS#1 type 1 padding (00 01 FF .. FF 00) taken off.
    /// </summary>
    public class RSAEncryption
    {
        private RSAParameters publicKey;

        public bool IsPublicKeyLoaded { get; private set; }

        /// <summary>
        /// Takes an RSAKeyValue XML; a key that cannot be read leaves IsPublicKeyLoaded false.
        /// </summary>
        public void LoadPublicFromXmlString(string xml)
        {
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(xml);
                    publicKey = rsa.ExportParameters(false);
                    IsPublicKeyLoaded = true;
                }
            }
            catch (CryptographicException)
            {
                IsPublicKeyLoaded = false;
            }
        }

        /// <summary>
        /// Throws CryptographicException when the data was not made with the private half of
        /// the loaded key.
        /// </summary>
        public byte[] PublicDecryption(byte[] data)
        {
            if (!IsPublicKeyLoaded) throw new CryptographicException("No public key loaded");
            var modulus = Unsigned(publicKey.Modulus);
            var value = Unsigned(data);
            if (value >= modulus) throw new CryptographicException("Data longer than the key");
            byte[] block = Enumerable.Reverse(BigInteger.ModPow(value, Unsigned(publicKey.Exponent), modulus).ToByteArray()).SkipWhile(b => b == 0).ToArray();
            // The leading 00 is gone with the number's zeros; 01, at least eight FF and a 00 follow.
            int end = Array.IndexOf(block, (byte)0, 1);
            if (block.Length == 0 || block[0] != 1 || end < 9 || block.Skip(1).Take(end - 1).Any(b => b != 0xFF))
                throw new CryptographicException("Bad padding");
            return block.Skip(end + 1).ToArray();
        }

        private static BigInteger Unsigned(byte[] bigEndian)
        {
            return new BigInteger(Enumerable.Reverse(bigEndian).Concat(new byte[] { 0 }).ToArray());
        }
    }
}
