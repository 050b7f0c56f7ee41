/*
 * COM interface that matches an address string by name and returns a bool.
 */
using System;
using System.Runtime.InteropServices;

namespace ALPEdiusShareServer
{
    [Guid("3F10A730-1375-40C0-BA9E-452DF53C5A2A")]
    public interface IALPAddressComparer
    {
        bool CompareByName(string strAddress);
    }
}
