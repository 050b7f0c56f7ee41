/*
 * Turns a drop into a ClipboardHelper, whose Ids the drop target reads as Guid/string pairs.
 * HelperGenerator lets callers defer that work until they are inside their own error handling.
 * IDataObjectParser asks a COM data object for the id-list clipboard format as an HGLOBAL and
 * hands the handle to HGlobalParser. HGlobalParser copies the memory out, checks a leading marker
 * Guid and deserializes the rest through a binder that limits which types may be built. Both
 * parsers return null when the data is absent or unmarked, while deserialization and COM errors
 * propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using Atlas.Framework.Controls;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using IDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace ALPEdiusShareServer
{
    #region HelperGenerator

    /// <summary>
    /// Deferred source of a ClipboardHelper; ALPEdiusDropTargetImpl calls Create once per query or
    /// read, inside a catch-all.
    /// </summary>
    abstract class HelperGenerator
    {
        public abstract ClipboardHelper Create();
    }

    #endregion


    #region HGlobalParser


    class HGlobalParser : HelperGenerator
    {
        IntPtr m_hglobal;
        /// <summary>
        /// Marker that must fill the first 16 bytes of the block; a block that starts with anything
        /// else yields null and is never deserialized.
        /// </summary>
        static Guid s_guidSerialized = new Guid("fd9ea796-3b13-4370-a679-56106bb288fb");

        [DllImport("KERNEL32.DLL", SetLastError = true)]
        public static extern IntPtr GlobalLock(IntPtr hGlobal);

        [DllImport("KERNEL32.DLL", SetLastError = true)]
        public static extern bool GlobalUnlock(IntPtr hGlobal);

        [DllImport("KERNEL32.DLL", SetLastError = true)]
        public static extern uint GlobalSize(IntPtr hGlobal);


        internal HGlobalParser(IntPtr hglobal)
        {
            m_hglobal = hglobal;
        }

        public override ClipboardHelper Create()
        {
            return Create(m_hglobal);
        }

        internal static ClipboardHelper Create(IntPtr hglobal)
        {
            ClipboardHelper ret = null;
            int sizeofGuid = Marshal.SizeOf(typeof(Guid));
            // The size comes from the handle itself and may be larger than the data written into
            // it.
            int idsize = (int)GlobalSize(hglobal);
            // A block smaller than a Guid (16 bytes) cannot hold the marker, so null is returned
            // without locking.
            if (idsize >= sizeofGuid)
            {
                IntPtr memIds = GlobalLock(hglobal);
                try
                {
                    byte[] byteGuid = new byte[sizeofGuid];
                    byte[] byteIds = new byte[idsize];
                    // The whole block is copied into managed memory while locked, so the stream
                    // below never touches the handle and the caller may free it as soon as this
                    // returns.
                    Marshal.Copy(memIds, byteIds, 0, idsize);
                    Stream mem = new MemoryStream(byteIds);
                    try
                    {
                        // Reading the marker advances the stream, so Deserialize starts at byte
                        // 16; a block that holds only the 16-byte marker leaves nothing to read
                        // and Deserialize throws.
                        int readsize = mem.Read(byteGuid, 0, sizeofGuid);

                        if (readsize == sizeofGuid)
                        {
                            Guid guidStored = new Guid(byteGuid);
                            if (s_guidSerialized.Equals(guidStored))
                            {
                                BinaryFormatter binFmt = new BinaryFormatter();
                                // The binder is set before Deserialize, so every type named in the
                                // stream is resolved through it.
                                binFmt.Binder = new ClipboardHelperBinder();

                                // `as` yields null if the root object is not a ClipboardHelper; a
                                // binder rejection surfaces here as SerializationException, which
                                // this method does not catch.
                                ret = binFmt.Deserialize(mem) as ClipboardHelper;
                            }
                        }
                    }
                    finally
                    {
                        mem.Close();
                    }
                }
                finally
                {
                    // Pairs with the GlobalLock above even when copying or deserializing throws.
                    GlobalUnlock(hglobal);
                }
            }

            return ret;
        }

        //
        // Lets the formatter make only what a drop carries: the ClipboardHelper and its ids.
        // Any other type in the stream throws SerializationException.
        //
        sealed class ClipboardHelperBinder : SerializationBinder
        {
            /// <summary>
            /// Matching compares only the full type name; the assembly name passed in is not
            /// consulted. The list and pair types are here because the helper's Ids are held as
            /// Guid/string pairs.
            /// </summary>
            static Type[] s_types = { typeof(ClipboardHelper), typeof(List<KeyValuePair<Guid, string>>), typeof(KeyValuePair<Guid, string>), typeof(Guid) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type type in s_types)
                {
                    if (type.FullName == typeName)
                    {
                        return type;
                    }
                }
                throw new SerializationException(typeName);
            }
        }
    }

    #endregion


    #region IDataObjectParser


    class IDataObjectParser : HelperGenerator
    {
        /// <summary>
        /// Request for the id-list format in global memory, built once in the static constructor
        /// and shared by every call.
        /// </summary>
        static FORMATETC s_fmt;

        static IDataObjectParser()
        {
            FORMATETC fmt = new FORMATETC();
            // GetDataFormat returns the numeric id for the name, registering the name with the
            // system when it is new; FORMATETC stores that id as a short.
            DataFormat dataFmt = DataFormats.GetDataFormat(ClipboardFormats.MediaObjectIdList);
            fmt.cfFormat = (short)dataFmt.Id; // Clipboard format
            fmt.dwAspect = DVASPECT.DVASPECT_CONTENT; // Content to be displayed
            fmt.lindex = -1; // Currently, all data
            fmt.ptd = IntPtr.Zero; // Target Device
            fmt.tymed = TYMED.TYMED_HGLOBAL; // Structure to be passed
            s_fmt = fmt;
        }

        IDataObject m_pDataObject;
        internal IDataObjectParser(IDataObject pDataObject)
        {
            m_pDataObject = pDataObject;
        }

        [DllImport("OLE32.DLL")]
        public static extern void ReleaseStgMedium(ref STGMEDIUM medium);

        public override ClipboardHelper Create()
        {
            return Create(m_pDataObject);
        }

        internal static ClipboardHelper Create(IDataObject pDataObject)
        {
            // FORMATETC is a struct, so QueryGetData and GetData receive this copy by ref and the
            // shared s_fmt stays untouched.
            FORMATETC fmt = s_fmt;

            if (pDataObject == null)
            {
                return null;
            }
            // Only S_OK (0) counts as available; S_FALSE or any error HRESULT returns null before
            // GetData is tried.
            int istatus = pDataObject.QueryGetData(ref fmt);
            if (istatus != 0)
            {
                return null;
            }

            STGMEDIUM medium;
            ClipboardHelper ret = null;

            // A failing HRESULT here is raised by interop as an exception; the try starts only
            // after medium has been filled, so that path releases nothing.
            pDataObject.GetData(ref fmt, out medium);
            try
            {
                // Only a non-null HGLOBAL medium is parsed; any other storage type yields null but
                // is still released below.
                if (TYMED.TYMED_HGLOBAL == medium.tymed && IntPtr.Zero != medium.unionmember)
                {
                    ret = HGlobalParser.Create(medium.unionmember);
                }
            }
            finally
            {
                // Frees the medium and its HGLOBAL; this can follow parsing because HGlobalParser
                // has already copied the bytes into managed memory.
                ReleaseStgMedium(ref medium);
            }

            return ret;
        }
    }

    #endregion
}
