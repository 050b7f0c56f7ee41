using System;

using Atlas.SoftwareConfiguration.Services.Contracts;
using Atlas.SoftwareConfiguration.Services.K2ConfigService;

namespace ALPEdiusShareServer
{
    //
    // Implementation of location object.
    //
    internal class ALPLocationImpl : IALPLocation, IALPData
    {
        //
        // Location info
        //
        private string m_strHostName;
        private string m_strFtpName;
        private string m_strDrive;
        private string m_strBin;

        private string m_strSecondaryFtpName;
        private bool m_bHasSecondaryFtpName;

        //
        // Initializer for the location object.
        //
        internal ALPLocationImpl( string strHostName, string strFtpName, string strDrive, string strBin )
        {
            //
            // Store location info
            //
            m_strHostName = strHostName;
            // Either name may be empty; whichever one is present is copied into the other below,
            // so when at least one was given, both the host and the FTP name end up set.
            m_strFtpName = strFtpName;
            m_strDrive = strDrive;
            m_strBin = strBin;

            //
            // Supply the lackings
            //
            if( String.IsNullOrEmpty( m_strFtpName ) )
                m_strFtpName = m_strHostName;
            else if( String.IsNullOrEmpty( m_strHostName ) )
                m_strHostName = m_strFtpName;

            //
            // Look up secondary FTP
            //
            if( !String.IsNullOrEmpty( m_strFtpName ) )
            {
                // The secondary name is looked up once, at construction, and never refreshed. A
                // failed or empty lookup leaves the secondary name null and hasSecondaryFtpName
                // false.
                m_strSecondaryFtpName = FindSecondaryFTPHost( m_strFtpName );
                m_bHasSecondaryFtpName = !string.IsNullOrEmpty( m_strSecondaryFtpName );
            }
        }

        //
        // Initializer for the location object.
        //
        private ALPLocationImpl( string[] pstrData ) : this( 1 <= pstrData.Length ? pstrData[0] : null, 2 <= pstrData.Length ? pstrData[1] : null, 3 <= pstrData.Length ? pstrData[2] : null, 4 <= pstrData.Length ? pstrData[3] : null )
        {
            /* ALPLocationImpl( string, string, string, string ) will be called before we come here. */
        }

        //
        // Initializer for the location object.
        //
        //   Parameters:
        //     strPackedData
        //       Location info in the external representation.
        //
        internal ALPLocationImpl( string strPackedData ) : this( strPackedData.Split( new char[] { '/' }, 4 ) )
        {
            /* ALPLocationImpl( string[] ) will be called before we come here. */
        }

        //
        // Get the type of this object.
        //  Return value:
        //      Type of this object.
        //
        public ALPDataType type
        {
            get
            {
                return ALPDataType.Location;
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
        public string packedData
        {
            get
            {
                string strResult;

                // A null host is written as an empty string, so the packed form always begins with
                // the host field, even when that field is empty.
                strResult = ( m_strHostName != null ) ? m_strHostName : "";

                // Fields are written only up to the last non-empty one. Intermediate nulls become
                // empty slots, so that parsing with Split('/', 4) puts each value back in its
                // original position. For example, host "h", ftp null, drive "D", bin "" packs to
                // "h//D".
                if( !String.IsNullOrEmpty( m_strBin ) )
                    strResult += "/" + ( ( m_strFtpName != null ) ? m_strFtpName : "" ) + "/" + ( ( m_strDrive != null ) ? m_strDrive : "" ) + "/" + m_strBin;
                else if( !String.IsNullOrEmpty( m_strDrive ) )
                    strResult += "/" + ( ( m_strFtpName != null ) ? m_strFtpName : "" ) + "/" + m_strDrive;
                else if( !String.IsNullOrEmpty( m_strFtpName ) && ( strResult != m_strFtpName ) )
                    strResult += "/" + m_strFtpName;

                return strResult;
            }
        }

        //
        // Get host name
        //  Return value:
        //      Target host name.
        //
        public string hostName
        {
            get
            {
                return m_strHostName;
            }
        }

        //
        // Get FTP name
        //  Return value:
        //      Target FTP name.
        //
        public string ftpName
        {
            get
            {
                return m_strFtpName;
            }
        }

        //
        // Get bin name
        //  Return value:
        //      Target bin name.
        //
        public string binName
        {
            get
            {
                return m_strBin;
            }
        }

        //
        // Get drive name
        //  Return value:
        //      Target drive name.
        //
        public string driveName
        {
            get
            {
                return m_strDrive;
            }
        }

        //
        // Get secondary FTP name
        //  Return value:
        //      Target secondary FTP name.
        //
        public string secondaryFtpName
        {
            get
            {
                return m_strSecondaryFtpName;
            }
        }

        //
        // Determine whether the secondary FTP host is specified.
        //  Return value:
        //      Host name for sec FTP is specified if true. Otherwise false is returned.
        //
        public bool hasSecondaryFtpName
        {
            get
            {
                return m_bHasSecondaryFtpName;
            }
        }

        // 
        // Compare host name.
        //  Parameters:
        //      strHost
        //          strHost name for comparison.
        //          Additional info: This parameter can also be a multi-NIC format like "10.1.2.3|172.16.4.5"
        //  Return value:
        //      Returns true if host name path is same as the parameter.
        //      Otherwise returns false.
        //
        public bool CompareHostByAddress( string strHost )
        {
            // This compares by the FTP name rather than the host name. After construction the two
            // differ only when both were given explicitly.
            return CompareHostByAddress( ftpName, strHost );
        }

        // 
        // Compare host.
        //  Parameters:
        //      strSrcHost
        //          First host for comparison.
        //          Additional info: This parameter can also be a multi-NIC format like "10.1.2.3|172.16.4.5"
        //      strDestHost
        //          Second host for comparison.
        //          Additional info: This parameter can also be a multi-NIC format like "10.1.2.3|172.16.4.5"
        //  Return value:
        //      Returns true if host name path is same as the parameter.
        //      Otherwise returns false.
        //
        internal static bool CompareHostByAddress( string strSrcHost, string strDestHost )
        {
            // Both sides are resolved through DNS on every call, so each comparison can block on
            // name resolution. An empty name or an unresolvable one always compares as false.
            return new ALPAddressComparerImpl( strSrcHost ).CompareByName( strDestHost );
        }

        // 
        // Compare secondary host name.
        //  Parameters:
        //      strHost
        //          strHost name for comparison.
        //          Additional info: This parameter can also be a multi-NIC format like "10.1.2.3|172.16.4.5"
        //  Return value:
        //      Returns true if secondary host name path is same as the parameter.
        //      Otherwise returns false.
        //
        public bool CompareSecondaryHostByAddress( string strHost )
        {
            return CompareHostByAddress( secondaryFtpName, strHost );
        }

        //
        // Find primarily secondary FTP name
        //
        protected string FindSecondaryFTPHost( string strFTPHost )
        {
            // Any failure while querying the SAN configuration is swallowed, and the method then
            // returns null, which means no secondary host.
            try
            {
                IK2ConfigServiceAgent pdbsa = new K2ConfigServiceAgent();
                if( pdbsa != null )
                {
                    //Get all SANS
                    K2SANList sanList = pdbsa.GetAllSANs();
                    foreach( K2SAN san in sanList )
                    {
                        // The flag is reset for each SAN, so the match and the secondary host it
                        // selects must come from the same SAN's device list.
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
                                    // Only iSCSI bridges that hold the FTPProbeMaster role are
                                    // considered. Other bridges are ignored, and they neither set
                                    // nor satisfy the match.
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
                                        // When a bridge has no bridge configuration, device
                                        // order decides the answer. The first such bridge
                                        // after the one whose name equals strFTPHost is
                                        // returned as the secondary.
                                        if( foundMainCategory )
                                            return eachDevice.Name;
                                        else if( strFTPHost == eachDevice.Name )
                                            foundMainCategory = true;
                                    }
                                    else
                                    {
                                        // A primary bridge can only mark the match. A non-primary
                                        // bridge seen after the match is returned. A non-primary
                                        // bridge listed before the match is skipped.
                                        if( eachDevice.DeviceConfig.K2iSCSIBridgeConfigurationProperty.IsPrimary )
                                        {
                                            // The name comparison is exact and case-sensitive. A
                                            // host given by IP address or with a different letter
                                            // case never matches here.
                                            if( strFTPHost == eachDevice.Name )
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
    }
}
