using Atlas.Service.Contracts;
using Atlas.SoftwareConfiguration.Services.Contracts;
using StandIns;
using Xunit;

namespace ALPEdiusShareServer.Tests
{
    public class K2AssetTests : StandInTest
    {
        private static readonly URI s_uriAsset = new URI(s_strDomain, "Metadata", "", "a1", new RegisteredType("metadata", "MediaFrame"));

        //
        // A held asset, with a summit association to MDI1 on strSan where bSummit, and the services
        // asset's own K2 data.
        //
        private static void ServeAsset(bool bSummit, string strSan, params K2SANDevice[] pDevices)
        {
            Asset asset = new Asset();
            asset.Properties["K2Uri"] = "edl/cmf//k2x/default/a1";
            asset.Properties["LocationName"] = "br1";
            asset.Properties["Edl"] = "<edl/>";
            if (bSummit)
                asset.Associations.Add(new Association(s_strDomain, "MDI1", "default", "clip01", AtlasRegisteredType.SummitAssetRegisteredType));
            StandInCore.Assets[s_uriAsset.ToString()] = asset;
            SummitMDIConfigurationData mdis = new SummitMDIConfigurationData();
            mdis.ConfiguredMDIs.Add(new SummitMDIDataObjectItem { MdiName = "MDI1", PhysicalClient = "pc1", SanName = strSan });
            StandInCore.SummitMDIs = new SummitMDIConfigurationDataList { mdis };
            ServeSan("san1", pDevices);
        }

        private static IK2Asset Resolve(string strPackedData)
        {
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
                return (IK2Asset)pFactory.GetDataFromPackedData(strPackedData, ALPDataType.K2Asset);
        }

        private static K2SANDevice Swr(string strName, bool? bPrimary)
        {
            return Device(strName, K2SANDeviceType.SAN, K2SANRoleType.SWR, bPrimary);
        }

        [Fact]
        public void SummitAssetIsOnTheSansPrimaryWithTheOtherAsBackup()
        {
            ServeAsset(true, "san1", Swr("k2b", false), Device("k2c", K2SANDeviceType.iSCSIBridge, K2SANRoleType.SWR, true), Swr("k2a", true));
            IK2Asset pAsset = Resolve("Asset|" + s_uriAsset);
            Assert.Equal("k2a", pAsset.host);
            Assert.Equal("k2b", pAsset.secondaryHost);
            Assert.True(pAsset.hasSecondaryHost);
            Assert.Equal("edl/cmf//k2a/default/clip01", pAsset.uri);
            Assert.Null(pAsset.xml);
            Assert.Equal("Asset|" + s_uriAsset, ((IALPData)pAsset).packedData);
        }

        [Fact]
        public void WithoutAPrimaryTheCandidatesServeInOrder()
        {
            ServeAsset(true, "san1", Swr("k2a", null), Swr("k2b", false), Swr("k2c", null));
            IK2Asset pAsset = Resolve("Asset|" + s_uriAsset);
            Assert.Equal(new[] { "k2a", "k2b" }, new[] { pAsset.host, pAsset.secondaryHost });

            StandInCore.SANs = null;
            ServeSan("san1", Swr("k2a", false));
            pAsset = Resolve("Asset|" + s_uriAsset);
            Assert.Equal("k2a", pAsset.host);
            Assert.False(pAsset.hasSecondaryHost);
        }

        [Fact]
        public void AnMdiWithoutASanIsOnItsPhysicalClient()
        {
            ServeAsset(true, null, Swr("k2a", true));
            IK2Asset pAsset = Resolve("Asset|" + s_uriAsset);
            Assert.Equal("pc1", pAsset.host);
            Assert.Equal("edl/cmf//pc1/default/clip01", pAsset.uri);
        }

        [Fact]
        public void WithoutASummitAssociationTheServicesAssetServes()
        {
            ServeAsset(false, "san1", Swr("k2a", true));
            ServeSan("san2",
                Device("br1", K2SANDeviceType.iSCSIBridge, K2SANRoleType.FTPProbeMaster, true),
                Device("br2", K2SANDeviceType.iSCSIBridge, K2SANRoleType.FTPProbeMaster, false));
            IK2Asset pAsset = Resolve("Asset|" + s_uriAsset);
            Assert.Equal(new[] { "br1", "br2", "edl/cmf//k2x/default/a1", "<edl/>" },
                new[] { pAsset.host, pAsset.secondaryHost, pAsset.uri, pAsset.xml });
        }

        [Fact]
        public void PackedDataThatIsNotAnAssetGivesNull()
        {
            ServeAsset(false, "san1");
            Assert.Null(Resolve("Clip|" + s_uriAsset));
            Assert.Null(Resolve("Asset|not a uri"));
        }
    }
}
