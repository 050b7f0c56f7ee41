using System;
using System.Threading;
using Atlas.Framework.Plugins.ServicesDataModel;
using Atlas.SoftwareConfiguration.Services.Contracts;
using Atlas.SoftwareConfiguration.Services.K2ConfigService;

namespace ALPEdiusShareServer
{
    //
    // Implementation of base object of K2 asset object.
    //
    internal abstract class K2AssetBaseImpl : IK2Asset, IALPData
    {
        //
        // Packed data
        //
        private string m_strPackedData;

        //
        // Get XML information
        //
        protected abstract string _GetXml();

        //
        // Get URI
        //
        protected abstract string _GetUri();

        //
        // Get host
        //
        protected abstract string _GetHost();

        //
        // Get secondary host
        //
        protected abstract string _GetSecondaryHost();

        //
        // Determine whether the secondary host is specified.
        //
        protected abstract bool _HasSecondaryHost();

        //
        // Initializer
        //
        internal K2AssetBaseImpl( string strPackedData )
        {
            // The packed string is stored as given and returned unchanged by packedData. It is
            // never parsed or checked against the other fields.
            m_strPackedData = strPackedData;
        }

        //
        // Get the type of this object.
        //  Return value:
        //      Type of this object.
        //
        ALPDataType IALPData.type
        {
            get
            {
                return ALPDataType.K2Asset;
            }
        }

        //
        // Get the information of this object in the packed data representation.
        //  Return value:
        //      The information of this object in the packed data representation.
        //
        //
        //  Remarks:
        //      It is possible to store the result of this method as a string and to obtain an object with the same state later 
        //      by passing the stored result to the initializer of this class.
        //
        //      Note that it is unpredictable whether the same data can be used with newer versions of SDK, because this method
        //      is not obsolete. Of course, prediction is unnecessary if everything works as expected.
        //
        string IALPData.packedData
        {
            get
            {
                return m_strPackedData;
            }
        }

        // 
        // Get XML information
        //  Return value:
        //      Structure information of K2 asset as a XML string.
        //
        string IK2Asset.xml
        {
            get
            {
                return _GetXml();
            }
        }

        // 
        // Get URI
        //  Return value:
        //      K2 URI of this asset.
        //
        string IK2Asset.uri
        {
            get
            {
                return _GetUri();
            }
        }

        // 
        // Get host
        //  Return value:
        //      Host name where the media of this object is deployed.
        //
        string IK2Asset.host
        {
            get
            {
                return _GetHost();
            }
        }

        // 
        // Get secondary host
        //  Return value:
        //      Host name where the media of this object is deployed.
        //
        string IK2Asset.secondaryHost
        {
            get
            {
                return _GetSecondaryHost();
            }
        }

        // 
        // Compare host.
        //  Parameters:
        //      strSrcHost
        //          First host for comparison.
        //          Additional info: This parameter can also be a multi-NIC format like "10.1.2.3|172.16.4.5"
        //  Return value:
        //      Returns true if host name path is same as the parameter.
        //      Otherwise returns false.
        //
        bool IK2Asset.CompareHostByAddress( string strHost )
        {
            // Compares by resolved IP addresses rather than by name text, so one host written as a
            // name and as an address can match. A null or unresolvable host gives false.
            return ALPLocationImpl.CompareHostByAddress( _GetHost(), strHost );
        }

        // 
        // Compare host.
        //  Parameters:
        //      strSrcHost
        //          First host for comparison.
        //          Additional info: This parameter can also be a multi-NIC format like "10.1.2.3|172.16.4.5"
        //  Return value:
        //      Returns true if host name path is same as the parameter.
        //      Otherwise returns false.
        //
        bool IK2Asset.CompareSecondaryHostByAddress( string strSecondaryHost )
        {
            // When there is no secondary host, the value is null or empty, so this comparison
            // always returns false.
            return ALPLocationImpl.CompareHostByAddress( _GetSecondaryHost(), strSecondaryHost );
        }

        // 
        // Determine whether the secondary host is specified.
        //  Return value:
        //      Secondary host is specified if true. Otherwise false is returned.
        //
        bool IK2Asset.hasSecondaryHost
        {
            get
            {
                return _HasSecondaryHost();
            }
        }
    }

    //
    // Implementation of K2 logical asset object.
    // It's assumed that K2 logical asset object is associated with some K2 Playlist.
    //
    internal class K2LogicalAssetImpl : K2AssetBaseImpl
    {
        //
        // Host name
        //
        private string m_strHost;

        //
        // K2 URI
        //
        private string m_strK2Uri;

        //
        // Secondary host name
        //
        private string m_strSecondaryHost;

        //
        // True if secondary host is specified.
        //
        private bool m_bHasSecondaryHost;

        internal K2LogicalAssetImpl( string strHost, string strPath, string strName, string strPackedData ) : base( strPackedData )
        {
            this.m_strHost = strHost;
            // The URI embeds the host between a double slash and the path. For example, host
            // "srv", path "bin", name "clip" gives "edl/cmf//srv/bin/clip". A null part becomes
            // empty, as String.Format does with null arguments.
            this.m_strK2Uri = String.Format( "edl/cmf//{0}/{1}/{2}", strHost, strPath, strName );
            this.m_bHasSecondaryHost = false;
        }

        /// <summary>
        /// This overload always reports a secondary host as present, even when strSecondaryHost is
        /// null or empty. Callers should pass it only when they really have one.
        /// </summary>
        internal K2LogicalAssetImpl( string strHost, string strSecondaryHost, string strPath, string strName, string strPackedData ) : base( strPackedData )
        {
            this.m_strHost = strHost;
            this.m_strK2Uri = String.Format( "edl/cmf//{0}/{1}/{2}", strHost, strPath, strName );
            this.m_strSecondaryHost = strSecondaryHost;
            this.m_bHasSecondaryHost = true;
        }

        // 
        // Get XML information
        //  Return value:
        //      Structure information of K2 asset as a XML string.
        //
        protected override string _GetXml()
        {
            // A logical asset carries no EDL XML, so consumers of xml must accept null.
            return null;
        }

        // 
        // Get URI
        //  Return value:
        //      K2 URI of this asset.
        //
        protected override string _GetUri()
        {
            return m_strK2Uri;
        }

        // 
        // Get source host
        //  Return value:
        //      Host name where the media of this object is deployed.
        //
        protected override string _GetHost()
        {
            return m_strHost;
        }

        // 
        // Get secondary source host
        //  Return value:
        //      Host name where the media of this object is deployed.
        //
        protected override string _GetSecondaryHost()
        {
            return this.m_strSecondaryHost;
        }

        // 
        // Determine whether the secondary host is specified.
        //  Return value:
        //      Secondary host is specified if true. Otherwise false is returned.
        //
        protected override bool _HasSecondaryHost()
        {
            return this.m_bHasSecondaryHost;
        }
    }

    //
    // Implementation of K2 asset object.
    // It's assumed that K2 asset object is associated with some services asset.
    //
    internal class K2AssetImpl : K2AssetBaseImpl
    {
        //
        // Concrete data
        //
        private ServicesAsset m_saData;

        //
        // Object to protect service with lock
        //
        private object m_objLock;

        //
        // Secondary host name
        //
        private string m_strSecondaryHost;

        //
        // True if secondary host is specified.
        //
        private bool m_bHasSecondaryHost;

        //
        // Initializer
        //
        internal K2AssetImpl( ServicesAsset saData, string strPackedData, object objLock ) : base( strPackedData )
        {
            // The lock object is supplied by the caller and may be shared with other objects that
            // use the same ServicesAsset. Every read of m_saData below takes it.
            m_saData = saData;
            m_objLock = objLock;
            // The default is an empty string rather than null. With no secondary host,
            // secondaryHost returns "" and hasSecondaryHost returns false.
            m_strSecondaryHost = "";
            m_bHasSecondaryHost = false;

            // Find secondary host name
            string strSecondaryHost = FindSecondaryHost();
            // The lookup runs in the constructor, so building an asset queries the SAN
            // configuration service while holding m_objLock.
            if( strSecondaryHost != null )
            {
                m_strSecondaryHost = strSecondaryHost;
                m_bHasSecondaryHost = true;
            }
        }

        // 
        // Get XML information
        //  Return value:
        //      Structure information of K2 asset as a XML string.
        //
        protected override string _GetXml()
        {
            bool bLocked = false;
            string strResult;

            try
            {
                // The ref-bool overload of Monitor.Enter sets bLocked only once the lock is really
                // taken. The finally block therefore never releases a lock this thread does not
                // hold.
                Monitor.Enter( m_objLock, ref bLocked );

                strResult = m_saData.Edl;
                return strResult;
            }
            finally
            {
                if( bLocked )
                    Monitor.Exit( m_objLock );
            }
        }

        // 
        // Get URI
        //  Return value:
        //      K2 URI of this asset.
        //
        protected override string _GetUri()
        {
            bool bLocked = false;
            string strResult;

            try
            {
                Monitor.Enter( m_objLock, ref bLocked );

                strResult = m_saData.K2Uri;
                return strResult;
            }
            finally
            {
                if( bLocked )
                    Monitor.Exit( m_objLock );
            }
        }

        // 
        // Get source host
        //  Return value:
        //      Host name where the media of this object is deployed.
        //
        protected override string _GetHost()
        {
            bool bLocked = false;
            string strResult;

            try
            {
                Monitor.Enter( m_objLock, ref bLocked );

                strResult = m_saData.LocationName;
                return strResult;
            }
            finally
            {
                if( bLocked )
                    Monitor.Exit( m_objLock );
            }
        }

        // 
        // Get secondary source host
        //  Return value:
        //      Host name where the media of this object is deployed.
        //
        protected override string _GetSecondaryHost()
        {
            bool bLocked = false;
            string strResult;

            try
            {
                Monitor.Enter( m_objLock, ref bLocked );

                // The secondary host is fixed at construction. The lock here only keeps this read
                // consistent with other holders of the shared lock object.
                strResult = this.m_strSecondaryHost;
                return strResult;
            }
            finally
            {
                if( bLocked )
                    Monitor.Exit( m_objLock );
            }
        }

        // 
        // Determine whether the secondary host is specified.
        //  Return value:
        //      Secondary host is specified if true. Otherwise false is returned.
        //
        protected override bool _HasSecondaryHost()
        {
            bool bLocked = false;
            bool bResult;

            try
            {
                Monitor.Enter( m_objLock, ref bLocked );

                bResult = this.m_bHasSecondaryHost;
                return bResult;
            }
            finally
            {
                if( bLocked )
                    Monitor.Exit( m_objLock );
            }
        }

        // 
        // Look up secondary host name
        //
        protected string FindSecondaryHost()
        {
            // The lock is held for the whole SAN query, including network calls. Any other thread
            // waiting on the same lock object blocks until the query finishes.
            bool bLocked = false;

            try
            {
                Monitor.Enter( m_objLock, ref bLocked );

                try
                {
                    IK2ConfigServiceAgent pdbsa = new K2ConfigServiceAgent();
                    if( pdbsa != null )
                    {
                        //Get all SANS
                        K2SANList sanList = pdbsa.GetAllSANs();
                        foreach( K2SAN san in sanList )
                        {
                            bool foundMainCategory = false;
                            //Pass the SANs unique identifier to get all the devices
                            K2SANDeviceList sanDevices = pdbsa.GetSANDevices( san.SANUniqueId );
                            foreach( K2SANDevice eachDevice in sanDevices )
                            {
                                //if so, Get the iSCSI Bridge device configuration information.
                                if( eachDevice.K2DeviceTypeProperty == K2SANDeviceType.iSCSIBridge )
                                {
                                    //Loop On Software roles of the device and check for Probe Master role
                                    bool isBridgeWorkProbeMasterOrMain = false;
                                    foreach( K2SANConfigSoftwareRole eachDeviceSoftwareRole in eachDevice.SoftwareRoles )
                                    {
                                        if( eachDeviceSoftwareRole.K2SoftwareRoleTypeProperty == K2SANRoleType.FTPProbeMaster )
                                        {
                                            isBridgeWorkProbeMasterOrMain = true;
                                            break;
                                        }
                                    }

                                    //Workgroup Category
                                    if( isBridgeWorkProbeMasterOrMain )
                                    {
                                        if( eachDevice.DeviceConfig.K2iSCSIBridgeConfigurationProperty == null )
                                        {
                                            if( foundMainCategory )
                                                return eachDevice.Name;
                                            else if( m_saData.LocationName == eachDevice.Name )
                                                foundMainCategory = true;
                                        }
                                        else
                                        {
                                            if( eachDevice.DeviceConfig.K2iSCSIBridgeConfigurationProperty.IsPrimary )
                                            {
                                                if( m_saData.LocationName == eachDevice.Name )
                                                    foundMainCategory = true;
                                            }
                                            else
                                            {
                                                if( foundMainCategory )
                                                    return eachDevice.Name;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                return null;
            }
            finally
            {
                if( bLocked )
                    Monitor.Exit( m_objLock );
            }
        }
    }
}
