/*
 * Declares the COM interfaces for the items a drop yields and for walking through them. IALPData
 * tags an item with its ALPDataType and a packedData string, and IEnumData steps through a result
 * set with MoveNext, GetCurrent and Reset. ISDBData is a record of editable fields with status
 * checks and a commit that reports success as a bool. IK2Asset describes an asset by xml, uri and
 * a primary host with an optional secondary one. ICryptSTRATUSPassword has the same password
 * encode and decode pair as IALPEdiusShareFactory.
 */
using System;
using System.Runtime.InteropServices;

namespace ALPEdiusShareServer
{
    [Guid("CA68EECD-8FFD-4224-86FC-34BD3CF3D51D")]
    public interface ISDBData
    {
        string Availability { get; set; }

        string Category { get; set; }

        string Clip { get; set; }

        string ClipMarks { get; set; }

        DateTime Created { get; set; }

        string Creator { get; set; }

        string Description { get; set; }

        string duration { get; set; }

        bool Editing { get; set; }

        string EditorialDuration { get; set; }

        string Id { get; set; }

        string ItemID { get; set; }

        string MarkIn { get; set; }

        string MarkOut { get; set; }

        string MediaBin { get; set; }

        string MediaDuration { get; set; }

        string MediaID { get; set; }

        string MfUrn { get; set; }

        DateTime Modified { get; set; }

        string MosID { get; set; }

        bool Protected { get; set; }

        string Ready { get; set; }

        string Sound { get; set; }

        string StartTC { get; set; }

        string Status { get; set; }

        string StoryID { get; set; }

        string StoryMarks { get; set; }

        string Title { get; set; }

        bool IsOnAir();

        bool IsRaw();

        bool IsReady();

        void SetReady(bool bReady);

        bool CommitToSDB();
    }

    /// <summary>
    /// Interface to get asset information.
    /// </summary>
    [Guid("83FE2D5C-4718-4581-A901-55342A4C67A7")]
    public interface IK2Asset
    {
        string xml { get; }

        string uri { get; }

        string host { get; }

        string secondaryHost { get; }

        /// <summary>
        /// Compares the given host against the asset's host by address; the secondary host has its
        /// own comparison below.
        /// </summary>
        bool CompareHostByAddress(string strHost);

        bool CompareSecondaryHostByAddress(string strHost);

        /// <summary>
        /// Tells whether the secondary host members apply to this asset.
        /// </summary>
        bool hasSecondaryHost { get; }
    }

    [Guid("0BB423B4-4437-4703-9B29-321EF5B0B1C0")]
    public interface IALPData
    {
        ALPDataType type { get; }

        string packedData { get; }
    }

    [Guid("05BC9E32-733B-4CD8-879C-1E611597CE79")]
    public interface IEnumData
    {
        bool MoveNext();

        IALPData GetCurrent();

        void Reset();
    }

    [Guid("D6B25A34-AF24-47F9-B34F-E1CCE35ADA72")]
    public interface ICryptSTRATUSPassword
    {
        String DecodeSTRATUSLoginPassword(String encryptedString);

        String EncodeSTRATUSLoginPassword(String nonEncryptedString);
    }
}
