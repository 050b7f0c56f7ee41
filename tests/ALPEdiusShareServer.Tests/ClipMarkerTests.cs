/*
 * Tests the clip-marker data the factory builds from packed text. This covers marker lists keyed
 * by an asset GUID, single markers keyed by "marker GUID,URI", events rebuilt from comma-separated
 * text, and a watcher that turns metadata changes into events through a subscription. The tests
 * serve one asset through StandInCore.Assets and read items with GetData. They then change the
 * served data and call Update to see what the list picks up. Packed data read back from an item is
 * fed in again to show that it round-trips.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using Atlas.Service.Contracts;
using StandIns;
using Xunit;

namespace ALPEdiusShareServer.Tests
{
    public class ClipMarkerTests : StandInTest
    {
        private static readonly Guid s_guidAsset = Guid.NewGuid();
        private static readonly Guid s_guidMarker = Guid.NewGuid();
        private static readonly RegisteredType s_regtypeMetadata = new RegisteredType("metadata", "MediaFrame");
        /// <summary>
        /// The id part of this Metadata URI is s_guidAsset as text, which is what a bare GUID in
        /// list packed data is matched against.
        /// </summary>
        private static readonly string s_strUri = new URI(s_strDomain, "Metadata", "", s_guidAsset.ToString(), s_regtypeMetadata).ToString();

        //
        // An asset at the Metadata URI of s_guidAsset, with two markers and proxy associations.
        //
        private static Asset ServeAsset()
        {
            Asset asset = new Asset();
            asset.Markers.Add(new Marker { Id = s_guidMarker, Name = "Goal", Description = "first half", In = 100, Out = 250, Creator = "ed", Rating = 3 });
            asset.Markers.Add(new Marker { Id = Guid.NewGuid(), Name = "Save" });
            // Only the last two associations carry the proxy.mp4 type. The expected proxy path is
            // built from the first of them, srv and asset, so the second one is not used.
            asset.Associations.Add(new Association(s_strDomain, "MDI1", "default", "clip01", AtlasRegisteredType.SummitAssetRegisteredType));
            asset.Associations.Add(new Association(s_strDomain, "px", "srv", "asset", new RegisteredType("video", "proxy.mp4")));
            asset.Associations.Add(new Association(s_strDomain, "px", "srv2", "asset2", new RegisteredType("video", "proxy.mp4")));
            StandInCore.Assets[s_strUri] = asset;
            return asset;
        }

        [Fact]
        public void MarkerListHoldsTheAssetsMarkersAndFollowsUpdates()
        {
            Asset asset = ServeAsset();
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                IALPClipMarkerList pList = (IALPClipMarkerList)pFactory.GetDataFromPackedData(s_guidAsset.ToString(), ALPDataType.ClipMarkerList);
                Assert.Equal(s_strUri, ((IALPData)pList).packedData);
                Assert.Equal(2, pList.count);
                IALPClipMarker pMarker = pList.GetItem(0);
                // Ordinary markers report the Data notification type. In and Out come back as
                // long, Rating as int, and an unset parent as null.
                Assert.Equal(ALPClipMarkerNotificationType.Data, pMarker.GetData(ALPClipMarkerDataType.NotificationType));
                Assert.Equal(s_guidMarker.ToString(), pMarker.GetData(ALPClipMarkerDataType.Id));
                Assert.Equal(new object[] { "Goal", "first half", 100L, 250L, "ed", 3, null }, new[] {
                    pMarker.GetData(ALPClipMarkerDataType.Name), pMarker.GetData(ALPClipMarkerDataType.Description),
                    pMarker.GetData(ALPClipMarkerDataType.In), pMarker.GetData(ALPClipMarkerDataType.Out),
                    pMarker.GetData(ALPClipMarkerDataType.Creator), pMarker.GetData(ALPClipMarkerDataType.Rating),
                    pMarker.GetData(ALPClipMarkerDataType.ParentId) });
                // The proxy path takes the form \\server\Proxy\asset, filled from the server and
                // asset parts of the first proxy association.
                Assert.Equal(@"\\srv\Proxy\asset", pMarker.GetData(ALPClipMarkerDataType.ProxyPath));

                // Index -1 is not out of range here. It gives the Common item, which has no marker
                // fields but carries the same proxy path.
                IALPClipMarker pCommon = pList.GetItem(-1);
                Assert.Equal(ALPClipMarkerNotificationType.Common, pCommon.GetData(ALPClipMarkerDataType.NotificationType));
                Assert.Null(pCommon.GetData(ALPClipMarkerDataType.Name));
                Assert.Equal(@"\\srv\Proxy\asset", pCommon.GetData(ALPClipMarkerDataType.ProxyPath));

                // The list keeps what it read: removing a marker from the served asset leaves the
                // count at 2 until Update reads the asset again. After that, the remaining marker
                // "Save" moves to index 0 and the count drops to 1.
                asset.Markers.RemoveAt(0);
                Assert.Equal(2, pList.count);
                pList.Update();
                Assert.Equal("Save", pList.GetItem(0).GetData(ALPClipMarkerDataType.Name));
                Assert.Equal(1, pList.count);

                // A URI is accepted as list packed data as well as a GUID. Text that is neither
                // gives null rather than throwing.
                IALPClipMarkerList pAgain = (IALPClipMarkerList)pFactory.GetDataFromPackedData(((IALPData)pList).packedData, ALPDataType.ClipMarkerList);
                Assert.Equal(1, pAgain.count);
                Assert.Null(pFactory.GetDataFromPackedData("not-a-guid", ALPDataType.ClipMarkerList));
            }
        }

        [Fact]
        public void MarkerIsFoundFromItsPackedData()
        {
            ServeAsset();
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                IALPData pData = pFactory.GetDataFromPackedData(s_guidMarker + "," + s_strUri, ALPDataType.ClipMarker);
                Assert.Equal("Goal", ((IALPClipMarker)pData).GetData(ALPClipMarkerDataType.Name));
                IALPClipMarker pAgain = (IALPClipMarker)pFactory.GetDataFromPackedData(pData.packedData, ALPDataType.ClipMarker);
                Assert.Equal(s_guidMarker.ToString(), pAgain.GetData(ALPClipMarkerDataType.Id));

                // An empty marker part before the comma selects the Common item of that asset.
                IALPClipMarker pCommon = (IALPClipMarker)pFactory.GetDataFromPackedData("," + s_strUri, ALPDataType.ClipMarker);
                Assert.Equal(ALPClipMarkerNotificationType.Common, pCommon.GetData(ALPClipMarkerDataType.NotificationType));
                Assert.Equal(@"\\srv\Proxy\asset", pCommon.GetData(ALPClipMarkerDataType.ProxyPath));

                // A marker part that is not a GUID gives null, and so does a GUID that is not
                // among the asset's markers.
                Assert.Null(pFactory.GetDataFromPackedData("not-a-guid," + s_strUri, ALPDataType.ClipMarker));
                Assert.Null(pFactory.GetDataFromPackedData(Guid.NewGuid() + "," + s_strUri, ALPDataType.ClipMarker));
            }
        }

        [Fact]
        public void EventIsRebuiltFromItsPackedText()
        {
            DateTime when = new DateTime(2026, 12, 1, 10, 30, 0, DateTimeKind.Utc);
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                // Event packed text is the notification type number, marker id, parent id and the
                // DateTime.ToBinary value, separated by commas. Here 2 reads as Modified, and the
                // same text comes back unchanged as packedData.
                string strPacked = "2,m1,p1," + when.ToBinary();
                IALPData pData = pFactory.GetDataFromPackedData(strPacked, ALPDataType.ClipMarkerEvent);
                Assert.Equal(strPacked, pData.packedData);
                IALPClipMarker pEvent = (IALPClipMarker)pData;
                Assert.Equal(new object[] { ALPClipMarkerNotificationType.Modified, "m1", "p1", when }, new[] {
                    pEvent.GetData(ALPClipMarkerDataType.NotificationType), pEvent.GetData(ALPClipMarkerDataType.Id),
                    pEvent.GetData(ALPClipMarkerDataType.ParentId), pEvent.GetData(ALPClipMarkerDataType.Modified) });

                // Trailing fields may be left off: "3,m2" gives Deleted with a null parent and a
                // time of DateTime.FromBinary(0).
                pEvent = (IALPClipMarker)pFactory.GetDataFromPackedData("3,m2", ALPDataType.ClipMarkerEvent);
                Assert.Equal(new object[] { ALPClipMarkerNotificationType.Deleted, "m2", null, DateTime.FromBinary(0) }, new[] {
                    pEvent.GetData(ALPClipMarkerDataType.NotificationType), pEvent.GetData(ALPClipMarkerDataType.Id),
                    pEvent.GetData(ALPClipMarkerDataType.ParentId), pEvent.GetData(ALPClipMarkerDataType.Created) });
                // A type part that is not a number gives null.
                Assert.Null(pFactory.GetDataFromPackedData("x,m3", ALPDataType.ClipMarkerEvent));
            }
        }

        [Fact]
        public void WatcherTurnsMetadataChangesIntoEvents()
        {
            StandInCore.Changes.Add(new Change { ChangeType = ChangeType.Metadata, ChangeSubtype = ChangeSubtype.Add, ItemId = "before" });
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                IALPClipMarkerList pWatcher = (IALPClipMarkerList)pFactory.GetDataFromPackedData("", ALPDataType.ClipMarkerWatcher);
                try
                {
                    ChangeSubtype[] pSubtypes = { ChangeSubtype.Add, ChangeSubtype.Insert, ChangeSubtype.Update, ChangeSubtype.Associated,
                        ChangeSubtype.Dissociated, ChangeSubtype.Error, ChangeSubtype.Remove, ChangeSubtype.Delete, ChangeSubtype.Any };
                    foreach (ChangeSubtype subtype in pSubtypes)
                        StandInCore.Changes.Add(new Change { ChangeType = ChangeType.Metadata, ChangeSubtype = subtype, ItemId = subtype.ToString() });
                    StandInCore.Changes.Add(new Change { ChangeType = ChangeType.Asset, ChangeSubtype = ChangeSubtype.Add, ItemId = "asset" });
                    // Changes[1] is the Add change, since index 0 holds "before", and a ParentID
                    // given as a URI yields only its id part, "p1". Changes[3] is the Update
                    // change, and its lower-case "parentid" key is still read, giving item 2 the
                    // parent "p2".
                    StandInCore.Changes[1].Properties["ParentID"] = new URI(s_strDomain, "Metadata", "", "p1", s_regtypeMetadata).ToString();
                    StandInCore.Changes[3].Properties["parentid"] = "p2";

                    pWatcher.Update();
                    Assert.Equal(pSubtypes.Length, pWatcher.count);
                    ALPClipMarkerNotificationType[] pTypes = new ALPClipMarkerNotificationType[pSubtypes.Length];
                    for (int n = 0; n < pTypes.Length; n++)
                    {
                        pTypes[n] = (ALPClipMarkerNotificationType)pWatcher.GetItem(n).GetData(ALPClipMarkerDataType.NotificationType);
                        Assert.Equal(pSubtypes[n].ToString(), pWatcher.GetItem(n).GetData(ALPClipMarkerDataType.Id));
                    }
                    // Add and Insert read as Added; Update, Associated, Dissociated and Error read
                    // as Modified; Remove and Delete read as Deleted; Any reads as Unknown.
                    Assert.Equal(new[] { ALPClipMarkerNotificationType.Added, ALPClipMarkerNotificationType.Added,
                        ALPClipMarkerNotificationType.Modified, ALPClipMarkerNotificationType.Modified, ALPClipMarkerNotificationType.Modified,
                        ALPClipMarkerNotificationType.Modified, ALPClipMarkerNotificationType.Deleted, ALPClipMarkerNotificationType.Deleted,
                        ALPClipMarkerNotificationType.Unknown }, pTypes);
                    Assert.Equal("p1", pWatcher.GetItem(0).GetData(ALPClipMarkerDataType.ParentId));
                    Assert.Equal("p2", pWatcher.GetItem(2).GetData(ALPClipMarkerDataType.ParentId));

                    // Changes already delivered are not delivered again, so a second Update with
                    // nothing new leaves the list empty.
                    pWatcher.Update();
                    Assert.Equal(0, pWatcher.count);
                }
                finally
                {
                    ((IALPCleanupObject)pWatcher).Cleanup();
                }
                Assert.Empty(StandInCore.Subscriptions);
            }
        }

        [Fact]
        public void AWatcherThatCannotSubscribeIsFinalizedQuietly()
        {
            // The factory watches the core alone: this watches a host that is not there, then
            // finalizes what the failed constructor left, as the GC would.
            Type type = typeof(ALPEdiusShareFactory).Assembly.GetType("ALPEdiusShareServer.ALPClipMarkerWatcherImpl");
            // GetUninitializedObject makes the instance without running a constructor, so
            // ctor.Invoke runs the constructor on that very object. When it throws for "other01",
            // the half-built object is still held here.
            object objWatcher = FormatterServices.GetUninitializedObject(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(string), typeof(object) }, null);
            // Reflection wraps the constructor's exception in TargetInvocationException. The inner
            // one is the EndpointNotFoundException expected for a host other than the core's.
            Exception e = Assert.Throws<TargetInvocationException>(() => ctor.Invoke(objWatcher, new object[] { "other01", new object() }));
            Assert.IsType<EndpointNotFoundException>(e.InnerException);
            // The test passes only if the finalizer returns without throwing on what the failed
            // constructor left.
            type.GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(objWatcher, null);
        }
    }
}
