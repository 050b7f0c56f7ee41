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
        /// This key string must hold the private half of the RSA key whose public modulus is used
        /// in EncodeSTRATUSLoginPassword. Text encoded there can only be decoded with it.
        /// </summary>
        public string DecodeSTRATUSLoginPassword(string encryptedString)
        {
            string strRSAKeyValue = "RSA_PRIVATE_KEY_XML_PLACEHOLDER";

            string decryptedString = EncryptionHelper.DecryptString(encryptedString, strRSAKeyValue);
            
            return decryptedString;
        }

        public string EncodeSTRATUSLoginPassword(string nonEncryptedString)
        {
            // Encoding needs only the public modulus and exponent. Changing this key requires the
            // matching private key in DecodeSTRATUSLoginPassword.
            string strRSAKeyValue = "<RSAKeyValue><Modulus>q1THnYnjBwX8NDNUJpnE7AIK9p8BHrGgu4rE1faN3om4RvpyaDQLEDL6wHWOR+8YRrCAdfPNdDNHRfB49bpjo/z+xrqr/wAid0JMuO+JmCUhYMAvDXSkEyo6lfAGS+/BXY7HDaaVZwAYAV/yvDO65OUV2d4f+3ukQhaCTzKuaBE=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

            string encryptedString = EncryptionHelper.EncryptString(nonEncryptedString, strRSAKeyValue);

            return encryptedString;
        }
    }
}
