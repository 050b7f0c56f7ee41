using System;
using Atlas.Service.Contracts;
using Atlas.SoftwareConfiguration.Services.Contracts;
using StandIns;
using Xunit;

namespace ALPEdiusShareServer.Tests
{
    public class FtpServerInfoTests : StandInTest
    {
        private static void ServeFtpResource(string strServerName, string strServer)
        {
            SystemResource resource = new SystemResource { Category = SystemResourceCategory.Service, Type = SystemResourceType.FtpServer };
            resource.Properties["ServerName"] = strServerName;
            resource.Properties["Server"] = strServer;
            StandInCore.Resources.Add(resource);
        }

        private static K2RemoteStorageData Remote(string strClient, string strServer, string strUser, string strPassword)
        {
            return new K2RemoteStorageData
            {
                PhysicalClient = strClient,
                TransferTarget = new K2TransferTarget { ServerName = strServer, UserName = strUser, Password = strPassword }
            };
        }

        [Fact]
        public void LocalResourcesAndRemoteTargetsGiveTheirFtpUrls()
        {
            ServeFtpResource("K2A", "k2a-ftp");
            ServeFtpResource("K2E", "");
            StandInCore.RemoteStorage = new K2RemoteStorageDataList
            {
                Remote("K2B", "k2b-ftp", "user", "pass"), Remote("K2C", "k2c-ftp", "user", ""), Remote("K2D", "k2d-ftp", "", "pass")
            };
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                Assert.Equal("lftp://movie@k2a-ftp/", pFactory.GetFTPServerInfoFromK2ServerName("K2A"));
                Assert.Equal("rftp://user:pass@k2b-ftp/", pFactory.GetFTPServerInfoFromK2ServerName("k2b"));
                Assert.Equal("rftp://user@k2c-ftp/", pFactory.GetFTPServerInfoFromK2ServerName("K2C-FTP"));
                Assert.ThrowsAny<Exception>(() => pFactory.GetFTPServerInfoFromK2ServerName("K2D"));
                Assert.ThrowsAny<Exception>(() => pFactory.GetFTPServerInfoFromK2ServerName("K2Z"));
                Assert.ThrowsAny<Exception>(() => pFactory.GetFTPServerInfoFromK2ServerName("K2E"));
            }
        }
    }
}
