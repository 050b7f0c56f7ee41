/*
 * Wraps clip-marker data so callers can read it through the IALPData and IALPClipMarker
 * interfaces. One class reads a single Marker, or acts as a placeholder when there is none.
 * Another records one change notification and can be rebuilt from its own packed string. A list
 * class loads marker info for a URI through an ItemGenerator delegate and hands out data items
 * that share its lock. A watcher holds a server subscription; each Update turns the pending
 * metadata changes into event items, and Cleanup or the finalizer ends the subscription.
 */
using System;
using System.Collections.Generic;
using Atlas.Service.Contracts;

using Atlas.Service.Sal;

namespace ALPEdiusShareServer
{

    /// <summary>
    /// Read-only view of one Marker, or a placeholder when the marker is null. Every read takes the
    /// lock object handed in by its creator, so that object must not be null.
    /// </summary>
    internal class ALPClipMarkerDataImpl : IALPClipMarker, IALPData
    {
        internal ALPClipMarkerDataImpl(Marker marker, string strUri, string strProxyPath, object objLock)
        {
            m_marker = marker;
            m_strUri = strUri;
            m_strProxyPath = strProxyPath;
            m_objLock = objLock;
        }

        ALPDataType IALPData.type => ALPDataType.ClipMarker;

        string IALPData.packedData
        {
            get
            {
                lock (m_objLock)
                {
                    // Packs as "id,uri"; a null marker gives ",uri". For example, a marker with Id
                    // 7 and uri "u" packs to "7,u".
                    return (m_marker != null ? m_marker.Id.ToString() : "") + "," + m_strUri;
                }
            }
        }

        /// <summary>
        /// Maps each request type to one marker field and boxes the value. The id and thumbnail are
        /// turned into strings, and any unlisted type throws ArgumentOutOfRangeException.
        /// </summary>
        object IALPClipMarker.GetData(ALPClipMarkerDataType cmdType)
        {
            lock (m_objLock)
            {
                if (m_marker != null)
                {
                    switch (cmdType)
                    {
                        case ALPClipMarkerDataType.NotificationType:
                            return ALPClipMarkerNotificationType.Data;
                        case ALPClipMarkerDataType.Id:
                            return m_marker.Id.ToString();
                        case ALPClipMarkerDataType.Description:
                            return m_marker.Description;
                        case ALPClipMarkerDataType.Created:
                            return m_marker.Created;
                        case ALPClipMarkerDataType.Modified:
                            return m_marker.Modified;
                        case ALPClipMarkerDataType.Creator:
                            return m_marker.Creator;
                        case ALPClipMarkerDataType.In:
                            return m_marker.In;
                        case ALPClipMarkerDataType.InTc:
                            return m_marker.InTc;
                        case ALPClipMarkerDataType.Out:
                            return m_marker.Out;
                        case ALPClipMarkerDataType.OutTc:
                            return m_marker.OutTc;
                        case ALPClipMarkerDataType.Name:
                            return m_marker.Name;
                        case ALPClipMarkerDataType.Keywords:
                            return m_marker.Keywords;
                        case ALPClipMarkerDataType.Rating:
                            return m_marker.Rating;
                        case ALPClipMarkerDataType.PrimaryAngle:
                            return m_marker.PrimaryAngle;
                        case ALPClipMarkerDataType.Subclip:
                            return m_marker.Subclip;
                        case ALPClipMarkerDataType.ThumbnailUri:
                            // A missing thumbnail gives null instead of a dereference failure.
                            return null != m_marker.ThumbnailUri ? m_marker.ThumbnailUri.ToString() : null;
                        case ALPClipMarkerDataType.ParentId:
                            // Data items never carry a parent; only event items report ParentId.
                            return null;
                        case ALPClipMarkerDataType.ProxyPath:
                            return m_strProxyPath;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else
                {
                    // Placeholder answers: the type is Common, the id is empty, the proxy path is
                    // still given, and every other field is null.
                    switch (cmdType)
                    {
                        case ALPClipMarkerDataType.NotificationType:
                            return ALPClipMarkerNotificationType.Common;
                        case ALPClipMarkerDataType.Id:
                            return "";
                        case ALPClipMarkerDataType.Created:
                        case ALPClipMarkerDataType.Modified:
                            // The dates are read at call time, so two calls can return different
                            // values.
                            return DateTime.Now;
                        case ALPClipMarkerDataType.Description:
                        case ALPClipMarkerDataType.Creator:
                        case ALPClipMarkerDataType.In:
                        case ALPClipMarkerDataType.InTc:
                        case ALPClipMarkerDataType.Out:
                        case ALPClipMarkerDataType.OutTc:
                        case ALPClipMarkerDataType.Name:
                        case ALPClipMarkerDataType.Keywords:
                        case ALPClipMarkerDataType.Rating:
                        case ALPClipMarkerDataType.PrimaryAngle:
                        case ALPClipMarkerDataType.Subclip:
                        case ALPClipMarkerDataType.ThumbnailUri:
                        case ALPClipMarkerDataType.ParentId:
                            return null;
                        case ALPClipMarkerDataType.ProxyPath:
                            return m_strProxyPath;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }

        #region Data Members

        private Marker m_marker;
        private string m_strUri;
        private string m_strProxyPath;
        private object m_objLock;
        #endregion
    }

    /// <summary>
    /// Record of one marker change. packedData writes "type,id,parent,binaryDate", and the string
    /// constructor reads that same form back.
    /// </summary>
    internal class ALPClipMarkerEventImpl : IALPClipMarker, IALPData
    {
        internal ALPClipMarkerEventImpl(ALPClipMarkerNotificationType type, string strId, string strParentId, DateTime dateUpdated)
        {
            m_type = type;
            // Null ids are stored as empty strings, so GetData(Id) returns "" rather than null.
            m_strId = strId ?? string.Empty;
            m_strParentId = strParentId ?? string.Empty;
            m_dateUpdated = dateUpdated;
        }

        /// <summary>
        /// Missing trailing fields fall back to Unknown, null ids and DateTime.FromBinary(0). For
        /// example, "2,abc" gives type 2, id "abc", an empty parent and that zero date. A
        /// non-numeric type or date field throws from int.Parse or Convert.ToInt64.
        /// </summary>
        private ALPClipMarkerEventImpl(string[] pstrData)
            : this(1 <= pstrData.Length ? (ALPClipMarkerNotificationType)(int.Parse(pstrData[0])) : ALPClipMarkerNotificationType.Unknown,
            2 <= pstrData.Length ? pstrData[1] : null, 3 <= pstrData.Length ? pstrData[2] : null,
            DateTime.FromBinary(4 <= pstrData.Length ? Convert.ToInt64(pstrData[3]) : 0))
        {
        }

        /// <summary>
        /// Splits into at most four pieces, matching the four fields that packedData writes.
        /// </summary>
        internal ALPClipMarkerEventImpl(string strPackedData)
            : this(strPackedData.Split(new char[] { ',' }, 4))
        {
        }

        ALPDataType IALPData.type => ALPDataType.ClipMarkerEvent;

        /// <summary>
        /// ToBinary keeps the DateTimeKind, so parsing the string back restores the same instant
        /// and kind. For example, type 1, id "a" and no parent give "1,a,,&lt;binary date&gt;".
        /// </summary>
        string IALPData.packedData => ((int)m_type).ToString() + ',' + m_strId + ',' + m_strParentId + ',' + m_dateUpdated.ToBinary().ToString();

        object IALPClipMarker.GetData(ALPClipMarkerDataType cmdType)
        {
            switch (cmdType)
            {
                case ALPClipMarkerDataType.NotificationType:
                    return m_type;
                case ALPClipMarkerDataType.Id:
                    return m_strId;

                case ALPClipMarkerDataType.Created:
                case ALPClipMarkerDataType.Modified:
                    // The single change time serves as both the Created and the Modified date.
                    return m_dateUpdated;

                case ALPClipMarkerDataType.Description:
                case ALPClipMarkerDataType.Creator:
                case ALPClipMarkerDataType.In:
                case ALPClipMarkerDataType.InTc:
                case ALPClipMarkerDataType.Out:
                case ALPClipMarkerDataType.OutTc:
                case ALPClipMarkerDataType.Name:
                case ALPClipMarkerDataType.Keywords:
                case ALPClipMarkerDataType.Rating:
                case ALPClipMarkerDataType.PrimaryAngle:
                case ALPClipMarkerDataType.Subclip:
                case ALPClipMarkerDataType.ThumbnailUri:
                case ALPClipMarkerDataType.ProxyPath:
                    return null;
                case ALPClipMarkerDataType.ParentId:
                    // An empty parent, including one set to empty by the constructor, is reported
                    // as null.
                    return !string.IsNullOrEmpty(m_strParentId) ? m_strParentId : null;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        #region Data Members

        private ALPClipMarkerNotificationType m_type;

        private string m_strId;
        private string m_strParentId;
        private DateTime m_dateUpdated;

        #endregion
    }

    /// <summary>
    /// List of data items over a MarkerListInfo fetched by the generator for one URI. Its packed
    /// form is just that URI.
    /// </summary>
    internal class ALPClipMarkerListImpl : IALPClipMarkerList, IALPData
    {
        internal ALPClipMarkerListImpl(ItemGenerator itemGen, string strUri, object objLock)
        {
            // The generator must return a MarkerListInfo for this URI, or the cast throws
            // InvalidCastException.
            m_mliMarkers = (MarkerListInfo)itemGen(strUri);
            m_itemGen = itemGen;
            m_strUri = strUri;
            m_objLock = objLock;
        }

        ALPDataType IALPData.type => ALPDataType.ClipMarkerList;

        string IALPData.packedData => m_strUri;

        int IALPClipMarkerList.count
        {
            get
            {
                lock (m_objLock)
                {
                    // The count covers only real markers, not the CommonData placeholder index.
                    return m_mliMarkers.m_markerList.Count;
                }
            }
        }

        /// <summary>
        /// Builds a new wrapper on each call, and each wrapper shares this list's lock and proxy
        /// path. Any index other than CommonData goes straight to the marker list, so an
        /// out-of-range index throws from that list's indexer.
        /// </summary>
        IALPClipMarker IALPClipMarkerList.GetItem(int nIndex)
        {
            lock (m_objLock)
            {
                // The CommonData index yields a placeholder with no marker. It reports Common as its
                // type, the current time for its dates and only the proxy path as data.
                return new ALPClipMarkerDataImpl((int)ALPClipMarkerListSpecialIndexType.CommonData == nIndex ? null : m_mliMarkers.m_markerList[nIndex], m_strUri, m_mliMarkers.m_strProxyPath, m_objLock);
            }
        }

        /// <summary>
        /// Reloads by calling the generator again. Items handed out earlier keep referring to the
        /// markers that were loaded before.
        /// </summary>
        void IALPClipMarkerList.Update()
        {
            m_mliMarkers = (MarkerListInfo)m_itemGen(m_strUri);
        }

        #region Data Members

        private MarkerListInfo m_mliMarkers;
        private ItemGenerator m_itemGen;

        private string m_strUri;
        private object m_objLock;
        #endregion
    }

    /// <summary>
    /// Polls a change subscription on the given host. Each Update replaces the item list with event
    /// items built from that poll's metadata changes.
    /// </summary>
    internal class ALPClipMarkerWatcherImpl : IALPClipMarkerList, IALPData, IALPCleanupObject
    {
        /// <summary>
        /// The arguments are days, hours, minutes and seconds: 1 day and 20 minutes. Each Update
        /// pushes the expiry this far past the current time.
        /// </summary>
        private static TimeSpan s_spanExpiration = new TimeSpan(1, 0, 20, 0);

        internal ALPClipMarkerWatcherImpl(string strHostName, object objLock)
        {
            // The subscription is made in the constructor. An exception from Subscribe escapes
            // here, after m_objLock is assigned, so the finalizer can still take the lock.
            m_objLock = objLock;
            m_subSal = new SubscriptionSal(strHostName, 80, true);
            DoSubscribe(m_subSal, ref m_subscription);
            m_list = null;
            m_strHostName = strHostName;
        }

        /// <summary>
        /// Runs only when Cleanup has not already suppressed finalization.
        /// </summary>
        ~ALPClipMarkerWatcherImpl()
        {
            DisposeImpl();
        }

        /// <summary>
        /// Can be called more than once: the fields are cleared after the first run, so later calls
        /// do nothing. The inner finally disposes the connection even when Unsubscribe fails. The
        /// outer catch swallows every exception, so neither Cleanup nor the finalizer throws.
        /// </summary>
        private void DisposeImpl()
        {
            lock (m_objLock)
            {
                if (null != m_subSal)
                {
                    try
                    {
                        try
                        {
                            m_subSal.Unsubscribe(m_subscription.Token.Value);
                        }
                        finally
                        {
                            m_subSal.Dispose();
                        }
                    }
                    catch
                    {
                    }
                    m_subscription = null;
                    m_subSal = null;
                }
            }
        }

        private static void DoSubscribe(SubscriptionSal subSal, ref Subscription subscription)
        {
            // The request has one filter, the default ChangeType with any subtype, and expires one
            // span from now.
            subscription = new Subscription(DateTime.Now + s_spanExpiration, new List<SubscriptionFilter>
            {
                new SubscriptionFilter(default(ChangeType), ChangeSubtype.Any)
            });
            // The subscription the server returns replaces the request; it carries the token that
            // later GetChanges, Update and Unsubscribe calls use.
            subscription = subSal.Subscribe(subscription);
        }

        ALPDataType IALPData.type => ALPDataType.ClipMarkerWatcher;

        /// <summary>
        /// The watcher has no packed form and cannot be rebuilt from one.
        /// </summary>
        string IALPData.packedData => "";

        int IALPClipMarkerList.count
        {
            get
            {
                lock (m_objLock)
                {
                    // Zero before the first Update, and after any Update that found no metadata
                    // changes.
                    return null != m_list ? m_list.Count : 0;
                }
            }
        }

        IALPClipMarker IALPClipMarkerList.GetItem(int nIndex)
        {
            lock (m_objLock)
            {
                // m_list stays null until an Update sees a metadata change, so calling this before
                // then throws NullReferenceException.
                return m_list[nIndex];
            }
        }

        void IALPClipMarkerList.Update()
        {
            lock (m_objLock)
            {
                // The list is cleared first, so if GetChanges or Update throws, the watcher
                // reports no items rather than stale ones.
                m_list = null;
                // Changes are fetched with the current token before the subscription is renewed.
                ChangeList changeList = m_subSal.GetChanges(m_subscription.Token.Value);
                m_subscription.Expiry = DateTime.Now + s_spanExpiration;
                // The server's copy replaces the local subscription, so later calls use whatever
                // it returns.
                m_subscription = m_subSal.Update(m_subscription);
                foreach (Change change in changeList)
                {
                    // Only metadata changes become items; all other change types are dropped.
                    if (ChangeType.Metadata == change.ChangeType)
                    {
                        string strParentId = null;
                        ALPClipMarkerNotificationType type;
                        // Add and Insert map to Added, Update, Associated, Dissociated and Error
                        // to Modified, and Remove and Delete to Deleted. Any other subtype becomes
                        // Unknown.
                        switch (change.ChangeSubtype)
                        {
                            case ChangeSubtype.Add:
                            case ChangeSubtype.Insert:
                                type = ALPClipMarkerNotificationType.Added;
                                break;
                            case ChangeSubtype.Update:
                            case ChangeSubtype.Associated:
                            case ChangeSubtype.Dissociated:
                            case ChangeSubtype.Error:
                                type = ALPClipMarkerNotificationType.Modified;
                                break;
                            case ChangeSubtype.Remove:
                            case ChangeSubtype.Delete:
                                type = ALPClipMarkerNotificationType.Deleted;
                                break;
                            default:
                                type = ALPClipMarkerNotificationType.Unknown;
                                break;
                        }
                        foreach (KeyValuePair<string, object> kvp in change.Properties)
                        {
                            // Uses the first property whose key equals "parentid" in any letter
                            // case.
                            if ("parentid" == kvp.Key.ToLower())
                            {
                                strParentId = kvp.Value.ToString();
                                break;
                            }
                        }
                        URI uri;
                        // A parent given as a metadata-type URI on the "metadata" device is
                        // reduced to its AssetID. Parent strings of any other form are kept as
                        // they are.
                        if (!string.IsNullOrEmpty(strParentId) && URI.TryParse(strParentId, out uri) && ALPEdiusShareFactory.s_regtypeMetadata == uri.RegisteredType && "metadata" == uri.Device.ToLower())
                        {
                            strParentId = uri.AssetID;
                        }
                        IALPClipMarker item = new ALPClipMarkerEventImpl(type, change.ItemId, strParentId, change.ChangeTime);
                        if (null == m_list)
                        {
                            // The list is created lazily, so a poll with no metadata changes
                            // leaves it null.
                            m_list = new List<IALPClipMarker>();
                        }
                        m_list.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Releases the subscription now and suppresses the finalizer, so the cleanup work runs
        /// only once.
        /// </summary>
        void IALPCleanupObject.Cleanup()
        {
            DisposeImpl();
            GC.SuppressFinalize(this);
        }

        #region Data Members

        private SubscriptionSal m_subSal;
        private Subscription m_subscription;
        private List<IALPClipMarker> m_list;
        private string m_strHostName;
        private object m_objLock;
        #endregion
    }
}
