using Atlas.SoftwareConfiguration.Services.Contracts;
using Xunit;

namespace ALPEdiusShareServer.Tests
{
    public class LocationTests : StandInTest
    {
        /// <summary>
        /// Casts the factory result, so a packed text that yields another data type throws
        /// InvalidCastException here.
        /// </summary>
        private static IALPLocation Location(ALPEdiusShareFactory pFactory, string strPackedData)
        {
            return (IALPLocation)pFactory.GetDataFromPackedData(strPackedData, ALPDataType.Location);
        }

        /// <summary>
        /// Packed text splits on '/' into host, ftp, drive and bin. A missing ftp takes the host
        /// and an empty host takes the ftp. An ftp equal to the host is left out when packing, so
        /// "host/host" packs back as "host".
        /// </summary>
        [Theory]
        [InlineData("host/ftp/V:/bin", "host", "ftp", "V:", "bin", "host/ftp/V:/bin")]
        [InlineData("host/ftp/V:", "host", "ftp", "V:", null, "host/ftp/V:")]
        [InlineData("host/ftp", "host", "ftp", null, null, "host/ftp")]
        [InlineData("host/host", "host", "host", null, null, "host")]
        [InlineData("host", "host", "host", null, null, "host")]
        [InlineData("/ftp//bin", "ftp", "ftp", "", "bin", "ftp/ftp//bin")]
        public void PackedTextIsParsedAndPackedBack(string strPacked, string strHost, string strFtp, string strDrive, string strBin, string strRepacked)
        {
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                IALPLocation pLocation = Location(pFactory, strPacked);
                Assert.Equal(new[] { strHost, strFtp, strDrive, strBin },
                    new[] { pLocation.hostName, pLocation.ftpName, pLocation.driveName, pLocation.binName });
                Assert.Equal(strRepacked, ((IALPData)pLocation).packedData);
                // Packed output parses back to itself, so one round trip is enough to normalise.
                Assert.Equal(strRepacked, ((IALPData)Location(pFactory, strRepacked)).packedData);
            }
        }

        /// <summary>
        /// The secondary is the next FTPProbeMaster bridge after the matching one in the same SAN.
        /// Bridges with other roles are skipped, so br1 gives br2. The list does not wrap, so the
        /// last bridge has none even when br0 comes earlier.
        /// </summary>
        [Theory]
        [InlineData("br1", "br2")]
        [InlineData("br3", "br4")]
        [InlineData("br2", null)]
        [InlineData("br4", null)]
        public void SecondaryFtpHostIsTheProbeMasterBridgeAfterTheMatchingOne(string strFtp, string strSecondary)
        {
            ServeSan("san1",
                Device("br0", K2SANDeviceType.iSCSIBridge, K2SANRoleType.FTPProbeMaster, false),
                Device("br1", K2SANDeviceType.iSCSIBridge, K2SANRoleType.FTPProbeMaster, true),
                Device("other", K2SANDeviceType.iSCSIBridge, K2SANRoleType.SWR, false),
                Device("br2", K2SANDeviceType.iSCSIBridge, K2SANRoleType.FTPProbeMaster, false));
            // These bridges have no bridge configuration, yet br3 still gets br4 as its secondary.
            ServeSan("san2",
                Device("br3", K2SANDeviceType.iSCSIBridge, K2SANRoleType.FTPProbeMaster, null),
                Device("br4", K2SANDeviceType.iSCSIBridge, K2SANRoleType.FTPProbeMaster, null));
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                IALPLocation pLocation = Location(pFactory, "play1/" + strFtp);
                Assert.Equal(strSecondary, pLocation.secondaryFtpName);
                // hasSecondaryFtpName is true exactly when secondaryFtpName is not null.
                Assert.Equal(null != strSecondary, pLocation.hasSecondaryFtpName);
            }
        }

        [Fact]
        public void HostsAreComparedByAddress()
        {
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                Assert.True(Location(pFactory, "play1/localhost").CompareHostByAddress("127.0.0.1"));
                // With no SAN served there is no secondary host, so even the loopback address does
                // not match.
                Assert.False(Location(pFactory, "localhost").CompareSecondaryHostByAddress("127.0.0.1"));
            }
        }

        [Fact]
        public void AddressComparerMatchesResolvedAddresses()
        {
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                IALPAddressComparer pComparer = (IALPAddressComparer)pFactory.GetDataFromPackedData("localhost", ALPDataType.AddressComparer);
                // Matches a name or a resolved address; an unresolvable name or empty text never
                // matches.
                Assert.True(pComparer.CompareByName("localhost"));
                Assert.True(pComparer.CompareByName("127.0.0.1"));
                Assert.False(pComparer.CompareByName("no-such-host.invalid"));
                Assert.False(pComparer.CompareByName(""));
                // A '|'-separated list matches when any entry does.
                Assert.True(pComparer.CompareByName("127.0.0.2|127.0.0.1"));
                // A comparer built from empty text does not match empty text either.
                IALPAddressComparer pEmpty = (IALPAddressComparer)pFactory.GetDataFromPackedData("", ALPDataType.AddressComparer);
                Assert.False(pEmpty.CompareByName(""));
            }
        }
    }
}
