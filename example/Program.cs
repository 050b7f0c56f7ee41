/*
 * Runs the library's factory end to end against StandInCore. ServeCore first fills StandInCore
 * with a core, playout settings, an MDI on one SAN with two bridges, and the video/audio and
 * editor settings. Main then asks a single ALPEdiusShareFactory for target locations, a drop of
 * two assets, the format and the editor settings, and prints each answer. Drop both adds the
 * assets to StandInCore and builds the HGLOBAL that the drop target reads, and Main frees that
 * memory once the assets are read. StandInCore.Clear runs last, after the factory has been
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using ALPEdiusShareServer;
using Atlas.Framework.Controls;
using Atlas.Framework.Plugins.ServicesDataModel;
using Atlas.Service.Contracts;
using Atlas.SoftwareConfiguration.Services.Contracts;
using StandIns;

namespace Example
{
    //
    // Does the editor's part: fills the stand-in server, then calls the library as the editor does.
    //
    static class Program
    {
        static void Main()
        {
            // This must run before the factory is used, because the services the library calls
            // answer from what ServeCore puts in StandInCore.
            ServeCore();
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                IEnumData pLocations = pFactory.GetTargetLocations();
                while (pLocations.MoveNext())
                {
                    // Each item is cast to IALPLocation, so an item of any other type would throw
                    // InvalidCastException here.
                    IALPLocation pLocation = (IALPLocation)pLocations.GetCurrent();
                    Console.WriteLine("location: host {0}, ftp {1}, drive {2}, bin {3}",
                        pLocation.hostName, pLocation.ftpName, pLocation.driveName, pLocation.binName);
                }

                // The block is allocated before the try, so the finally below frees it even if
                // creating or querying the drop target throws; from here on Main owns it.
                IntPtr hglobal = Drop("clip01", "clip02");
                try
                {
                    IALPEdiusDropTarget2 pTarget = (IALPEdiusDropTarget2)pFactory.CreateDropTarget();
                    Console.WriteLine("drop of K2 assets accepted: {0}", pTarget.QueryGetData2(hglobal, ALPDataType.K2Asset));
                    // This reads the same block that QueryGetData2 was given, so both calls see
                    // identical bytes.
                    IEnumData pAssets = pTarget.GetData2(hglobal, ALPDataType.K2Asset);
                    while (pAssets.MoveNext())
                    {
                        // Each item must be an IK2Asset, or the cast throws InvalidCastException.
                        IK2Asset pAsset = (IK2Asset)pAssets.GetCurrent();
                        Console.WriteLine("asset: host {0}, secondary host {1}, uri {2}", pAsset.host, pAsset.secondaryHost, pAsset.uri);
                    }
                }
                finally
                {
                    // This pairs with the AllocHGlobal in Drop, and the block must not be read
                    // after this line.
                    Marshal.FreeHGlobal(hglobal);
                }

                IALPFormat pFormat = (IALPFormat)pFactory.GetDataFromPackedData("", ALPDataType.Format);
                Console.WriteLine("format: {0}, {1}", pFormat.videoFormat, pFormat.videoResolution);
                Console.WriteLine("editor: project location {0}, start {1}, tracks {2} video, {3} audio, {4} title, XRE {5}:{6}",
                    pFactory.GetDefaultProjectLocation(), pFactory.GetStartTimecode(), pFactory.GetVideoTracks(),
                    pFactory.GetAudioTracks(), pFactory.GetTitleTracks(), pFactory.GetXREServerName(), pFactory.GetXREServerPort());

                string strEncoded = pFactory.EncodeSTRATUSLoginPassword("s3cret");
                // This prints True only when decoding gives back exactly the string that was
                // encoded; the encoded form itself is never printed.
                Console.WriteLine("password came back: {0}", "s3cret" == pFactory.DecodeSTRATUSLoginPassword(strEncoded));
            }
            // This runs after the using block has disposed the factory, so StandInCore is emptied
            // only once no call on the factory remains.
            StandInCore.Clear();
        }

        //
        // A core, its playout settings, an MDI on a SAN with two bridges, two assets, the
        // video/audio and editor settings.
        //
        static void ServeCore()
        {
            // core01 is also the host that ServicesAssetFactory.CreateObject connects to for each
            // dropped asset.
            StandInCore.CoreData = new MediaFrameCoreData { CoreHostname = "core01", Domain = "newsroom" };
            // play2 is given no FTPHost, so that property stays null, while play1 carries
            // play1-ftp.
            StandInCore.PlayoutSettings = new PlayoutConfigData
            {
                PlayoutClients = new List<ClientData> { new ClientData { Name = "play1", FTPHost = "play1-ftp" }, new ClientData { Name = "play2" } },
                MediaDirectory = "News", DatabaseServer = "sdb01", XMOSServer = "xmos01"
            };
            SummitMDIConfigurationData mdis = new SummitMDIConfigurationData();
            // MdiName MDI1 matches the association device that Drop gives each asset, and SanName
            // san1 matches the K2SAN name set below.
            mdis.ConfiguredMDIs.Add(new SummitMDIDataObjectItem { MdiName = "MDI1", PhysicalClient = "k2-client", SanName = "san1" });
            StandInCore.SummitMDIs = new SummitMDIConfigurationDataList { mdis };
            // SANUniqueId is a new Guid on each run, so the device list below is keyed by that
            // same value rather than by a fixed id.
            K2SAN san = new K2SAN { Name = "san1", SANUniqueId = Guid.NewGuid() };
            StandInCore.SANs = new K2SANList { san };
            // GetSANDevices gives an empty list for any other id. The primary bridge k2-a is
            // listed second, so list order and the IsPrimary flag point at different devices.
            StandInCore.SANDevices[san.SANUniqueId] = new K2SANDeviceList { Bridge("k2-b", false), Bridge("k2-a", true) };
            StandInCore.VidAudioSettings = new VidAudioSettingConfigurationData
            {
                VideoFormat = GeneralConfigEnum.EVideoFormat._1080i, VideoResolution = GeneralConfigEnum.EVidResolution._1920x1080
            };
            StandInCore.EditorSettings = new EdiusData
            {
                ProjectLocation = @"D:\Projects", StartTimecode = "01:00:00:00", VideoTracks = 2, AudioTracks = 4,
                TitleTracks = 1, ConformServer = "xre01", PortNumber = 8080
            };
        }

        /// <summary>
        /// Builds a SAN-type device with an SWR role and an iSCSI bridge configuration, so the
        /// bridge setting in DeviceConfig is never null for these devices; bPrimary only sets
        /// IsPrimary.
        /// </summary>
        static K2SANDevice Bridge(string strName, bool bPrimary)
        {
            K2SANDevice device = new K2SANDevice { Name = strName, K2DeviceTypeProperty = K2SANDeviceType.SAN };
            device.SoftwareRoles.Add(new K2SANConfigSoftwareRole { K2SoftwareRoleTypeProperty = K2SANRoleType.SWR });
            device.DeviceConfig.K2iSCSIBridgeConfigurationProperty = new K2iSCSIBridgeConfiguration { IsPrimary = bPrimary };
            return device;
        }

        //
        // Holds an asset per id, each with a summit association to MDI1, and drops them as the editor
        // does: an HGLOBAL with the drop GUID and the serialized ClipboardHelper.
        //
        static IntPtr Drop(params string[] pstrAssetIds)
        {
            ClipboardHelper helper = new ClipboardHelper();
            foreach (string strAssetId in pstrAssetIds)
            {
                // With this URI, clip01 gives the text
                // newsroom,Metadata,,clip01,metadata/MediaFrame; the empty location leaves two
                // commas side by side, and Split keeps that empty part when the text is parsed
                // back.
                URI uri = new URI("newsroom", "Metadata", "", strAssetId, new RegisteredType("metadata", "MediaFrame"));
                Asset asset = new Asset();
                asset.Associations.Add(new Association("newsroom", "MDI1", "default", strAssetId, AtlasRegisteredType.SummitAssetRegisteredType));
                // The asset is keyed by the URI text, which ServicesAssetFactory compares after
                // parsing the packed id back, so its lookup finds this asset.
                StandInCore.Assets[uri.ToString()] = asset;
                // The packed data is Asset| followed by the URI text, for example
                // Asset|newsroom,Metadata,,clip01,metadata/MediaFrame, and it is paired with the
                // asset factory's type id; ServicesMediaObjectId splits it at the first bar.
                helper.Ids.Add(new KeyValuePair<Guid, string>(new ServicesAssetFactory().Id, "Asset|" + uri));
            }
            MemoryStream mem = new MemoryStream();
            // The 16 GUID bytes come first, so the serialized helper starts at offset 16 of the
            // block.
            mem.Write(new Guid("fd9ea796-3b13-4370-a679-56106bb288fb").ToByteArray(), 0, 16);
            new BinaryFormatter().Serialize(mem, helper);
            byte[] pBytes = mem.ToArray();
            // For two ids the block holds 16 bytes plus the serializer's output. AllocHGlobal does
            // not zero memory, but the Copy below fills every byte of it.
            IntPtr hglobal = Marshal.AllocHGlobal(pBytes.Length);
            Marshal.Copy(pBytes, 0, hglobal, pBytes.Length);
            // The caller owns the block and must free it with Marshal.FreeHGlobal.
            return hglobal;
        }
    }
}
