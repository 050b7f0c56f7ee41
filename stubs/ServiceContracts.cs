// Stand-in: the asset service's contracts (URIs, registered types, assets, markers, changes,
// subscriptions, providers and resources), as the library reads them.
using System;
using System.Collections.Generic;

namespace Atlas.Service.Contracts
{
    // A type as "category/name", compared by value.
    [Serializable]
    public class RegisteredType
    {
        public RegisteredType(string strCategory, string strName)
        {
            Category = strCategory;
            Name = strName;
        }

        public string Category { get; private set; }
        public string Name { get; private set; }

        public override string ToString() { return Category + "/" + Name; }
        public override bool Equals(object obj)
        {
            RegisteredType other = obj as RegisteredType;
            return null != other && Category == other.Category && Name == other.Name;
        }
        public override int GetHashCode() { return ToString().GetHashCode(); }
        public static bool operator ==(RegisteredType a, RegisteredType b) { return Equals(a, b); }
        public static bool operator !=(RegisteredType a, RegisteredType b) { return !Equals(a, b); }
    }

    public static class AtlasRegisteredType
    {
        public static readonly RegisteredType SummitAssetRegisteredType = new RegisteredType("video", "asset.summit");
    }

    // An asset's address, as text "Domain,Device,Location,AssetID,Category/Name".
    [Serializable]
    public class URI
    {
        public URI(string strDomain, string strDevice, string strLocation, string strAssetID, RegisteredType registeredType)
        {
            Domain = strDomain;
            Device = strDevice;
            Location = strLocation;
            AssetID = strAssetID;
            RegisteredType = registeredType;
        }

        public string Domain { get; private set; }
        public string Device { get; private set; }
        public string Location { get; private set; }
        public string AssetID { get; private set; }
        public RegisteredType RegisteredType { get; private set; }

        public static bool TryParse(string strText, out URI uri)
        {
            uri = null;
            string[] pstrParts = null == strText ? new string[0] : strText.Split(',');
            int nSlash = 5 == pstrParts.Length ? pstrParts[4].IndexOf('/') : -1;
            if (0 > nSlash)
                return false;
            uri = new URI(pstrParts[0], pstrParts[1], pstrParts[2], pstrParts[3],
                new RegisteredType(pstrParts[4].Substring(0, nSlash), pstrParts[4].Substring(nSlash + 1)));
            return true;
        }

        public static URI Parse(string strText)
        {
            URI uri;
            if (!TryParse(strText, out uri))
                throw new FormatException("Not a URI: " + strText);
            return uri;
        }

        public override string ToString()
        {
            return string.Join(",", Domain, Device, Location, AssetID, RegisteredType);
        }
    }

    [Serializable]
    public class Association : URI
    {
        public Association(string strDomain, string strDevice, string strLocation, string strAssetID, RegisteredType registeredType)
            : base(strDomain, strDevice, strLocation, strAssetID, registeredType)
        {
        }
    }

    public class AssociationList : List<Association> { }

    public class Marker
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public string Creator { get; set; }
        public long In { get; set; }
        public string InTc { get; set; }
        public long Out { get; set; }
        public string OutTc { get; set; }
        public string Keywords { get; set; }
        public int Rating { get; set; }
        public bool PrimaryAngle { get; set; }
        public bool Subclip { get; set; }
        public URI ThumbnailUri { get; set; }
    }

    public class MarkerList : List<Marker>
    {
        public MarkerList() { }
        public MarkerList(IEnumerable<Marker> markers) : base(markers) { }
    }

    public class Asset
    {
        public Dictionary<string, object> Properties = new Dictionary<string, object>();
        // The stand-in server's own record of what the asset is associated with and marked by.
        public AssociationList Associations = new AssociationList();
        public MarkerList Markers = new MarkerList();
    }

    public class Provider
    {
        public string Name { get; set; }
        public Dictionary<string, object> Properties { get; set; }
    }

    public class AtlasServiceException : Exception
    {
        public AtlasServiceException(string strMessage) : base(strMessage) { }
    }

    public enum SystemResourceCategory { Service }

    public enum SystemResourceType { FtpServer }

    public class SystemResource
    {
        public SystemResourceCategory Category { get; set; }
        public SystemResourceType Type { get; set; }
        public Dictionary<string, object> Properties = new Dictionary<string, object>();
    }

    // Any (the default) matches every type.
    public enum ChangeType { Any, Metadata, Asset }

    public enum ChangeSubtype { Any, Add, Insert, Update, Associated, Dissociated, Error, Remove, Delete }

    public class Change
    {
        public ChangeType ChangeType { get; set; }
        public ChangeSubtype ChangeSubtype { get; set; }
        public string ItemId { get; set; }
        public DateTime ChangeTime { get; set; }
        public Dictionary<string, object> Properties = new Dictionary<string, object>();
    }

    public class ChangeList : List<Change>
    {
        public ChangeList() { }
        public ChangeList(IEnumerable<Change> changes) : base(changes) { }
    }

    public class SubscriptionFilter
    {
        public SubscriptionFilter(ChangeType type, ChangeSubtype subtype)
        {
            Type = type;
            Subtype = subtype;
        }

        public ChangeType Type { get; private set; }
        public ChangeSubtype Subtype { get; private set; }

        internal bool Matches(Change change)
        {
            return (ChangeType.Any == Type || Type == change.ChangeType)
                && (ChangeSubtype.Any == Subtype || Subtype == change.ChangeSubtype);
        }
    }

    public class Subscription
    {
        public Subscription(DateTime expiry, List<SubscriptionFilter> filters)
        {
            Expiry = expiry;
            Filters = filters;
        }

        public Guid? Token { get; set; }
        public DateTime Expiry { get; set; }
        public List<SubscriptionFilter> Filters { get; private set; }

        // How many of StandInCore.Changes the server has handed on for this subscription.
        internal int m_nChangesRead;
    }
}
