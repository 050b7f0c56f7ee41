// Stand-in: the service access layer's clients (asset, subscription, resource allocation and
// foundation services), served from StandInCore.
using System;
using System.Linq;
using Atlas.Service.Contracts;
using StandIns;

namespace Atlas.Service.Sal
{
    public class AssetSal : IDisposable
    {
        public AssetSal(string strHost, int nPort, bool bSecure)
        {
            StandInCore.CheckHost(strHost);
        }

        public Asset GetAsset(URI uri)
        {
            return StandInCore.GetAsset(uri);
        }

        public AssociationList GetAssociationInAsset(URI uri)
        {
            AssociationList list = new AssociationList();
            list.AddRange(StandInCore.GetAsset(uri).Associations);
            return list;
        }

        public MarkerList GetMarkersInAsset(URI uri, string strFields)
        {
            return new MarkerList(StandInCore.GetAsset(uri).Markers);
        }

        public Marker GetMarkerInAsset(URI uri, Guid id, string strFields)
        {
            Marker marker = StandInCore.GetAsset(uri).Markers.FirstOrDefault(m => m.Id == id);
            if (null == marker)
                throw new AtlasServiceException("No marker " + id);
            return marker;
        }

        public void Dispose() { }
    }

    public class SubscriptionSal : IDisposable
    {
        public SubscriptionSal(string strHost, int nPort, bool bSecure)
        {
            StandInCore.CheckHost(strHost);
        }

        public Subscription Subscribe(Subscription request)
        {
            Subscription subscription = new Subscription(request.Expiry, request.Filters);
            subscription.Token = Guid.NewGuid();
            subscription.m_nChangesRead = StandInCore.Changes.Count;
            StandInCore.Subscriptions.Add(subscription.Token.Value, subscription);
            return subscription;
        }

        public ChangeList GetChanges(Guid token)
        {
            Subscription subscription = Held(token);
            ChangeList changes = new ChangeList(StandInCore.Changes.Skip(subscription.m_nChangesRead)
                .Where(c => subscription.Filters.Any(f => f.Matches(c))));
            subscription.m_nChangesRead = StandInCore.Changes.Count;
            return changes;
        }

        public Subscription Update(Subscription request)
        {
            Subscription subscription = Held(request.Token.GetValueOrDefault());
            subscription.Expiry = request.Expiry;
            return subscription;
        }

        public void Unsubscribe(Guid token)
        {
            Held(token);
            StandInCore.Subscriptions.Remove(token);
        }

        public void Dispose() { }

        private static Subscription Held(Guid token)
        {
            Subscription subscription;
            if (!StandInCore.Subscriptions.TryGetValue(token, out subscription))
                throw new AtlasServiceException("No subscription " + token);
            return subscription;
        }
    }

    public class ResourceAllocationSal
    {
        public ResourceAllocationSal(string strHost)
        {
            StandInCore.CheckHost(strHost);
        }

        // strAttribute is "Key=Value", matched against the resource's properties.
        public SystemResource AllocateResource(SystemResourceCategory category, SystemResourceType type, string strAttribute)
        {
            string[] pstrPair = strAttribute.Split(new char[] { '=' }, 2);
            object objValue;
            foreach (SystemResource resource in StandInCore.Resources)
                if (resource.Category == category && resource.Type == type && 2 == pstrPair.Length
                    && resource.Properties.TryGetValue(pstrPair[0], out objValue)
                    && 0 == string.Compare(Convert.ToString(objValue), pstrPair[1], StringComparison.OrdinalIgnoreCase))
                    return resource;
            throw new AtlasServiceException("No resource " + strAttribute);
        }
    }

    public class FoundationSal
    {
        public System.Collections.Generic.List<Provider> Providers
        {
            get { return StandInCore.Providers; }
        }
    }
}
