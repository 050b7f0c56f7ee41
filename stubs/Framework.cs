// Stand-in: the media framework that the library builds on (connections, well-known properties,
// primitives, the services data model, the plug-in factories and the clipboard helper).
using System;
using System.Collections.Generic;
using Atlas.Framework.Model;
using Atlas.Framework.Primitives;
using Atlas.Service.Contracts;
using Atlas.Service.Sal;
using StandIns;

namespace Atlas.Infrastructure.Common.Primitives
{
    public enum ConnectionType { AssetSAL }
}

namespace Atlas.Framework.Model
{
    public enum MediaObjectState { Uninitialized, Initialized }

    // A connection to the services of one host; null where the host is not the core's.
    public class SalManager
    {
        private SalManager(string strHost)
        {
            Hostname = strHost;
            ServiceState = MediaObjectState.Initialized;
            AssetService = new AssetSal(strHost, 80, true);
            FoundationService = new FoundationSal();
        }

        public string Hostname { get; private set; }
        public MediaObjectState ServiceState { get; private set; }
        public AssetSal AssetService { get; private set; }
        public FoundationSal FoundationService { get; private set; }

        public static SalManager GetConnection(string strHost, bool bSecure)
        {
            try
            {
                return new SalManager(strHost);
            }
            catch (System.ServiceModel.EndpointNotFoundException)
            {
                return null;
            }
        }

        public static SalManager GetConnection(string strHost, string strUser,
            Atlas.Infrastructure.Common.Primitives.ConnectionType type, bool bSecure)
        {
            return GetConnection(strHost, bSecure);
        }
    }
}

namespace Atlas.Framework.Core.Definitions
{
    public class PropertyDefinition
    {
        public PropertyDefinition(string strName) { PropertyName = strName; }
        public string PropertyName { get; private set; }
    }

    public static class WellKnownProperties
    {
        public static readonly PropertyDefinition Name = new PropertyDefinition("Name");
        public static readonly PropertyDefinition TypeDescription = new PropertyDefinition("TypeDescription");
        public static readonly PropertyDefinition Duration = new PropertyDefinition("Duration");
        public static readonly PropertyDefinition MarkIn = new PropertyDefinition("MarkIn");
        public static readonly PropertyDefinition MarkOut = new PropertyDefinition("MarkOut");
        public static readonly PropertyDefinition Path = new PropertyDefinition("Path");
        public static readonly PropertyDefinition Format = new PropertyDefinition("Format");
    }
}

namespace Atlas.Framework.Primitives
{
    public class ConstrainedText
    {
        private readonly string m_strText;
        public ConstrainedText(string strText) { m_strText = strText; }
        public override string ToString() { return m_strText; }
    }

    public class Timecode
    {
        private readonly int m_nHours, m_nMinutes, m_nSeconds, m_nFrames;
        public Timecode(int nHours, int nMinutes, int nSeconds, int nFrames)
        {
            m_nHours = nHours;
            m_nMinutes = nMinutes;
            m_nSeconds = nSeconds;
            m_nFrames = nFrames;
        }
        public override string ToString()
        {
            return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", m_nHours, m_nMinutes, m_nSeconds, m_nFrames);
        }
    }

    public class VideoFormat
    {
        public VideoFormat(double dFrameRate) { FrameRate = dFrameRate; }
        public double FrameRate { get; private set; }
    }

    public class Format
    {
        public Format(VideoFormat videoFormat) { VideoFormat = videoFormat; }
        public VideoFormat VideoFormat { get; private set; }
    }
}

namespace Atlas.Framework.Plugins.ServicesDataModel
{
    // Packed media object id, as text "ItemType|URI text".
    public class ServicesMediaObjectId
    {
        public ServicesMediaObjectId(string strText)
        {
            int nBar = null == strText ? -1 : strText.IndexOf('|');
            if (0 > nBar)
                throw new FormatException("Not a media object id: " + strText);
            ItemType = strText.Substring(0, nBar);
            ItemId = URI.Parse(strText.Substring(nBar + 1));
        }

        public string ItemType { get; private set; }
        public URI ItemId { get; private set; }
    }

    public class ServicesAsset
    {
        private readonly Asset m_asset;

        public ServicesAsset(SalManager connection, object parent, Asset asset)
        {
            Connection = connection;
            m_asset = asset;
        }

        public SalManager Connection { get; private set; }
        public string K2Uri { get { return Property("K2Uri"); } }
        public string Edl { get { return Property("Edl"); } }
        public string LocationName { get { return Property("LocationName"); } }
        public IEnumerable<URI> AssociatedURIs { get { return m_asset.Associations; } }

        public bool TryGetValue(string strName, ref object value)
        {
            return m_asset.Properties.TryGetValue(strName, out value);
        }

        private string Property(string strName)
        {
            object value = null;
            return TryGetValue(strName, ref value) ? value as string : null;
        }
    }

    public class ServicesAssetFactory
    {
        // The type id that a drop names beside each asset item.
        public Guid Id { get { return new Guid("5d0c7c1e-4b5a-4c59-9d43-0a6f1e2b7c01"); } }

        // An Asset item that the core holds.
        public bool CanCreateObject(string strPackedData)
        {
            try
            {
                ServicesMediaObjectId id = new ServicesMediaObjectId(strPackedData);
                return "Asset" == id.ItemType && StandInCore.Assets.ContainsKey(id.ItemId.ToString());
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public object CreateObject(string strPackedData)
        {
            if (!CanCreateObject(strPackedData))
                return null;
            URI uri = new ServicesMediaObjectId(strPackedData).ItemId;
            SalManager connection = SalManager.GetConnection(StandInCore.CoreData?.CoreHostname, false);
            return new ServicesAsset(connection, null, StandInCore.GetAsset(uri));
        }
    }
}

namespace Atlas.Framework.Plugins.ALPlugin
{
    public class ALPluginFactory
    {
        // The type id that a drop names beside each story database item.
        public Guid Id { get { return new Guid("9a3e51d2-70c4-4e8b-b1f6-2c8d4e5a6b02"); } }
    }
}

namespace Atlas.Framework.Controls
{
    // What a drop carries: pairs of type id and packed data.
    [Serializable]
    public class ClipboardHelper
    {
        public List<KeyValuePair<Guid, string>> Ids = new List<KeyValuePair<Guid, string>>();
    }
}
