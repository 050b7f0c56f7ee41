/*
 * Declares the interfaces, each pinned to a fixed interface GUID, through which a host reads media
 * items out of drag-and-drop data. IALPEdiusDropTarget takes a COM data object and
 * IALPEdiusDropTarget2 a raw global memory handle. In both, QueryGetData answers whether a drop
 * can be accepted, GetData returns the items, and the packed-data variants build one item from a
 * string. IALPEdiusShareFactory hands out drop targets and default values such as track counts and
 * a start timecode. The location, format and asset interfaces describe the items themselves, and
 * IALPCleanupObject marks objects that are released through an explicit call.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ALPEdiusShareServer
{
    [Guid("B519A21E-1138-41CC-8463-BAF7A651C9A5")]
    public interface IALPEdiusDropTarget
    {
        /// <summary>
        /// As ALPEdiusDropTargetImpl implements it, true means at least one id is present and every
        /// id is authorized for dataType; any failure on the way reads as false.
        /// </summary>
        bool QueryGetData(IDataObject pDataObject, ALPDataType dataType);


        /// <summary>
        /// Returns null unless every id is authorized, so callers get all of the items or none of
        /// them.
        /// </summary>
        IEnumData GetData(IDataObject pDataObject, ALPDataType dataType);

        IEnumData GetDataFromPackedData(string strPackedData, ALPDataType dataType);
    }

    [Guid("CF365842-2986-483D-BFF4-3E0AE3A944FB")]
    public interface IALPEdiusDropTarget2
    {
        /// <summary>
        /// The handle stays owned by the caller; it is locked only while its bytes are copied out
        /// and is never freed by the implementation.
        /// </summary>
        bool QueryGetData2(IntPtr hglobal, ALPDataType dataType);

        IEnumData GetData2(IntPtr hglobal, ALPDataType dataType);

        IEnumData GetDataFromPackedData2(string strPackedData, ALPDataType dataType);

        /// <summary>
        /// Gives the clipboard format name under which drop data is looked up; the implementation
        /// returns the id-list name whatever dataType is passed.
        /// </summary>
        string GetFormatName(ALPDataType dataType);
    }

    [Guid("4B284EF5-791A-4546-AE16-A5420613EAC3")]
    public interface IALPLocation
    {
        string hostName { get; }

        string ftpName { get; }

        string binName { get; }

        bool CompareHostByAddress(string strHost);

        string driveName { get; }


        string secondaryFtpName { get; }

        bool CompareSecondaryHostByAddress(string strHost);

        bool hasSecondaryFtpName { get; }   


    }

    [Guid("53BFA1F9-AADC-4612-86C3-DEE85810B7F9")]
    public interface IALPFormat
    {
        ALPAudioFormatType audioFormat { get; }

        int bitRate { get; }

        ALPChromaFormatType chromaFormat { get; }

        ALPCompressionFormatType compressionFormat { get; }

        ALPDigitalRefLevelType digitalRefLevel { get; }

        ALPGopStructureType gopStructure { get; }

        ALPReferenceStandardType referenceStandard { get; }

        ALPVideoAspectsType videoAspects { get; }

        ALPVideoFormatType videoFormat { get; }

        ALPVidResolutionType videoResolution { get; }

        ALPTimeCodeFormatType tcFormat { get; }
    }

    [Guid("A7061360-D09A-4396-8099-B29D829CFCB8")]
    public interface IALPEdiusShareFactory
    {
        void Cleanup();

        IALPEdiusDropTarget CreateDropTarget();

        IALPData GetDataFromPackedData(string strPackedData, ALPDataType dataType);

        IEnumData GetTargetLocations();

        IAssetInformation CreateAssetInformation(string serverName, string assetUri);

        String DecodeSTRATUSLoginPassword(String encryptedString);

        String EncodeSTRATUSLoginPassword(String nonEncryptedString);

        String GetFTPServerInfoFromK2ServerName(String serverNameK2);

        String GetDefaultProjectLocation();

        String GetStartTimecode();

        int GetVideoTracks();

        int GetAudioTracks();

        int GetTitleTracks();

        int GetOverscanSize();

        String GetXREServerName();

        int GetXREServerPort();
    }

    /// <summary>
    /// Interface to get asset information.
    /// </summary>
    [Guid("C7CA32C2-A562-4377-9A36-D4D3F0345645")]
    public interface IAssetInformation
    {
        string type { get; }

        string uri { get; }
   
        string location { get; }

        string clipName { get; }

        bool isDropFrame { get; }

        string duration { get; }

        string startTimeCode { get; }

        string srcInTimeCode { get; }

        string srcOutTimeCode { get; }

        int framerateDenominator { get; }

        int framerateNumerator { get; }

        string timelineInTimeCode { get; }

        string timelineOutTimeCode { get; }

        int videoTrackCount { get; }

        int audioTrackCount { get; }

        int containsAssetCount { get; }

        IAssetInformation ContainsAsset(int index);
    }

    #region Cleanup helpers

    /// <summary>
    /// Interface that indicates this object doesn't want to use the finalization, but has an explicit cleanup process.
    /// </summary>
    [Guid("C3B60048-365E-4C49-9BF7-45118B88F1BF")] // {C3B60048-365E-4C49-9BF7-45118B88F1BF}
    public interface IALPCleanupObject
    {
        /// <summary>
        /// Releases all resources.
        /// </summary>
        void Cleanup();
    }

    #endregion
}
