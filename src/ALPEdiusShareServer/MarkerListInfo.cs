/*
 * Pairs a marker list with a proxy file path, and turns a proxy URI into a UNC-style path.
 */
using System;
using System.IO;
using Atlas.Service.Contracts;

namespace ALPEdiusShareServer
{
    internal class MarkerListInfo
    {
        public readonly MarkerList m_markerList;
        public readonly String     m_strProxyPath;

        public static String ConvertProxyUriToPath(URI uriProxy)
        {
            if (null == uriProxy)
                return null;

            // A Location already starting with \\ is joined with AssetID. Otherwise \\ is prefixed
            // and \Proxy\ inserted; for example, srv and a1 give \\srv\Proxy\a1.
            if (uriProxy.Location.StartsWith("\\\\"))
                return Path.Combine(uriProxy.Location, uriProxy.AssetID);

            return @"\\" + uriProxy.Location + @"\Proxy\" + uriProxy.AssetID;
        }

        public MarkerListInfo(MarkerList markerList, string strProxyPath)
        {
            m_markerList = markerList;
            m_strProxyPath = strProxyPath;
        }
    }
}
