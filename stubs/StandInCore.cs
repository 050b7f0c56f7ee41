// Stand-in: the media servers (core, asset, subscription, resource, configuration and story
// database services) that the library reaches. Tests and the example fill these fields before
// they create ALPEdiusShareFactory, and call Clear after.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Atlas.Service.Contracts;
using Atlas.SoftwareConfiguration.Services.Contracts;
using Aurora.SDB;

namespace StandIns
{
    public static class StandInCore
    {
        public static MediaFrameCoreData CoreData;
        public static SummitMDIConfigurationDataList SummitMDIs;
        public static K2SANList SANs;
        public static Dictionary<Guid, K2SANDeviceList> SANDevices = new Dictionary<Guid, K2SANDeviceList>();
        public static VidAudioSettingConfigurationData VidAudioSettings;
        // Null means the playout service has no settings.
        public static PlayoutConfigData PlayoutSettings;
        public static EdiusData EditorSettings;
        public static K2RemoteStorageDataList RemoteStorage;
        public static List<SystemResource> Resources = new List<SystemResource>();
        // By URI text.
        public static Dictionary<string, Asset> Assets = new Dictionary<string, Asset>();
        public static ChangeList Changes = new ChangeList();
        public static List<Provider> Providers = new List<Provider>();
        // By Id.
        public static Dictionary<string, SDBPlaceholder> Placeholders = new Dictionary<string, SDBPlaceholder>();
        // The subscriptions that the subscription service holds, by token.
        public static Dictionary<Guid, Subscription> Subscriptions = new Dictionary<Guid, Subscription>();

        public static void Clear()
        {
            CoreData = null;
            SummitMDIs = null;
            SANs = null;
            SANDevices.Clear();
            VidAudioSettings = null;
            PlayoutSettings = null;
            EditorSettings = null;
            RemoteStorage = null;
            Resources.Clear();
            Assets.Clear();
            Changes.Clear();
            Providers.Clear();
            Placeholders.Clear();
            Subscriptions.Clear();
        }

        // A server reached by name answers only to the core's host name.
        internal static void CheckHost(string strHost)
        {
            if (null == CoreData || 0 != string.Compare(strHost, CoreData.CoreHostname, StringComparison.OrdinalIgnoreCase))
                throw new EndpointNotFoundException("No server at " + strHost);
        }

        // A service whose data the core does not hold is not there.
        internal static T Served<T>(T data) where T : class
        {
            if (null == data)
                throw new EndpointNotFoundException("The service is not there");
            return data;
        }

        internal static Asset GetAsset(URI uri)
        {
            Asset asset;
            if (null == uri || !Assets.TryGetValue(uri.ToString(), out asset))
                throw new AtlasServiceException("No asset " + uri);
            return asset;
        }
    }
}
