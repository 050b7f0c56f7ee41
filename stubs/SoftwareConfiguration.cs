// Stand-in: the software configuration services (core, MDI, SAN, remote storage, playout,
// video/audio and editor settings) and their data contracts, served from StandInCore.
using System;
using System.Collections.Generic;
using Atlas.SoftwareConfiguration.Services.Contracts;
using StandIns;

namespace Atlas.SoftwareConfiguration.Services.Contracts
{
    public class MediaFrameCoreData
    {
        public string CoreHostname { get; set; }
        public string Domain { get; set; }
    }

    public class SummitMDIDataObjectItem
    {
        public string MdiName { get; set; }
        public string PhysicalClient { get; set; }
        public string SanName { get; set; }
    }

    public class SummitMDIConfigurationData
    {
        public List<SummitMDIDataObjectItem> ConfiguredMDIs = new List<SummitMDIDataObjectItem>();
    }

    public class SummitMDIConfigurationDataList : List<SummitMDIConfigurationData> { }

    public class K2SAN
    {
        public string Name { get; set; }
        public Guid SANUniqueId { get; set; }
    }

    public class K2SANList : List<K2SAN> { }

    public enum K2SANDeviceType { SAN, iSCSIBridge }

    public enum K2SANRoleType { SWR, FTPProbeMaster }

    public class K2SANConfigSoftwareRole
    {
        public K2SANRoleType K2SoftwareRoleTypeProperty { get; set; }
    }

    public class K2iSCSIBridgeConfiguration
    {
        public bool IsPrimary { get; set; }
    }

    public class K2SANDeviceConfig
    {
        // Null where the device has no iSCSI bridge configuration.
        public K2iSCSIBridgeConfiguration K2iSCSIBridgeConfigurationProperty { get; set; }
    }

    public class K2SANDevice
    {
        public string Name { get; set; }
        public K2SANDeviceType K2DeviceTypeProperty { get; set; }
        public List<K2SANConfigSoftwareRole> SoftwareRoles = new List<K2SANConfigSoftwareRole>();
        public K2SANDeviceConfig DeviceConfig = new K2SANDeviceConfig();
    }

    public class K2SANDeviceList : List<K2SANDevice> { }

    public class K2TransferTarget
    {
        public string ServerName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class K2RemoteStorageData
    {
        public string PhysicalClient { get; set; }
        public K2TransferTarget TransferTarget { get; set; }
    }

    public class K2RemoteStorageDataList : List<K2RemoteStorageData> { }

    public class ClientData
    {
        public string Name { get; set; }
        public string FTPHost { get; set; }
    }

    public class PlayoutConfigData
    {
        public List<ClientData> PlayoutClients { get; set; }
        public string MediaDirectory { get; set; }
        public string DatabaseServer { get; set; }
        public string DatabasePorts { get; set; }
        public string BackupDatabaseServer { get; set; }
        public string BackupDatabasePorts { get; set; }
        public string XMOSServer { get; set; }
        public string XMOSPorts { get; set; }
    }

    public static class GeneralConfigEnum
    {
        public enum EAudioFormat { PCM_16bits, PCM_24bits }
        public enum EChromaFormat { _4_2_0, _4_1_1, _4_2_2 }
        public enum ECompressionFormat { MPEG2, IMX30, IMX40, IMX50, DVCPRO, DVCPro50, DVCProHD, AVCIntra50, AVCIntra100, AVCHD, DVCam }
        public enum EDigitalRefLvl { _20dBFS, _18dBFS, _16dBFS }
        public enum EGopStructure { LongGOP, IFrame }
        public enum EReferenceStandard { PAL, NTSC }
        public enum EVideoAspects { FourThree, SixteenNine }
        public enum EVideoFormat { _480i, _576i, _720p, _1080i }
        public enum EVidResolution { _720x480, _720x512, _720x576, _720x608, _960x720, _1280x720, _1280x1080, _1440x1080, _1920x1080 }
    }

    public class VidAudioSettingConfigurationData
    {
        public GeneralConfigEnum.EAudioFormat AudioFormat { get; set; }
        public int BitRate { get; set; }
        public GeneralConfigEnum.EChromaFormat ChromaFormat { get; set; }
        public GeneralConfigEnum.ECompressionFormat CompressionFormat { get; set; }
        public GeneralConfigEnum.EDigitalRefLvl DigitalRefLvl { get; set; }
        public GeneralConfigEnum.EGopStructure GopStructure { get; set; }
        public GeneralConfigEnum.EReferenceStandard ReferenceStandard { get; set; }
        public GeneralConfigEnum.EVideoAspects VideoAspects { get; set; }
        public GeneralConfigEnum.EVideoFormat VideoFormat { get; set; }
        public GeneralConfigEnum.EVidResolution VideoResolution { get; set; }
    }

    public class EdiusData
    {
        public string ProjectLocation { get; set; }
        public string StartTimecode { get; set; }
        public int VideoTracks { get; set; }
        public int AudioTracks { get; set; }
        public int TitleTracks { get; set; }
        public int OverscanSize { get; set; }
        public string ConformServer { get; set; }
        public int PortNumber { get; set; }
    }
}

namespace Atlas.SoftwareConfiguration.Services.BasecampDataStoreService
{
    public interface IBasecampDataStoreServiceAgent
    {
        MediaFrameCoreData RetrieveBasecampCoreData();
        SummitMDIConfigurationDataList RetrieveSummitMDIData();
    }

    public class BasecampDataStoreServiceAgent : IBasecampDataStoreServiceAgent
    {
        public MediaFrameCoreData RetrieveBasecampCoreData() { return StandInCore.Served(StandInCore.CoreData); }
        public SummitMDIConfigurationDataList RetrieveSummitMDIData() { return StandInCore.Served(StandInCore.SummitMDIs); }
    }
}

namespace Atlas.SoftwareConfiguration.Services.GeneralDataStoreService
{
    public class GeneralDataStoreServiceAgent
    {
        public GeneralDataStoreServiceAgent() { }
        public GeneralDataStoreServiceAgent(string strHost) { StandInCore.CheckHost(strHost); }
        public VidAudioSettingConfigurationData RetrieveVidAudioSettingData() { return StandInCore.Served(StandInCore.VidAudioSettings); }
    }
}

namespace Atlas.SoftwareConfiguration.Services.K2ConfigService
{
    public interface IK2ConfigServiceAgent
    {
        K2SANList GetAllSANs();
        K2SANDeviceList GetSANDevices(Guid sanUniqueId);
    }

    public class K2ConfigServiceAgent : IK2ConfigServiceAgent
    {
        public K2SANList GetAllSANs() { return StandInCore.Served(StandInCore.SANs); }

        public K2SANDeviceList GetSANDevices(Guid sanUniqueId)
        {
            K2SANDeviceList devices;
            return StandInCore.SANDevices.TryGetValue(sanUniqueId, out devices) ? devices : new K2SANDeviceList();
        }
    }
}

namespace Atlas.SoftwareConfiguration.Services.K2RemoteStorageServices
{
    public class K2RemoteStorageConfigServiceAgent
    {
        public K2RemoteStorageConfigServiceAgent(string strHost) { StandInCore.CheckHost(strHost); }
        public K2RemoteStorageDataList RetrieveK2RemoteStorageConfiguration() { return StandInCore.Served(StandInCore.RemoteStorage); }
    }
}

namespace Atlas.SoftwareConfiguration.Services.PlayoutDataStoreService
{
    public interface IPlayoutDataStoreServiceAgent
    {
        PlayoutConfigData RetrievePlayoutSettingData();
    }

    public class PlayoutDataStoreServiceAgent : IPlayoutDataStoreServiceAgent
    {
        // Null where the service has no settings.
        public PlayoutConfigData RetrievePlayoutSettingData() { return StandInCore.PlayoutSettings; }
    }
}

namespace EdiusConfigServiceProxy
{
    public class EdiusConfigServiceAgent
    {
        public EdiusData RetrieveEdiusConfigData() { return StandInCore.Served(StandInCore.EditorSettings); }
    }
}
