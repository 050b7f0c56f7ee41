/*
 * Encrypts and decrypts login passwords with an RSA key written inline in .NET XML key format,
 * passing the work to EncryptionHelper. The class is exposed to COM with a fixed Guid and
 * ClassInterfaceType.None, so COM clients reach it only through ICryptSTRATUSPassword. Both
 * methods build their key string on every call. The two strings share the same Modulus and
 * Exponent elements, and only the decoding one also carries the private parameters.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace ALPEdiusShareServer
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("49FC478D-8F2B-4E8A-A6AD-B3B487F96442")]
    public class CryptSTRATUSPassword : ICryptSTRATUSPassword
    {
        public CryptSTRATUSPassword()
        {
        }
        /// <summary>
        /// Uses the full key, because its P, Q, D and related elements are what decryption needs.
        /// </summary>
        public string DecodeSTRATUSLoginPassword(string encryptedString)
        {
            string strRSAKeyValue = "<RSAKeyValue><Modulus>gwQXEIMfJSZRMkHQN2rPx/FWdu6DRJ14CrXuJDYsfIWtJ+DT5PMLPXg5asO+yS7JBpErShZHbXj/AREdb8sa5SCcVHU5QYCxg/mq6D3T21seCn2zxDHOV5EkggePDUVIiZQEktYBCF8wBaM8EwkAIEmpcWjfv3uHYPSmiGpHG30=</Modulus><Exponent>AQAB</Exponent><P>oc9JcaFGjZW8SzDRy/h+s55RrwIEZ6jvjMHPB0MZIe8j+tTK4zpNE3vPzh+I0fbMLLNupkX1YIMAOPxWiICIcQ==</P><Q>z0fz8UYoo9tbOBpupj2KAcvxS9POE9vZWh3IWPN1iXaP7WF1o6TDvtS1t8pLs0MJIj/8IGTHmGn5aHrhD1vpzQ==</Q><DP>jU4IRUMh6eMpXEB19jo764AGtV59mkjdaX6W3TCrcgb01Mefpm/zf2BQSSEgyrtL8n1/05SkhHPibeFvcCVPAQ==</DP><DQ>fH6Y03bx/chH92BYyNv5Qa7+FC74fRD0cJ2msVY4aAGf3FFG2KyjLMCRC/wij15Z5ApOIh6lirNLqybyeckYmQ==</DQ><InverseQ>bshntxLVj5BhvsaBqFSnd+iXmNq0Tvl7SKlfmEaqa0KLiVnFUQHHVK7ckyDhyM0/0N7FBMz8fieKD/QkD8xOmg==</InverseQ><D>BbSZ5IgxRQbkJlIjZSZrogNqhodghA5vedfuZPlO+qU/oyrxT1keNjEUHwgjONOmwXh08CcEOUo5oKxEIegwZZXxL84GbigxYAfPppkBaHj62UdjrvEHRwU3NxjOi8Tb0f5HX+I+Um96FDQyrrJCYmWEo8lQkalqW/GNb/GZ34E=</D></RSAKeyValue>";

            return EncryptionHelper.DecryptString(encryptedString, strRSAKeyValue);
        }

        /// <summary>
        /// Passes only Modulus and Exponent, the public half of the same key, which is enough for
        /// encryption.
        /// </summary>
        public string EncodeSTRATUSLoginPassword(string nonEncryptedString)
        {
            string strRSAKeyValue = "<RSAKeyValue><Modulus>gwQXEIMfJSZRMkHQN2rPx/FWdu6DRJ14CrXuJDYsfIWtJ+DT5PMLPXg5asO+yS7JBpErShZHbXj/AREdb8sa5SCcVHU5QYCxg/mq6D3T21seCn2zxDHOV5EkggePDUVIiZQEktYBCF8wBaM8EwkAIEmpcWjfv3uHYPSmiGpHG30=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

            return EncryptionHelper.EncryptString(nonEncryptedString, strRSAKeyValue);
        }
    }
}
