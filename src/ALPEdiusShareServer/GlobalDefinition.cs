namespace ALPEdiusShareServer
{
    /// <summary>
    /// These numeric values cross the COM boundary, so do not renumber them.
    /// </summary>
    public enum ALPDataType
    {
        K2Asset = 0,
        SDB = 1,
        Location = 2,
        Format = 3,
        AddressComparer = 4,
        ClipMarker = 5,
        ClipMarkerList = 6,
        ClipMarkerEvent = 7,
        ClipMarkerWatcher = 8
    }

    public enum ALPClipMarkerNotificationType 
    {
        Unknown = -1,
        Data = 0,
        Added = 1,
        Modified = 2,
        Deleted = 3,
        Common = 4
    }

    /// <summary>
    /// Values matter, not order: Description is 1 though declared after Created and Modified. -1
    /// stays apart from the field values, which start at 0.
    /// </summary>
    public enum ALPClipMarkerDataType
    {
        NotificationType = -1,

        Id = 0,
        Created = 2,
        Modified = 3,
        Description = 1,
        Creator =4,
        In = 5,
        InTc = 6,
        Out = 7,
        OutTc = 8,
        Name = 9,
        Keywords = 10,
        Rating = 11,
        PrimaryAngle = 12,
        Subclip = 13,
        ThumbnailUri = 14,
        ParentId = 15,
        ProxyPath = 16
    }

    /// <summary>
    /// -1 lies outside the 0-based item indexes, so it cannot collide with a regular item.
    /// </summary>
    public enum ALPClipMarkerListSpecialIndexType
    {
        CommonData = -1
    }

    /// <summary>Video formats under consideration in this library.</summary>
    public enum ALPVideoFormatType
    {
        /// <summary>
        /// In each format enum, Default (-1) means no specific value. Real values start at 0.
        /// </summary>
        Default = -1,
        _480i = 0,
        _576i = 1,
        _720p = 2,
        _1080i = 3,
    }

    /// <summary>Compression formats under consideration in this library.</summary>
    public enum ALPCompressionFormatType
    {
        Default = -1,
        MPEG2 = 0,
        IMX30 = 1,
        IMX40 = 2,
        IMX50 = 3,
        DVCPRO = 4,
        DVCPRO_50 = 5,
        DVCPRO_HD = 6,
        AVCI_50 = 7,
        AVCI_100 = 8,
        AVCHD = 9,
        DVCAM = 10,
    }

    /// <summary>Resolutions under consideration in this library.</summary>
    public enum ALPVidResolutionType
    {
        Default = -1,
        _720x480 = 0,
        _720x512 = 1,
        _720x576 = 2,
        _720x608 = 3,
        _960x720 = 4,
        _1280x720 = 5,
        _1280x1080 = 6,
        _1440x1080 = 7,
        _1920x1080 = 8,
    }

    /// <summary>Video aspects under consideration in this library.</summary>
    public enum ALPVideoAspectsType
    {
        Default = -1,
        _4_3 = 0,
        _16_9 = 1,
    }

    /// <summary>Gop structures under consideration in this library.</summary>
    public enum ALPGopStructureType
    {
        Default = -1,
        Long_GOP = 0,
        I_Frame = 1,
    }

    /// <summary>Reference standards under consideration in this library.</summary>
    public enum ALPReferenceStandardType
    {
        Default = -1,
        PAL = 0,
        NTSC = 1,
    }

    /// <summary>Audio formats under consideration in this library.</summary>
    public enum ALPAudioFormatType
    {
        Default = -1,
        PCM_16bits = 0,
        PCM_24bits = 1,
    }

    /// <summary>Chroma format under consideration in this library.</summary>
    public enum ALPChromaFormatType
    {
        Default = -1,
        _4_2_0 = 0,
        _4_1_1 = 1,
        _4_2_2 = 2,
    }

    /// <summary>Digital reference levels under consideration in this library.</summary>
    public enum ALPDigitalRefLevelType
    {
        Default = -1,
        /// <summary>
        /// Values do not follow level order: 16 dBFS got 3, after 12 dBFS.
        /// </summary>
        _20dBFS = 0,
        _18dBFS = 1,
        _12dBFS = 2,
        _16dBFS = 3,
    }

    /// <summary>Time code formats under consideration in this library.</summary>
    public enum ALPTimeCodeFormatType
    {
        Default = -1,
        NonDropFrame = 0,
        DropFrame = 1,
    }
}
