/*
 * Implements both drop-target interfaces on one object by reducing every entry point to three
 * routines that share the factory passed in. A query or read wraps its source, a COM data object
 * or a raw HGLOBAL, in a HelperGenerator, obtains the id list from it and checks each id with the
 * authorizer the factory supplies for the requested data type. Reads then turn each id's string
 * into an item with the factory's generator. Every routine catches all exceptions and reports
 * false or null instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using Atlas.Framework.Controls;

namespace ALPEdiusShareServer
{
    class ALPEdiusDropTargetImpl : IALPEdiusDropTarget, IALPEdiusDropTarget2
    {
        readonly ALPEdiusShareFactory m_factory;
        internal ALPEdiusDropTargetImpl(ALPEdiusShareFactory factory)
        {
            m_factory = factory;
        }

        bool QueryGetDataImpl(HelperGenerator helpGen, ALPDataType dataType)
        {
            try
            {
                if (helpGen == null)
                {
                    return false;
                }
                Guid guidType = m_factory.GetID(dataType);
                ClipboardHelper ids = helpGen.Create();
                bool ret = false;

                // The answer is true only when at least one id is present and each one passes; the
                // first rejected id returns false at once, and an empty list leaves ret false. Ids
                // {A accepted, B rejected} give false at B.
                if (ids != null)
                {
                    ItemAuthorizer auth = m_factory.GetItemAuthorizer(dataType);

                    foreach (KeyValuePair<Guid, string> idItem in ids.Ids)
                    {
                        if (auth(idItem, guidType))
                        {
                            ret = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                return ret;
            }
            catch
            {
                // Parse failures, binder rejections, COM errors and exceptions from the factory or
                // authorizer all end here as "cannot accept".
                return false;
            }
        }

        IEnumData GetDataImpl(HelperGenerator helpGen, ALPDataType dataType)
        {
            try
            {
                if (helpGen == null)
                {
                    return null;
                }

                Guid guidType = m_factory.GetID(dataType);
                ClipboardHelper ids = helpGen.Create();

                if (ids != null)
                {
                    ItemGenerator itemGen = m_factory.GetItemGenerator(dataType);
                    ItemAuthorizer auth = m_factory.GetItemAuthorizer(dataType);

                    Type objType = typeof(object);
                    // Sized for every id; when an id is rejected its slot stays empty and index
                    // ends short of the length.
                    Array objData = Array.CreateInstance(objType, ids.Ids.Count);

                    int index = 0;

                    foreach (KeyValuePair<Guid, string> idItem in ids.Ids)
                    {
                        if (auth(idItem, guidType))
                        {
                            // The generator receives only the id's string part; the Guid is used
                            // by the authorizer alone.
                            objData.SetValue(itemGen(idItem.Value), index++);
                        }
                    }

                    // All or nothing: three ids with one rejected leave index 2 against length 3
                    // and return null. An empty list gives index 0 equal to length 0, so an empty
                    // enumeration is returned, while QueryGetDataImpl reports false for the same
                    // data.
                    return (index != objData.Length) ? null : new EnumDataImpl(objData);
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        IEnumData GetDataFromPackedDataImpl(string strPackedData, ALPDataType dataType)
        {
            try
            {
                Array objData = Array.CreateInstance(typeof(object), 1);
                // Packed data skips the authorizer and yields exactly one item, or null if the
                // generator lookup or the generator throws.
                objData.SetValue(m_factory.GetItemGenerator(dataType)(strPackedData), 0);
                return new EnumDataImpl(objData);
            }
            catch
            {
                return null;
            }
        }


        #region IALPEdiusDropTarget メンバ

        /// <summary>
        /// Reads the drop through the COM data object, using the id-list clipboard format.
        /// </summary>
        bool IALPEdiusDropTarget.QueryGetData(IDataObject pDataObject, ALPDataType dataType)
        {
            return QueryGetDataImpl(new IDataObjectParser(pDataObject), dataType);
        }

        IEnumData IALPEdiusDropTarget.GetData(IDataObject pDataObject, ALPDataType dataType)
        {
            return GetDataImpl(new IDataObjectParser(pDataObject), dataType);
        }

        IEnumData IALPEdiusDropTarget.GetDataFromPackedData(string strPackedData, ALPDataType dataType)
        {
            return GetDataFromPackedDataImpl(strPackedData, dataType);
        }

        #endregion

        #region IALPEdiusDropTarget2 メンバ

        /// <summary>
        /// Reads from a global memory handle the caller already holds; it is only locked and read
        /// here.
        /// </summary>
        bool IALPEdiusDropTarget2.QueryGetData2(IntPtr hglobal, ALPDataType dataType)
        {
            return QueryGetDataImpl(new HGlobalParser(hglobal), dataType);
        }

        IEnumData IALPEdiusDropTarget2.GetData2(IntPtr hglobal, ALPDataType dataType)
        {
            return GetDataImpl(new HGlobalParser(hglobal), dataType);
        }

        IEnumData IALPEdiusDropTarget2.GetDataFromPackedData2(string strPackedData, ALPDataType dataType)
        {
            return GetDataFromPackedDataImpl(strPackedData, dataType);
        }

        /// <summary>
        /// Every dataType gets the same name, because all of them travel in the single id-list
        /// format.
        /// </summary>
        string IALPEdiusDropTarget2.GetFormatName(ALPDataType dataType)
        {
            return ClipboardFormats.MediaObjectIdList;
        }
        #endregion
    }
}
