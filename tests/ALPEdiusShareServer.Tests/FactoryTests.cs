/*
 * Tests services of the factory itself: SDB placeholder lookup and how long the shared clients
 * behind it last, target locations built from the playout clients, and the editor settings getters
 * with and without settings. Each test fills StandInCore before creating the factory, often
 * through ServePlayout.
 */
using System;
using System.Collections.Generic;
using Atlas.SoftwareConfiguration.Services.Contracts;
using Aurora.SDB;
using StandIns;
using Xunit;

namespace ALPEdiusShareServer.Tests
{
    public class FactoryTests : StandInTest
    {
        [Fact]
        public void SharedClientsLastUntilTheLastFactoryIsReleased()
        {
            StandInCore.Placeholders["ph1"] = new SDBPlaceholder { Id = "ph1", Title = "News" };
            ServePlayout("sdb01");
            // pFirst is disposed by hand so that pSecond can be shown to still resolve the
            // placeholder. Only after pSecond.Cleanup, when the last factory is released, does the
            // lookup give null. The using statement then disposes both factories again.
            using (ALPEdiusShareFactory pFirst = new ALPEdiusShareFactory(), pSecond = new ALPEdiusShareFactory())
            {
                Assert.Equal("News", ((ISDBData)pFirst.GetDataFromPackedData("ph1", ALPDataType.SDB)).Title);
                pFirst.Dispose();
                Assert.NotNull(pSecond.GetDataFromPackedData("ph1", ALPDataType.SDB));
                pSecond.Cleanup();
                Assert.Null(pSecond.GetDataFromPackedData("ph1", ALPDataType.SDB));
            }
        }

        [Fact]
        public void NoDatabaseServerNamedLeavesSDBItemsUnresolved()
        {
            StandInCore.Placeholders["ph1"] = new SDBPlaceholder { Id = "ph1" };
            // With no database server named, the placeholder stays unresolved, and the lookup
            // gives null rather than throwing.
            ServePlayout(null);
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
                Assert.Null(pFactory.GetDataFromPackedData("ph1", ALPDataType.SDB));
        }

        [Fact]
        public void TargetLocationsComeFromThePlayoutClients()
        {
            // The second client's empty FTPHost makes its ftpName fall back to its host name,
            // "play2". Both clients get the drive "V:" and the bin "Media".
            ServePlayout("sdb01", new ClientData { Name = "play1", FTPHost = "ftp1" }, new ClientData { Name = "play2", FTPHost = "" });
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                IEnumData pLocations = pFactory.GetTargetLocations();
                List<IALPLocation> locations = new List<IALPLocation>();
                while (pLocations.MoveNext())
                    locations.Add((IALPLocation)pLocations.GetCurrent());
                Assert.Equal(2, locations.Count);
                Assert.Equal(new[] { "play1", "ftp1", "V:", "Media" },
                    new[] { locations[0].hostName, locations[0].ftpName, locations[0].driveName, locations[0].binName });
                Assert.Equal(new[] { "play2", "play2", "V:", "Media" },
                    new[] { locations[1].hostName, locations[1].ftpName, locations[1].driveName, locations[1].binName });
            }
        }

        [Fact]
        public void NoPlayoutSettingsGiveNoTargetLocations()
        {
            // PlayoutSettings is left null, which means the playout service has no settings, so
            // the result is null rather than an empty enumeration.
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
                Assert.Null(pFactory.GetTargetLocations());
        }

        [Fact]
        public void EditorSettingsComeFromTheEditorSettingsService()
        {
            StandInCore.EditorSettings = new EdiusData
            {
                ProjectLocation = @"D:\Projects", StartTimecode = "01:00:00:00", VideoTracks = 2, AudioTracks = 4,
                TitleTracks = 1, OverscanSize = 5, ConformServer = "xre01", PortNumber = 8080
            };
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                Assert.Equal(@"D:\Projects", pFactory.GetDefaultProjectLocation());
                Assert.Equal("01:00:00:00", pFactory.GetStartTimecode());
                Assert.Equal(new[] { 2, 4, 1, 5, 8080 }, new[] { pFactory.GetVideoTracks(), pFactory.GetAudioTracks(),
                    pFactory.GetTitleTracks(), pFactory.GetOverscanSize(), pFactory.GetXREServerPort() });
                Assert.Equal("xre01", pFactory.GetXREServerName());
            }
        }

        /// <summary>
        /// Without editor settings, the integer getters report -1 while the string getters throw,
        /// so callers must handle both forms of absence.
        /// </summary>
        [Fact]
        public void WithoutEditorSettingsIntGettersGiveMinusOneAndStringGettersThrow()
        {
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                Assert.Equal(new[] { -1, -1, -1, -1, -1 }, new[] { pFactory.GetVideoTracks(), pFactory.GetAudioTracks(),
                    pFactory.GetTitleTracks(), pFactory.GetOverscanSize(), pFactory.GetXREServerPort() });
                Assert.ThrowsAny<Exception>(() => pFactory.GetDefaultProjectLocation());
                Assert.ThrowsAny<Exception>(() => pFactory.GetStartTimecode());
                Assert.ThrowsAny<Exception>(() => pFactory.GetXREServerName());
            }
        }
    }
}
