/*
 * Builds an AssetInformation for one asset URI on a named server by looking the asset up over an
 * Atlas SAL connection and copying its properties. Create opens or reuses a cached SalManager for
 * the server, fetches the Asset by its parsed URI, wraps it in a ServicesAsset and reads name,
 * type, path, duration, mark in/out and video format through the Get helpers. Each helper returns
 * null or 0 when the asset or the property is missing. A failed lookup therefore produces an
 * object with null fields and a 1/1 rate instead of an exception. Separate helpers follow Summit
 * URIs to a second SAL connection to read track counts from the physical asset.
 */
using System;
using System.Linq;
using Atlas.Framework.Core.Definitions;
using Atlas.Framework.Model;
using Atlas.Framework.Plugins.ServicesDataModel;
using Atlas.Framework.Primitives;
using Atlas.Service.Contracts;
using Atlas.SoftwareConfiguration.Services.GeneralDataStoreService;
using Atlas.Infrastructure.Common.Primitives;

namespace ALPEdiusShareServer
{
    public class FactoryAssetInformation
    {
        /// <summary>
        /// Holds the ServicesAssetFactory made by the latest Create call, written under s_objLock.
        /// </summary>
        ServicesAssetFactory m_factoryAsset = null;

        /// <summary>
        /// Connection reused across calls on this instance. It is only stored when it reports
        /// Initialized, and GetSalManager matches it to a server through its Hostname.
        /// </summary>
        SalManager m_salManager = null;
        /// <summary>
        /// Static lock that guards the write to m_factoryAsset. It is assigned in the constructor.
        /// </summary>
        static object s_objLock;

        public FactoryAssetInformation()
        {
            s_objLock = new object();
        }

        /// <summary>
        /// Returns null only when creating the AssetInformation or the ServicesAssetFactory throws.
        /// A server or URI that cannot be resolved still returns an object, with null text fields,
        /// a 1/1 rate and drop frame off.
        /// </summary>
        public AssetInformation Create(string stratusServerName, string assetUri)
        {
            AssetInformation assetInformation;
            try
            {
                assetInformation = new AssetInformation(assetUri, stratusServerName);
            }
            catch
            {
                return null;
            }

            try
            {
                ServicesAssetFactory factoryAsset = new ServicesAssetFactory();
                lock (s_objLock)
                {
                    m_factoryAsset = factoryAsset;
                }
            }
            catch
            {
                return null;
            }

            // This is null when the connection or the URI lookup fails, and every getter below
            // accepts null and then returns null.
            ServicesAsset logicalAsset = GetLogicalAsset(stratusServerName, assetUri);

            assetInformation.clipName = GetName(logicalAsset);
            assetInformation.type = GetTypeDescription(logicalAsset);
            assetInformation.location = GetLocation(logicalAsset);

            Timecode time;
            time = GetDuration(logicalAsset);
            // The null-conditional operator leaves duration null when the property is absent,
            // instead of throwing.
            assetInformation.duration = time?.ToString();

            time = GetMarkIn(logicalAsset);
            assetInformation.srcInTimeCode = time?.ToString();

            time = GetMarkOut(logicalAsset);
            assetInformation.srcOutTimeCode = time?.ToString();

            VideoFormat format = GetFormat(logicalAsset);
            // Without a format the rate is taken as 0, which falls to 1/1 below.
            double formatRate = (format != null) ? format.FrameRate : 0;
            // A fractional rate is treated as 1001-based, and multiplying by 1001 recovers the
            // whole numerator. For example, 29.97 × 1001 = 29999.97, which is within 1 of 30000,
            // giving 30000/1001. Likewise 59.94 gives 59999.94, which becomes 60000/1001. Any
            // other fractional rate, such as 23.976 (23999.976), matches neither and falls to 1/1.
            if (Math.Abs(formatRate - (int)formatRate) != 0)
            {
                double framerate = formatRate * 1001;
                if (Math.Abs(30000 - framerate) < 1)
                {
                    assetInformation.framerateDenominator = 1001;
                    assetInformation.framerateNumerator = 30000;
                }
                else if (Math.Abs(60000 - framerate) < 1)
                {
                    assetInformation.framerateDenominator = 1001;
                    assetInformation.framerateNumerator = 60000;
                }
                else
                {
                    assetInformation.framerateDenominator = 1;
                    assetInformation.framerateNumerator = 1;
                }
            }
            else
            {
                // Only whole rates of 50 and 25 are mapped. Rates such as 30 or 24 become 1/1, as
                // does the 0 that comes from a missing format.
                switch ((int)formatRate)
                {
                case 50:
                    assetInformation.framerateDenominator = 1;
                    assetInformation.framerateNumerator = 50;
                    break;
                case 25:
                    assetInformation.framerateDenominator = 1;
                    assetInformation.framerateNumerator = 25;
                    break;
                default:
                    assetInformation.framerateDenominator = 1;
                    assetInformation.framerateNumerator = 1;
                    break;
                }
            }

            // Drop frame exists only for the 1001-based rates. The rest are fixed values written
            // for every asset, whatever the asset itself holds.
            assetInformation.videoTrackCount = 0;
            assetInformation.audioTrackCount = 0;
            assetInformation.isDropFrame = (assetInformation.framerateDenominator == 1001);
            assetInformation.containsAssetCount = 0;

            // These timecodes have no source here, so they are set to empty strings rather than
            // left null.
            assetInformation.startTimeCode = "";
            assetInformation.timelineInTimeCode = "";
            assetInformation.timelineOutTimeCode = "";

            return assetInformation;
        }

        /// <summary>
        /// Returns null unless the manager is non-null, reports Initialized and has an
        /// AssetService. A URI that fails to parse, or a GetAsset call that throws, is caught and
        /// also yields null.
        /// </summary>
        private Asset GetAssetFromUri(SalManager salManager, string strLogicalUri)
        {
            Asset resultAsset = null;
            if (salManager != null && salManager.ServiceState == Atlas.Framework.Model.MediaObjectState.Initialized)
            {
                try
                {
                    if (salManager.AssetService != null)
                    {
                        Atlas.Service.Contracts.URI uri = Atlas.Service.Contracts.URI.Parse(strLogicalUri);
                        resultAsset = salManager.AssetService.GetAsset(uri);
                    }
                }
                catch (Exception)
                {
                }
            }

            return resultAsset;
        }

        /// <summary>
        /// Resolves the connection for the server first, possibly reusing or replacing the cached
        /// one, and then looks the URI up on that connection.
        /// </summary>
        protected Atlas.Framework.Plugins.ServicesDataModel.ServicesAsset GetLogicalAsset(string strStratusServer, string strLogicalUri)
        {
            ServicesAsset resultAsset = null;
            SalManager salManager = GetSalManager(strStratusServer);
            resultAsset = GetLogicalAsset(salManager, strLogicalUri);

            return resultAsset;
        }

        /// <summary>
        /// Wraps the raw Asset in a ServicesAsset bound to the manager, passing null as the middle
        /// argument. Returns null when the manager is missing or not Initialized, or when no asset
        /// is found.
        /// </summary>
        private ServicesAsset GetLogicalAsset(SalManager salManager, string strLogicalUri)
        {
            ServicesAsset resultAsset = null;

            bool bSearch = true;

            if (salManager == null || salManager.ServiceState != MediaObjectState.Initialized)
            {
                bSearch = false;
            }

            if (bSearch)
            {
                Asset asset = GetAssetFromUri(salManager, strLogicalUri);
                if (asset == null)
                {
                    bSearch = false;
                }

                if (bSearch)
                {
                    resultAsset = new ServicesAsset(salManager, null, asset);
                }
            }

            return resultAsset;
        }

        /// <summary>
        /// Keeps one connection per instance. A cached manager for a different host is dropped and
        /// a new one is opened, and the new one is kept only if it reports Initialized, so a failed
        /// connect returns null. A null server name skips all of this and returns whatever is
        /// cached.
        /// </summary>
        private SalManager GetSalManager(string strStratusServer)
        {
            // This runs on every call, before the null check on the server name and whether or not
            // the cached connection is reused.
            GeneralDataStoreServiceAgent generalDataStoreServiceAgent = new GeneralDataStoreServiceAgent(strStratusServer);
            generalDataStoreServiceAgent.RetrieveVidAudioSettingData();

            if (strStratusServer != null)
            {
                if (m_salManager != null)
                {
                    // The string != comparison is ordinal and case-sensitive, so "Host" and "host"
                    // count as different servers and force a reconnect.
                    if (m_salManager.Hostname != strStratusServer)
                    {
                        m_salManager = null;
                    }
                }

                if (m_salManager == null)
                {
                    // Any exception thrown by GetConnection here is not caught and leaves this
                    // method.
                    SalManager salManager = SalManager.GetConnection(strStratusServer, null, ConnectionType.AssetSAL, false);

                    if (salManager != null && salManager.ServiceState == MediaObjectState.Initialized)
                    {
                        m_salManager = salManager;
                    }
                }
            }

            return m_salManager;
        }

        /// <summary>
        /// Removes every "edl/cmf/" segment, splits on '/', and returns true only when there are at
        /// least five parts and the first one is not empty. For example, "dom/a/b/c/d" gives five
        /// parts starting with "dom", so the result is true. "/a/b/c/d" starts with an empty part,
        /// so the result is false. "dom/a/b" has only three parts, so it is also false.
        /// </summary>
        private static bool IsK2OnDomain(string k2Uri)
        {
            k2Uri = k2Uri.Replace("edl/cmf/", "");

            string[] uriComponents = k2Uri.Split('/');
            if (uriComponents.Count() >= 5)
            {
                if (string.IsNullOrEmpty(uriComponents[0]))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Like the other string-keyed overloads, this resolves the connection and the asset again
        /// on every call, then hands off to the ServicesAsset overload.
        /// </summary>
        private string GetTypeDescription(string strStratusServer, string strLogicalUri)
        {
            string resultValue = null;
            ServicesAsset logicalAsset = GetLogicalAsset(strStratusServer, strLogicalUri);
            resultValue = GetTypeDescription(logicalAsset);

            return resultValue;
        }

        /// <summary>
        /// TryGetValue fills obj by ref. The stored value is cast directly, so a value of another
        /// type throws InvalidCastException.
        /// </summary>
        private string GetTypeDescription(ServicesAsset logicalAsset)
        {
            string resultValue = null;

            if (logicalAsset != null)
            {
                object obj = new object();
                if (logicalAsset.TryGetValue(WellKnownProperties.TypeDescription.PropertyName, ref obj))
                {
                    resultValue = (string)obj;
                }
            }

            return resultValue;
        }

        private string GetName(string strStratusServer, string strLogicalUri)
        {
            string resultValue = null;
            ServicesAsset logicalAsset = GetLogicalAsset(strStratusServer, strLogicalUri);
            resultValue = GetName(logicalAsset);

            return resultValue;
        }

        /// <summary>
        /// The Name property is cast to ConstrainedText and turned into text through its ToString.
        /// </summary>
        private string GetName(ServicesAsset logicalAsset)
        {
            string resultValue = null;

            if (logicalAsset != null)
            {
                object obj = new object();
                if (logicalAsset.TryGetValue(WellKnownProperties.Name.PropertyName, ref obj))
                {
                    Atlas.Framework.Primitives.ConstrainedText constrainedText = (Atlas.Framework.Primitives.ConstrainedText)obj;
                    resultValue = constrainedText.ToString();
                }
            }

            return resultValue;
        }

        private Timecode GetDuration(string strStratusServer, string strLogicalUri)
        {
            Timecode resultValue = null;
            ServicesAsset logicalAsset = GetLogicalAsset(strStratusServer, strLogicalUri);

            resultValue = GetDuration(logicalAsset);

            return resultValue;
        }

        /// <summary>
        /// Null when the asset or its Duration property is missing. A present value must be a
        /// Timecode, or the cast throws.
        /// </summary>
        private Timecode GetDuration(ServicesAsset logicalAsset)
        {
            Timecode resultValue = null;

            if (logicalAsset != null)
            {
                object obj = new object();
                if (logicalAsset.TryGetValue(WellKnownProperties.Duration.PropertyName, ref obj))
                {
                    resultValue = (Timecode)obj;
                }
            }

            return resultValue;
        }

        /// <summary>
        /// Follows the same pattern as GetDuration but reads the MarkIn property.
        /// </summary>
        private Timecode GetMarkIn(ServicesAsset logicalAsset)
        {
            Timecode resultValue = null;

            if (logicalAsset != null)
            {
                object obj = new object();
                if (logicalAsset.TryGetValue(WellKnownProperties.MarkIn.PropertyName, ref obj))
                {
                    resultValue = (Timecode)obj;
                }
            }

            return resultValue;
        }

        /// <summary>
        /// Follows the same pattern as GetDuration but reads the MarkOut property.
        /// </summary>
        private Timecode GetMarkOut(ServicesAsset logicalAsset)
        {
            Timecode resultValue = null;

            if (logicalAsset != null)
            {
                object obj = new object();
                if (logicalAsset.TryGetValue(WellKnownProperties.MarkOut.PropertyName, ref obj))
                {
                    resultValue = (Timecode)obj;
                }
            }

            return resultValue;
        }

        private string GetLocation(string strStratusServer, string strLogicalUri)
        {
            string location = null;

            ServicesAsset logicalAsset = GetLogicalAsset(strStratusServer, strLogicalUri);

            location = GetLocation(logicalAsset);

            return location;
        }

        /// <summary>
        /// Reads the Path property as a string, giving null when it is absent.
        /// </summary>
        private string GetLocation(ServicesAsset logicalAsset)
        {
            string location = null;

            if (logicalAsset != null)
            {
                object obj = new object();
                if (logicalAsset.TryGetValue(WellKnownProperties.Path.PropertyName, ref obj))
                {
                    location = (string)obj;
                }
            }

            return location;
        }

        /// <summary>
        /// Walks every associated URI of Summit type. For each one it looks up the provider named
        /// by the URI's Device to get that provider's HostName, builds a new Summit URI around that
        /// host, and fetches the asset from a SAL connection opened on the host. Returns null when
        /// nothing resolves.
        /// </summary>
        private Asset GetPhysicalAsset(ServicesAsset logicalAsset)
        {
            Asset resultAsset = null;

            if (logicalAsset != null)
            {
                foreach (URI uri in logicalAsset.AssociatedURIs)
                {
                    //find the asset with Summit URI
                    if (uri.RegisteredType == Atlas.Service.Contracts.AtlasRegisteredType.SummitAssetRegisteredType)
                    {
                        string strHostName = "";

                        // Device and provider names are compared case-insensitively. The break
                        // stops at the first matching provider that has a HostName.
                        foreach (Atlas.Service.Contracts.Provider provider in logicalAsset.Connection.FoundationService.Providers)
                        {
                            if (string.Compare(uri.Device, provider.Name, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                object objHostName = null;

                                if (provider.Properties != null)
                                {
                                    if (provider.Properties.TryGetValue("HostName", out objHostName))
                                    {
                                        strHostName = objHostName as string;
                                        break;
                                    }
                                }
                            }
                        }

                        // A URI with no matching provider, or whose provider has no HostName, is
                        // skipped. strHostName is reset for each URI.
                        if (!string.IsNullOrEmpty(strHostName))
                        {
                            // Use the domain only when the K2 URI carries one
                            Atlas.Service.Contracts.URI bvUri = new Atlas.Service.Contracts.URI(
                                                                  IsK2OnDomain(logicalAsset.K2Uri) ? 
                                                                  uri.Domain : strHostName,
                                                                  strHostName,
                                                                  uri.Location,
                                                                  uri.AssetID,
                                                                  Atlas.Service.Contracts.AtlasRegisteredType.SummitAssetRegisteredType);

                            if (bvUri != null)
                            {
                                //Get the asset from resolved Summit URI from asset SAL
                                SalManager assetSal = null;

                                /* Exception handling for SalManager.GetConnection.
                                 */
                                try
                                {
                                    // A failed connect is caught and treated the same as having no
                                    // connection.
                                    assetSal = SalManager.GetConnection(strHostName, false);
                                }
                                catch (Exception)
                                {
                                    assetSal = null;
                                }

                                if (assetSal != null && assetSal.ServiceState == MediaObjectState.Initialized)
                                {
                                    try
                                    {
                                        // Only these four exception types are swallowed; any other
                                        // exception from GetAsset leaves GetPhysicalAsset. The
                                        // outer loop keeps going after a hit, so a later Summit
                                        // URI that resolves overwrites resultAsset.
                                        resultAsset = assetSal.AssetService.GetAsset(bvUri);
                                    }
                                    catch (AtlasServiceException)
                                    {
                                    }
                                    catch (System.ServiceModel.ProtocolException)
                                    {
                                    }
                                    catch (System.ServiceModel.CommunicationException)
                                    {
                                    }
                                    catch (TimeoutException)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return resultAsset;
        }

        /// <summary>
        /// Follows the Summit URIs to the physical asset and reads its NumAudio property. Returns 0
        /// when any step yields nothing.
        /// </summary>
        private int GetNumOfAudioTrack(ServicesAsset logicalAsset)
        {
            int numAudio = 0;

            if (logicalAsset != null)
            {
                Asset physicalAsset = GetPhysicalAsset(logicalAsset);
                numAudio = GetNumOfAudioTrack(physicalAsset);
            }

            return numAudio;
        }

        private int GetNumOfAudioTrack(Asset physicalAsset)
        {
            int numAudio = 0;

            if (physicalAsset != null)
            {
                object obj = null;

                if (physicalAsset.Properties != null)
                {
                    if (physicalAsset.Properties.TryGetValue("NumAudio", out obj))
                    {
                        // The (int) cast unboxes, so the property must hold a boxed int exactly. A
                        // long or a string there throws InvalidCastException.
                        numAudio = (int)obj;
                    }
                }
            }

            return numAudio;
        }

        /// <summary>
        /// Follows the same path as GetNumOfAudioTrack but reads NumVideo.
        /// </summary>
        private int GetNumOfVideoTrack(ServicesAsset logicalAsset)
        {
            int numVideo = 0;

            if (logicalAsset != null)
            {
                Asset physicalAsset = GetPhysicalAsset(logicalAsset);
                numVideo = GetNumOfVideoTrack(physicalAsset);
            }

            return numVideo;
        }

        private int GetNumOfVideoTrack(Asset physicalAsset)
        {
            int numVideo = 0;

            if (physicalAsset != null)
            {
                object obj = null;

                if (physicalAsset.Properties != null)
                {
                    if (physicalAsset.Properties.TryGetValue("NumVideo", out obj))
                    {
                        // The same unboxing rule applies here: only a boxed int is accepted.
                        numVideo = (int)obj;
                    }
                }
            }

            return numVideo;
        }

        private VideoFormat GetFormat(string strStratusServer, string strLogicalUri)
        {
            ServicesAsset logicalAsset = GetLogicalAsset(strStratusServer, strLogicalUri);
            VideoFormat resultValue = GetFormat(logicalAsset);
            return resultValue;
        }
        
        /// <summary>
        /// Reads the Format property and returns its VideoFormat member. Null when the asset or the
        /// property is missing, and a value that is not a Format throws on the cast.
        /// </summary>
        private VideoFormat GetFormat(ServicesAsset logicalAsset)
        {
            VideoFormat resultValue = null;

            if (logicalAsset != null)
            {
                object obj = new object();
                if (logicalAsset.TryGetValue(WellKnownProperties.Format.PropertyName, ref obj))
                {
                    resultValue = ((Format)obj).VideoFormat;
                }
            }

            return resultValue;
        }
    }
}
