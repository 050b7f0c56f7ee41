/*
 * COM interface over a clip-marker list, exposing a count, indexed items and an Update call.
 */
using System;
using System.Runtime.InteropServices;

namespace ALPEdiusShareServer
{
    [Guid("569CA5C8-1DA8-42BA-BDF2-EB3305922CA7")]
    public interface IALPClipMarkerList
    {
        int count { get; } // valid item count

        IALPClipMarker GetItem(int nIndex);

        void Update();
    }
}
