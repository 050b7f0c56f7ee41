/*
 * COM interface that returns one clip-marker field, selected by ALPClipMarkerDataType, as an
 * object.
 */
using System;
using System.Runtime.InteropServices;

namespace ALPEdiusShareServer
{
    [Guid("D8C4AFD7-B8B9-47C8-988D-6907F8829F65")]
    public interface IALPClipMarker
    {
        object GetData(ALPClipMarkerDataType cmdType);
    }
}
