/*
 * Tests how the factory builds asset information for a Metadata URI. Each test places an asset in
 * StandInCore.Assets under that URI, asks ALPEdiusShareFactory for its information, and checks the
 * names, timecodes, frame-rate fraction and contained-asset list it reports. It also checks an
 * asset that is not held and a server other than the core.
 */
using System;
using System.ServiceModel;
using Atlas.Framework.Primitives;
using Atlas.Service.Contracts;
using Atlas.SoftwareConfiguration.Services.Contracts;
using StandIns;
using Xunit;

namespace ALPEdiusShareServer.Tests
{
    public class AssetInformationTests : StandInTest
    {
        private static readonly string s_strUri = new URI(s_strDomain, "Metadata", "", "a1", new RegisteredType("metadata", "MediaFrame")).ToString();

        /// <summary>
        /// Fills the asset's properties and the video and audio settings before the factory is
        /// made. It returns the information after the factory is disposed, so every assertion on it
        /// also shows that the values are still there after disposal.
        /// </summary>
        private static IAssetInformation Create(string strServer, double dFrameRate)
        {
            StandInCore.VidAudioSettings = new VidAudioSettingConfigurationData();
            Asset asset = new Asset();
            asset.Properties["Name"] = new ConstrainedText("Interview");
            asset.Properties["TypeDescription"] = "Clip";
            asset.Properties["Path"] = "V:/default/clip01";
            asset.Properties["Duration"] = new Timecode(0, 1, 30, 0);
            asset.Properties["MarkIn"] = new Timecode(0, 0, 10, 5);
            asset.Properties["MarkOut"] = new Timecode(0, 1, 20, 0);
            asset.Properties["Format"] = new Format(new VideoFormat(dFrameRate));
            StandInCore.Assets[s_strUri] = asset;
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
                return pFactory.CreateAssetInformation(strServer, s_strUri);
        }

        [Fact]
        public void AssetInformationIsReadFromTheAsset()
        {
            IAssetInformation pInfo = Create(s_strCore, 25);
            // Timecodes come back as hh:mm:ss:ff text: for example, Timecode(0, 0, 10, 5) reads
            // "00:00:10:05".
            Assert.Equal(new[] { "Interview", "Clip", "V:/default/clip01", "00:01:30:00", "00:00:10:05", "00:01:20:00", s_strUri },
                new[] { pInfo.clipName, pInfo.type, pInfo.location, pInfo.duration, pInfo.srcInTimeCode, pInfo.srcOutTimeCode, pInfo.uri });
            Assert.Equal(0, pInfo.containsAssetCount);
            Assert.Throws<ArgumentOutOfRangeException>(() => pInfo.ContainsAsset(0));
        }

        /// <summary>
        /// The expected fractions are 30000/1001 for 29.97 and 60000/1001 for 59.94, and the whole
        /// rate over 1 for 25 and 50. Both 23.976 and 24 come back as 1/1, the same as an asset
        /// that is not held.
        /// </summary>
        [Theory]
        [InlineData(29.97, 30000, 1001)]
        [InlineData(59.94, 60000, 1001)]
        [InlineData(23.976, 1, 1)]
        [InlineData(25, 25, 1)]
        [InlineData(50, 50, 1)]
        [InlineData(24, 1, 1)]
        public void FrameRatesAreGivenAsFractions(double dFrameRate, int nNumerator, int nDenominator)
        {
            IAssetInformation pInfo = Create(s_strCore, dFrameRate);
            Assert.Equal(new[] { nNumerator, nDenominator }, new[] { pInfo.framerateNumerator, pInfo.framerateDenominator });
        }

        [Fact]
        public void AnAssetThatIsNotHeldGivesNulls()
        {
            StandInCore.VidAudioSettings = new VidAudioSettingConfigurationData();
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                // No exception is expected although the asset is absent. The four strings come
                // back null and the rate is 1/1.
                IAssetInformation pInfo = pFactory.CreateAssetInformation(s_strCore, s_strUri);
                Assert.Equal(new string[] { null, null, null, null }, new[] { pInfo.clipName, pInfo.duration, pInfo.srcInTimeCode, pInfo.srcOutTimeCode });
                Assert.Equal(new[] { 1, 1 }, new[] { pInfo.framerateNumerator, pInfo.framerateDenominator });
            }
        }

        [Fact]
        public void AServerThatIsNotTheCoresIsNotReached()
        {
            // The expected exception is the one StandInCore.CheckHost throws for any host name
            // other than the core's.
            Assert.Throws<EndpointNotFoundException>(() => Create("other01", 25));
        }
    }
}
