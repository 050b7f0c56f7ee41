using System;
using Xunit;

namespace ALPEdiusShareServer.Tests
{
    public class PasswordTests : StandInTest
    {
        [Fact]
        public void EncodedPasswordsDecodeOnTheFactoryAndOnTheCodec()
        {
            // The factory and the codec use the same encoding, so each decodes the other's output,
            // non-ASCII text included.
            ICryptSTRATUSPassword pCrypt = new CryptSTRATUSPassword();
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                string strByFactory = pFactory.EncodeSTRATUSLoginPassword("s3cret pässword");
                string strByCrypt = pCrypt.EncodeSTRATUSLoginPassword("other");
                Assert.NotEqual("s3cret pässword", strByFactory);
                Assert.Equal("s3cret pässword", pFactory.DecodeSTRATUSLoginPassword(strByFactory));
                Assert.Equal("s3cret pässword", pCrypt.DecodeSTRATUSLoginPassword(strByFactory));
                Assert.Equal("other", pCrypt.DecodeSTRATUSLoginPassword(strByCrypt));
                Assert.Equal("other", pFactory.DecodeSTRATUSLoginPassword(strByCrypt));
                // Malformed input throws FormatException rather than returning empty text.
                Assert.Throws<FormatException>(() => pFactory.DecodeSTRATUSLoginPassword("not base64!"));
                Assert.Throws<FormatException>(() => pCrypt.DecodeSTRATUSLoginPassword("not base64!"));
            }
        }
    }
}
