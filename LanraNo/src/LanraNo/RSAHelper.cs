/*
 * Wraps RSACryptoServiceProvider for key-pair generation, SHA-512 signing and verification, and
 * encryption and decryption, with keys passed as the provider's XML strings. Signing and
 * verification encode text as UTF-8, while Encrypt and Decrypt use UTF-16, so each method must be
 * paired with its counterpart.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace LanraNo
{
    public class RSAHelper
    {
        /// <summary>
        /// ToXmlString(true) includes the private parameters; that XML is saved as the PrivateKey
        /// file and the public-only XML as the PublicKey file, both in the current directory.
        /// </summary>
        private static void GenerateRSAKeyPair(string productName)
        {
            RSACryptoServiceProvider key = new RSACryptoServiceProvider();
            string publicKey = key.ToXmlString(true);
            string privateKey = key.ToXmlString(false);

            XDocument privateKeyXml = XDocument.Parse(publicKey);
            XDocument publicKeyXml = XDocument.Parse(privateKey);

            privateKeyXml.Save(productName + "PrivateKey.xml");
            publicKeyXml.Save(productName + "PublicKey.xml");
        }

        /// <summary>
        /// Returns a base64 PKCS#1 v1.5 signature over the UTF-8 bytes, or an empty string if the
        /// key or signing raises a CryptographicException; PersistKeyInCsp false keeps the imported
        /// key out of the key container.
        /// </summary>
        public static string SignData(string privateKey, string data)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                try
                {
                    byte[] dataByte = new UTF8Encoding().GetBytes(data);

                    rsa.FromXmlString(privateKey);

                    return Convert.ToBase64String(rsa.SignData(dataByte, CryptoConfig.MapNameToOID("SHA512")));
                }
                catch (CryptographicException ex)
                {
                    Console.WriteLine(ex.Message);
                    return string.Empty;
                }
                finally
                {
                    rsa.PersistKeyInCsp = false;
                }
            }
        }

        /// <summary>
        /// A non-base64 signature throws before the try and is not caught; a CryptographicException
        /// is caught and gives false.
        /// </summary>
        public static bool VerifyData(string publicKey, string originalData, string signedData)
        {
            var isVerified = false;
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                byte[] originalDataBytes = new UTF8Encoding().GetBytes(originalData);
                byte[] signBytes = Convert.FromBase64String(signedData);

                try
                {
                    rsa.FromXmlString(publicKey);
                    isVerified = rsa.VerifyData(originalDataBytes, CryptoConfig.MapNameToOID("SHA512"), signBytes);
                }
                catch (CryptographicException ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    rsa.PersistKeyInCsp = false;
                }
            }

            return isVerified;
        }

        /// <summary>
        /// PKCS#1 v1.5 padding limits input to the key size in bytes minus 11; with a 2048-bit key
        /// that is 245 bytes, or 122 UTF-16 characters.
        /// </summary>
        public static string Encrypt(string publicKey, string data)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSA.FromXmlString(publicKey);
            Byte[] dataByte = System.Text.Encoding.Unicode.GetBytes(data);
            byte[] encryptedData = RSA.Encrypt(dataByte, false);
            RSA.Dispose();

            return System.Convert.ToBase64String(encryptedData);
        }

        public static string Decrypt(string privateKey, string encryptedData)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSA.FromXmlString(privateKey);
            Byte[] dataByte = System.Convert.FromBase64String(encryptedData);
            byte[] decryptedData = RSA.Decrypt(dataByte, false);
            RSA.Dispose();

            return System.Text.Encoding.Unicode.GetString(decryptedData);
        }
    }
}
