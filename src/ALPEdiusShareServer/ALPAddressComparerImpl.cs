using System;
using System.Collections.Generic;
using System.Net;

namespace ALPEdiusShareServer
{
    // 
    // This class will be used to determine host is same or not with contained network address (NIC).
    // This works as a wrapper of IPAddress[].
    //
    internal class ALPAddressComparerImpl : IALPAddressComparer, IALPData
    {
        //
        // IP[] as a return of Dns.GetHostAddresses()
        //
        private IPAddress[] m_pAddr;

        //
        // Address used to initialize this class
        //
        private string m_strAddress;

        //
        // Initializer.
        //
        //  Parameters:
        //      strAddress
        //          Target IP address or name for the target.
        //          Additional info: This parameter can also be a multi-NIC format like "10.1.2.3|172.16.4.5"
        //
        internal ALPAddressComparerImpl( string strAddress )
        {
            // The original string is kept so that packedData can return it unchanged, even when
            // resolution fails.
            m_strAddress = strAddress;
            if( !string.IsNullOrEmpty( m_strAddress ) )
            {
                try
                {
                    // Each name of a multi-NIC list is resolved on its own. A DNS failure is
                    // swallowed and leaves m_pAddr null. Such an instance then never compares
                    // equal to anything, not even to itself.
                    List<IPAddress> addrs = new List<IPAddress>();
                    foreach( string strName in m_strAddress.Split( '|' ) )
                        addrs.AddRange( Dns.GetHostAddresses( strName ) );
                    m_pAddr = addrs.ToArray();
                }
                catch
                {
                    m_pAddr = null;
                }
            }
            else
            {
                m_pAddr = null;
            }
        }

        // 
        // Get the type of this instance.
        //  Return value:
        //      ALPDataType.AddressComparer.
        //
        public ALPDataType type
        {
            get
            {
                return ALPDataType.AddressComparer;
            }
        }

        // 
        // This method generally returns the same value as parameter of the initializer.
        //  Return value:
        //      Returns the same string as the argument used for initializer.
        //
        public string packedData
        {
            get
            {
                return m_strAddress;
            }
        }

        // 
        // Check equality.
        //  Parameters:
        //      strAddress
        //          Target HOST name for the target to compare.
        //          Additional info: This parameter can also be a multi-NIC format like "10.1.2.3|172.16.4.5"
        //  Return value:
        //      true if the given address seems to be equal.
        //      Otherwise returns false.
        //
        public bool CompareByName( string strAddress )
        {
            // Every call resolves the other name again through a new instance. The results are not
            // cached.
            return CompareObject( new ALPAddressComparerImpl( strAddress ) );
        }
        
        // 
        // Internal use.
        // Check with ALPAddressComparerImpl object.
        //
        internal bool CompareObject( ALPAddressComparerImpl acOther )
        {
          // When either side is null or failed to resolve, the result is false, so "unknown" is
          // treated as "different".
          if( ( m_pAddr == null ) || ( acOther == null ) || ( acOther.m_pAddr == null ) )
            return false;
          // The hosts count as the same if any one address on each side is equal, which lets
          // multi-NIC hosts match on any shared address. The cost is the product of the two
          // address counts.
          foreach( IPAddress addr1 in this.m_pAddr )
          {
            foreach( IPAddress addr2 in acOther.m_pAddr )
            {
              if( addr1.Equals( addr2 ) )
                return true;
            }
          }
          return false;
        }
    }
}
