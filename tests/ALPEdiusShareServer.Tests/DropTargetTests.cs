/*
 * Tests the drop target against data laid out as a drop delivers it: a 16-byte GUID header
 * followed by a BinaryFormatter stream, copied into unmanaged memory. Items in the payload pair a
 * factory's Id with text. The tests check which data types the target answers for and which items
 * it enumerates. They also check that mixed items, a foreign header, or a payload of another type
 * are refused. Each test frees its HGLOBAL in a finally block, since memory from AllocHGlobal is
 * not collected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Atlas.Framework.Controls;
using Atlas.Framework.Plugins.ALPlugin;
using Atlas.Framework.Plugins.ServicesDataModel;
using Atlas.Service.Contracts;
using Aurora.SDB;
using StandIns;
using Xunit;

namespace ALPEdiusShareServer.Tests
{
    public class DropTargetTests : StandInTest
    {
        private static readonly Guid s_guidDrop = new Guid("fd9ea796-3b13-4370-a679-56106bb288fb");
        /// <summary>
        /// Items keyed by this Id are read as assets, while items keyed by an ALPluginFactory Id
        /// are read as SDB placeholder ids.
        /// </summary>
        private static readonly Guid s_guidAsset = new ServicesAssetFactory().Id;

        //
        // Does as the host does: the GUID, then the serialized ClipboardHelper, in an HGLOBAL.
        //
        private static IntPtr Drop(Guid guidHeader, params KeyValuePair<Guid, string>[] pItems)
        {
            ClipboardHelper helper = new ClipboardHelper();
            helper.Ids.AddRange(pItems);
            return Drop(guidHeader, helper);
        }

        /// <summary>
        /// Writes the GUID's 16 bytes first and serializes after them, so the payload starts at
        /// offset 16. The caller owns the returned memory and must free it with
        /// Marshal.FreeHGlobal.
        /// </summary>
        private static IntPtr Drop(Guid guidHeader, object objPayload)
        {
            MemoryStream mem = new MemoryStream();
            mem.Write(guidHeader.ToByteArray(), 0, 16);
            new BinaryFormatter().Serialize(mem, objPayload);
            byte[] pBytes = mem.ToArray();
            IntPtr hglobal = Marshal.AllocHGlobal(pBytes.Length);
            Marshal.Copy(pBytes, 0, hglobal, pBytes.Length);
            return hglobal;
        }

        //
        // A payload of another type, which records whether a drop brought it back to life.
        //
        [Serializable]
        public class ForeignPayload
        {
            public static bool s_bDeserialized;

            [OnDeserialized]
            private void Deserialized(StreamingContext context)
            {
                s_bDeserialized = true;
            }
        }

        /// <summary>
        /// Serves an asset whose K2Uri property is what IK2Asset.uri later reports. It returns the
        /// item text "Asset|" followed by the asset's Metadata URI.
        /// </summary>
        private static KeyValuePair<Guid, string> HeldAsset(string strAssetId)
        {
            URI uri = new URI(s_strDomain, "Metadata", "", strAssetId, new RegisteredType("metadata", "MediaFrame"));
            Asset asset = new Asset();
            asset.Properties["K2Uri"] = "edl/cmf//k2a/default/" + strAssetId;
            asset.Properties["LocationName"] = "k2a";
            StandInCore.Assets[uri.ToString()] = asset;
            return new KeyValuePair<Guid, string>(s_guidAsset, "Asset|" + uri);
        }

        private static List<IALPData> Items(IEnumData pEnum)
        {
            List<IALPData> items = new List<IALPData>();
            while (pEnum.MoveNext())
                items.Add(pEnum.GetCurrent());
            return items;
        }

        [Fact]
        public void DroppedK2AssetsAreEnumerated()
        {
            IntPtr hglobal = Drop(s_guidDrop, HeldAsset("a1"), HeldAsset("a2"));
            try
            {
                using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
                {
                    IALPEdiusDropTarget2 pTarget = (IALPEdiusDropTarget2)pFactory.CreateDropTarget();
                    // Two K2 assets in one drop are enumerated in drop order, each reporting its
                    // K2Uri.
                    Assert.True(pTarget.QueryGetData2(hglobal, ALPDataType.K2Asset));
                    List<IALPData> items = Items(pTarget.GetData2(hglobal, ALPDataType.K2Asset));
                    Assert.Equal(new[] { "edl/cmf//k2a/default/a1", "edl/cmf//k2a/default/a2" },
                        items.ConvertAll(x => ((IK2Asset)x).uri));
                    Assert.Equal("IMediaObjectIdList", pTarget.GetFormatName(ALPDataType.K2Asset));

                    // Feeding an enumerated item's packed data back in gives an enumeration of
                    // exactly that one asset.
                    List<IALPData> single = Items(pTarget.GetDataFromPackedData2(items[1].packedData, ALPDataType.K2Asset));
                    Assert.Equal("edl/cmf//k2a/default/a2", ((IK2Asset)Assert.Single(single)).uri);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(hglobal);
            }
        }

        [Fact]
        public void DroppedSDBItemIsEnumerated()
        {
            StandInCore.Placeholders["ph1"] = new SDBPlaceholder { Id = "ph1", Title = "News" };
            ServePlayout("sdb01");
            IntPtr hglobal = Drop(s_guidDrop, new KeyValuePair<Guid, string>(new ALPluginFactory().Id, "ph1"));
            try
            {
                using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
                {
                    IALPEdiusDropTarget2 pTarget = (IALPEdiusDropTarget2)pFactory.CreateDropTarget();
                    Assert.True(pTarget.QueryGetData2(hglobal, ALPDataType.SDB));
                    // A drop holding only SDB items answers for SDB but not for K2Asset.
                    Assert.False(pTarget.QueryGetData2(hglobal, ALPDataType.K2Asset));
                    Assert.Equal("News", ((ISDBData)Assert.Single(Items(pTarget.GetData2(hglobal, ALPDataType.SDB)))).Title);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(hglobal);
            }
        }

        [Fact]
        public void MixedDropsAndForeignHeadersAreRefused()
        {
            // Mixing an asset and an SDB item in one drop makes the target refuse both the query
            // and the data for K2Asset.
            IntPtr hglobalMixed = Drop(s_guidDrop, HeldAsset("a1"), new KeyValuePair<Guid, string>(new ALPluginFactory().Id, "ph1"));
            IntPtr hglobalForeign = Drop(Guid.NewGuid(), HeldAsset("a1"));
            IntPtr hglobalOther = Drop(s_guidDrop, new ForeignPayload());
            ForeignPayload.s_bDeserialized = false;
            try
            {
                using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
                {
                    IALPEdiusDropTarget2 pTarget = (IALPEdiusDropTarget2)pFactory.CreateDropTarget();
                    Assert.False(pTarget.QueryGetData2(hglobalMixed, ALPDataType.K2Asset));
                    Assert.Null(pTarget.GetData2(hglobalMixed, ALPDataType.K2Asset));
                    Assert.False(pTarget.QueryGetData2(hglobalForeign, ALPDataType.K2Asset));
                    Assert.Null(pTarget.GetData2(hglobalForeign, ALPDataType.K2Asset));
                    Assert.False(pTarget.QueryGetData2(hglobalOther, ALPDataType.K2Asset));
                    // The flag stays false, which shows the payload of another type was refused
                    // without being deserialized.
                    Assert.False(ForeignPayload.s_bDeserialized);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(hglobalMixed);
                Marshal.FreeHGlobal(hglobalForeign);
                Marshal.FreeHGlobal(hglobalOther);
            }
        }
    }
}
