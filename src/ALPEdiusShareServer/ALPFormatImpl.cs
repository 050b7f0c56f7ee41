/*
 * Wraps a video/audio configuration record and exposes its settings as the SDK's own format enums,
 * together with the packed string the object was created with. Each setting getter holds the
 * caller-supplied lock only long enough to read one field of the record, then translates that
 * value after releasing the lock. Exceptions during the read or the translation are swallowed.
 * Values with no matching case fall back to the enum's Default, or to 0 for the bit rate, so these
 * getters report failure only through those fallback values. The timecode getter builds on the
 * reference standard getter rather than reading the record itself.
 */
using System;
using System.Threading;

using Atlas.SoftwareConfiguration.Services.Contracts;

namespace ALPEdiusShareServer
{
    //
    // Implementation of format object.
    //
    internal class ALPFormatImpl : IALPFormat, IALPData
    {
        //
        // Contained format info
        //
        private VidAudioSettingConfigurationData m_vaconfig;

        //
        // Packed data representation.
        //
        private string m_strPackedData;

        //
        // Object to protect service with lock
        //
        private object m_objLock;

        //
        // Initializer
        //
        internal ALPFormatImpl( VidAudioSettingConfigurationData vaconfig, string strPackedData, object objLock )
        {
            // Neither argument is checked here. A null lock makes Monitor.Enter throw
            // ArgumentNullException in every setting getter, and that exception is caught, so each
            // getter then returns its fallback value.
            m_vaconfig = vaconfig;
            // Stored as given and returned unchanged by packedData; nothing here checks that it
            // describes the same settings as the record.
            m_strPackedData = strPackedData;
            // The lock is supplied by the creator, so reads of the record here are serialized
            // against any other code that locks the same object.
            m_objLock = objLock;
        }

        //
        // Get the type of this object.
        //  Return value:
        //      Type of this object.
        //
        public ALPDataType type
        {
            get
            {
                return ALPDataType.Format;
            }
        }

        //
        // Get the information of this object in the packed data representation.
        //  Return value:
        //      The information of this object in the packed data representation.
        //
        //
        //  Remarks:
        //      It is possible to store the result of this method as a string and to obtain an object with the same state later 
        //      by passing the stored result to the initializer of this class.
        //
        //      Note that it is unpredictable whether the same data can be used with newer versions of SDK, because this method
        //      is not obsolete. Of course, prediction is unnecessary if everything works as expected.
        //
        public string packedData
        {
            // No lock is taken because the packed string is assigned only in the constructor and
            // never changed afterwards.
            get
            {
                return m_strPackedData;
            }
        }

        //
        // Get audio format type.
        //  Return value:
        //      Audio foramt information.
        //
        public ALPAudioFormatType audioFormat
        {
            get
            {
                // Declared outside the try so the value read under the lock can still be
                // translated after the lock is released.
                GeneralConfigEnum.EAudioFormat eaf;

                // The outer try catches failures from acquiring the lock, reading the field or
                // translating it. The inner try/finally only takes care of releasing the lock.
                try
                {
                    // Monitor.Enter sets this to true only once the lock is actually held, so the
                    // finally block knows whether there is anything to release.
                    bool bLocked = false;
                    try
                    {
                        Monitor.Enter( m_objLock, ref bLocked );

                        eaf = m_vaconfig.AudioFormat;
                    }
                    finally
                    {
                        // Guarding Exit stops a failed Enter, such as one on a null lock, from
                        // calling Exit on a lock this thread does not own, which would throw
                        // SynchronizationLockException.
                        if( bLocked )
                            Monitor.Exit( m_objLock );
                    }

                    // Translation runs outside the lock to keep the locked section to a single
                    // field read. Any value without a case here drops through to Default below.
                    switch( eaf )
                    {
                    case GeneralConfigEnum.EAudioFormat.PCM_16bits:  return ALPAudioFormatType.PCM_16bits;
                    case GeneralConfigEnum.EAudioFormat.PCM_24bits:  return ALPAudioFormatType.PCM_24bits;
                    }
                }
                catch
                {
                }

                // Reached both when the audio format has no SDK counterpart and when the read
                // threw, so Default cannot tell the caller which of the two happened.
                return ALPAudioFormatType.Default;
            }
        }

        //
        // Get audio bit rate.
        //  Return value:
        //      Audio bit rate. If failed to obtain, returns 0.
        //
        public int bitRate
        {
            get
            {
                // Same lock pattern as the other getters, except that the raw value is returned
                // straight from inside the locked section.
                try
                {
                    bool bLocked = false;
                    try
                    {
                        Monitor.Enter( m_objLock, ref bLocked );

                        // Returning from inside the try still runs the finally, so the lock is
                        // released before the value reaches the caller. The value is passed
                        // through without any range check.
                        return m_vaconfig.BitRate;
                    }
                    finally
                    {
                        if( bLocked )
                            Monitor.Exit( m_objLock );
                    }
                }
                catch
                {
                }

                // Zero therefore means either a failed read or a record that really holds 0; the
                // caller cannot tell which.
                return 0;
            }
        }

        //
        // Get video chroma format.
        //  Return value:
        //      Video chroma format type.
        //
        public ALPChromaFormatType chromaFormat
        {
            get
            {
                GeneralConfigEnum.EChromaFormat ecf;

                try
                {
                    bool bLocked = false;
                    try
                    {
                        // Only this field read happens while the lock is held; the switch below
                        // runs after the lock has been released.
                        Monitor.Enter( m_objLock, ref bLocked );

                        ecf = m_vaconfig.ChromaFormat;
                    }
                    finally
                    {
                        if( bLocked )
                            Monitor.Exit( m_objLock );
                    }

                    // Each case maps one source member to the SDK member with the same layout
                    // name. Every other member of the source enum yields Default.
                    switch( ecf )
                    {
                    case GeneralConfigEnum.EChromaFormat._4_2_0:  return ALPChromaFormatType._4_2_0;
                    case GeneralConfigEnum.EChromaFormat._4_1_1:  return ALPChromaFormatType._4_1_1;
                    case GeneralConfigEnum.EChromaFormat._4_2_2:  return ALPChromaFormatType._4_2_2;
                    }
                }
                catch
                {
                }

                return ALPChromaFormatType.Default;
            }
        }

        //
        // Get video format.
        //  Return value:
        //      Video format type.
        //
        public ALPCompressionFormatType compressionFormat
        {
            get
            {
                GeneralConfigEnum.ECompressionFormat ecf;

                try
                {
                    bool bLocked = false;
                    try
                    {
                        Monitor.Enter( m_objLock, ref bLocked );

                        ecf = m_vaconfig.CompressionFormat;
                    }
                    finally
                    {
                        if( bLocked )
                            Monitor.Exit( m_objLock );
                    }

                    // Several names differ between the two enums, for example DVCPro50 becomes
                    // DVCPRO_50 and AVCIntra100 becomes AVCI_100. A format added to the source
                    // enum needs its own case here, or it is reported as Default.
                    switch( ecf )
                    {
                    case GeneralConfigEnum.ECompressionFormat.MPEG2:  return ALPCompressionFormatType.MPEG2;
                    case GeneralConfigEnum.ECompressionFormat.IMX30:  return ALPCompressionFormatType.IMX30;
                    case GeneralConfigEnum.ECompressionFormat.IMX40:  return ALPCompressionFormatType.IMX40;
                    case GeneralConfigEnum.ECompressionFormat.IMX50:  return ALPCompressionFormatType.IMX50;
                    case GeneralConfigEnum.ECompressionFormat.DVCPRO:  return ALPCompressionFormatType.DVCPRO;
                    case GeneralConfigEnum.ECompressionFormat.DVCPro50:  return ALPCompressionFormatType.DVCPRO_50;
                    case GeneralConfigEnum.ECompressionFormat.DVCProHD:  return ALPCompressionFormatType.DVCPRO_HD;
                    case GeneralConfigEnum.ECompressionFormat.AVCIntra50:  return ALPCompressionFormatType.AVCI_50;
                    case GeneralConfigEnum.ECompressionFormat.AVCIntra100:  return ALPCompressionFormatType.AVCI_100;
                    case GeneralConfigEnum.ECompressionFormat.AVCHD:  return ALPCompressionFormatType.AVCHD;
                    case GeneralConfigEnum.ECompressionFormat.DVCam:  return ALPCompressionFormatType.DVCAM;
                    }
                }
                catch
                {
                }

                // Also returned when the lock or the field read throws, so Default does not mean
                // that the record has no compression format set.
                return ALPCompressionFormatType.Default;
            }
        }

        //
        // Get digital reference level.
        //  Return value:
        //      Digital reference level.
        //
        public ALPDigitalRefLevelType digitalRefLevel
        {
            get
            {
                GeneralConfigEnum.EDigitalRefLvl edrl;

                try
                {
                    bool bLocked = false;
                    try
                    {
                        Monitor.Enter( m_objLock, ref bLocked );

                        edrl = m_vaconfig.DigitalRefLvl;
                    }
                    finally
                    {
                        if( bLocked )
                            Monitor.Exit( m_objLock );
                    }

                    // Only the three reference levels listed are translated; any other level reads
                    // as Default.
                    switch( edrl )
                    {
                    case GeneralConfigEnum.EDigitalRefLvl._20dBFS:  return ALPDigitalRefLevelType._20dBFS;
                    case GeneralConfigEnum.EDigitalRefLvl._18dBFS:  return ALPDigitalRefLevelType._18dBFS;
                    case GeneralConfigEnum.EDigitalRefLvl._16dBFS:  return ALPDigitalRefLevelType._16dBFS;
                    }
                }
                catch
                {
                }

                return ALPDigitalRefLevelType.Default;
            }
        }

        //
        // Get GOP structure
        //  Return value:
        //      Type of GOP structure.
        //
        public ALPGopStructureType gopStructure
        {
            get
            {
                GeneralConfigEnum.EGopStructure egs;

                try
                {
                    bool bLocked = false;
                    try
                    {
                        Monitor.Enter( m_objLock, ref bLocked );

                        egs = m_vaconfig.GopStructure;
                    }
                    finally
                    {
                        if( bLocked )
                            Monitor.Exit( m_objLock );
                    }

                    // Long GOP and I-frame are the only structures translated; any other value
                    // reads as Default.
                    switch( egs )
                    {
                    case GeneralConfigEnum.EGopStructure.LongGOP:  return ALPGopStructureType.Long_GOP;
                    case GeneralConfigEnum.EGopStructure.IFrame:  return ALPGopStructureType.I_Frame;
                    }
                }
                catch
                {
                }

                return ALPGopStructureType.Default;
            }
        }

        //
        // Get reference standard.
        //  Return value:
        //      Reference standard information.
        //
        public ALPReferenceStandardType referenceStandard
        {
            get
            {
                GeneralConfigEnum.EReferenceStandard ers;

                try
                {
                    bool bLocked = false;
                    try
                    {
                        Monitor.Enter( m_objLock, ref bLocked );

                        ers = m_vaconfig.ReferenceStandard;
                    }
                    finally
                    {
                        if( bLocked )
                            Monitor.Exit( m_objLock );
                    }

                    // These two cases also drive tcFormat, so a standard added here changes what
                    // tcFormat can distinguish.
                    switch( ers )
                    {
                    case GeneralConfigEnum.EReferenceStandard.PAL:  return ALPReferenceStandardType.PAL;
                    case GeneralConfigEnum.EReferenceStandard.NTSC:  return ALPReferenceStandardType.NTSC;
                    }
                }
                catch
                {
                }

                // A failed read lands here as well, and tcFormat then treats the result like an
                // unknown standard.
                return ALPReferenceStandardType.Default;
            }
        }

        //
        // Get video aspects.
        //  Return value:
        //      Video aspects type.
        //
        public ALPVideoAspectsType videoAspects
        {
            get
            {
                GeneralConfigEnum.EVideoAspects eas;

                try
                {
                    bool bLocked = false;
                    try
                    {
                        Monitor.Enter( m_objLock, ref bLocked );

                        eas = m_vaconfig.VideoAspects;
                    }
                    finally
                    {
                        if( bLocked )
                            Monitor.Exit( m_objLock );
                    }

                    // The source names spell out the ratio, for example FourThree, while the SDK
                    // names use digits, for example _4_3; any other value reads as Default.
                    switch( eas )
                    {
                    case GeneralConfigEnum.EVideoAspects.FourThree:   return ALPVideoAspectsType._4_3;
                    case GeneralConfigEnum.EVideoAspects.SixteenNine:  return ALPVideoAspectsType._16_9;
                    }
                }
                catch
                {
                }

                return ALPVideoAspectsType.Default;
            }
        }

        //
        // Get video format.
        //  Return value:
        //      Video format type.
        //
        public ALPVideoFormatType videoFormat
        {
            get
            {
                GeneralConfigEnum.EVideoFormat evf;

                try
                {
                    bool bLocked = false;
                    try
                    {
                        Monitor.Enter( m_objLock, ref bLocked );

                        evf = m_vaconfig.VideoFormat;
                    }
                    finally
                    {
                        if( bLocked )
                            Monitor.Exit( m_objLock );
                    }

                    // Four scan formats are translated one to one; any other value reads as
                    // Default.
                    switch( evf )
                    {
                    case GeneralConfigEnum.EVideoFormat._480i:  return ALPVideoFormatType._480i;
                    case GeneralConfigEnum.EVideoFormat._576i:  return ALPVideoFormatType._576i;
                    case GeneralConfigEnum.EVideoFormat._720p:  return ALPVideoFormatType._720p;
                    case GeneralConfigEnum.EVideoFormat._1080i:  return ALPVideoFormatType._1080i;
                    }
                }
                catch
                {
                }

                return ALPVideoFormatType.Default;
            }
        }

        //
        // Get video resolution.
        //  Return value:
        //      Video resolution.
        //
        public ALPVidResolutionType videoResolution
        {
            get
            {
                GeneralConfigEnum.EVidResolution evr;

                try
                {
                    bool bLocked = false;
                    try
                    {
                        Monitor.Enter( m_objLock, ref bLocked );

                        evr = m_vaconfig.VideoResolution;
                    }
                    finally
                    {
                        if( bLocked )
                            Monitor.Exit( m_objLock );
                    }

                    // Nine resolutions are mapped one to one. For example, a record holding
                    // _1440x1080 is reported as ALPVidResolutionType._1440x1080, while a
                    // resolution not listed here is reported as Default.
                    switch( evr )
                    {
                    case GeneralConfigEnum.EVidResolution._720x480:  return ALPVidResolutionType._720x480;
                    case GeneralConfigEnum.EVidResolution._720x512:  return ALPVidResolutionType._720x512;
                    case GeneralConfigEnum.EVidResolution._720x576:  return ALPVidResolutionType._720x576;
                    case GeneralConfigEnum.EVidResolution._720x608:  return ALPVidResolutionType._720x608;
                    case GeneralConfigEnum.EVidResolution._960x720:  return ALPVidResolutionType._960x720;
                    case GeneralConfigEnum.EVidResolution._1280x720:  return ALPVidResolutionType._1280x720;
                    case GeneralConfigEnum.EVidResolution._1280x1080:  return ALPVidResolutionType._1280x1080;
                    case GeneralConfigEnum.EVidResolution._1440x1080:  return ALPVidResolutionType._1440x1080;
                    case GeneralConfigEnum.EVidResolution._1920x1080:  return ALPVidResolutionType._1920x1080;
                    }
                }
                catch
                {
                }

                // Reached both for an unlisted resolution and for a failed read, exactly as in the
                // other getters.
                return ALPVidResolutionType.Default;
            }
        }

        //
        // Determine timecode type.
        //
        public ALPTimeCodeFormatType tcFormat
        {
            get
            {
                // Takes no lock of its own, because referenceStandard locks, reads and translates
                // by itself. A failed read therefore arrives here as
                // ALPReferenceStandardType.Default and falls through to the last return.
                switch( referenceStandard )
                {
                // PAL is always reported as non-drop-frame.
                case ALPReferenceStandardType.PAL:  return ALPTimeCodeFormatType.NonDropFrame;
                case ALPReferenceStandardType.NTSC:  return ALPTimeCodeFormatType.Default;   // Determined dynamically
                }

                // Unknown type
                return ALPTimeCodeFormatType.Default;
            }
        }
    }
}
