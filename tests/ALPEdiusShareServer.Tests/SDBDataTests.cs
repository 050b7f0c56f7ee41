using Aurora.SDB;
using StandIns;
using Xunit;

namespace ALPEdiusShareServer.Tests
{
    public class SDBDataTests : StandInTest
    {
        private ISDBData Get(ALPEdiusShareFactory pFactory, string strId)
        {
            return (ISDBData)pFactory.GetDataFromPackedData(strId, ALPDataType.SDB);
        }

        [Fact]
        public void PlaceholderFieldsAreReadWrittenAndCommitted()
        {
            // MediaID "bin1/clip1" is read back as MediaBin "bin1" and MediaID "clip1". Status "On
            // Air" and Category "Raw" drive IsOnAir and IsRaw.
            StandInCore.Placeholders["ph1"] = new SDBPlaceholder { Id = "ph1", Title = "News", Status = "On Air", Category = "Raw", MediaID = "bin1/clip1" };
            ServePlayout("sdb01");
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                ISDBData pData = Get(pFactory, "ph1");
                Assert.Equal("ph1", ((IALPData)pData).packedData);
                Assert.Equal("News", pData.Title);
                Assert.True(pData.IsOnAir());
                Assert.True(pData.IsRaw());
                Assert.Equal("bin1", pData.MediaBin);
                Assert.Equal("clip1", pData.MediaID);
                Assert.False(pData.IsReady());

                // Changes stay on this object until CommitToSDB; the fresh Get below reads only
                // what was committed.
                pData.Title = "Weather";
                pData.MediaBin = "bin2";
                pData.SetReady(true);
                Assert.True(pData.IsReady());
                Assert.True(pData.CommitToSDB());

                ISDBData pAgain = Get(pFactory, "ph1");
                Assert.Equal("Weather", pAgain.Title);
                Assert.Equal("bin2", pAgain.MediaBin);
                Assert.True(pAgain.IsReady());
            }
        }

        [Fact]
        public void CommitOfARecordTheDatabaseDoesNotHoldFails()
        {
            StandInCore.Placeholders["ph1"] = new SDBPlaceholder { Id = "ph1", MediaID = "clip1" };
            ServePlayout("sdb01");
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                ISDBData pData = Get(pFactory, "ph1");
                // Removes the record after it was read. The object already held still exists, but
                // its commit returns false instead of throwing, and a new Get returns null.
                StandInCore.Placeholders.Clear();
                Assert.False(pData.CommitToSDB());
                Assert.Null(Get(pFactory, "ph1"));
            }
        }
    }
}
