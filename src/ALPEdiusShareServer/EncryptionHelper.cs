/*
 * Encrypts short text under RSA and carries the result as Base64. Strings become UTF-16 bytes and
 * are encrypted with a key given as XML, then Base64-encoded; decryption reverses those steps with
 * a key XML that holds the private parameters.
 */
using System;
using System.Text;

namespace ALPEdiusShareServer
{
    using System.Security.Cryptography;

    class EncryptionHelper
    {
        public static String EncryptString(String Message, String publicKeyXml)
        {
            String strEncrypted = string.Empty;
            byte[] Results;
            System.Text.UnicodeEncoding UE = new System.Text.UnicodeEncoding();
            byte[] Data = UE.GetBytes(Message);

            using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
            {
                RSA.FromXmlString(publicKeyXml);

                // false selects PKCS#1 v1.5 padding, which caps input at key bytes minus 11: a
                // 1024-bit key takes 117 bytes, about 58 UTF-16 characters, and longer input
                // throws CryptographicException.
                Results = RSA.Encrypt(Data, false);

                strEncrypted = Convert.ToBase64String(Results);
            }
            return strEncrypted;
        }

        public static String DecryptString(String Message, String privateKeyXml)
        {
            String strDecrypted = string.Empty;

            byte[] DataToDecrypt = Convert.FromBase64String(Message);

            byte[] Results;

            System.Text.UnicodeEncoding UE = new System.Text.UnicodeEncoding();

            using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
            {
                RSA.FromXmlString(privateKeyXml);

                // Needs the same padding as EncryptString and a key XML that includes the private
                // parameters; a malformed Base64 input has already thrown in FromBase64String
                // above.
                Results = RSA.Decrypt(DataToDecrypt, false);

                strDecrypted = UE.GetString(Results);
            }
            return strDecrypted;
        }
    }
}
