/*
 * Tests how the video and audio settings become an IALPFormat. Each setting's enum value maps to
 * the matching ALP enum, and the timecode format follows the reference standard. Values with no
 * match fall back to Default. The test reads the format twice from one factory, changing the
 * settings in between.
 */
using Atlas.SoftwareConfiguration.Services.Contracts;
using StandIns;
using Xunit;

namespace ALPEdiusShareServer.Tests
{
    public class FormatTests : StandInTest
    {
        [Fact]
        public void VideoAndAudioSettingsAreMapped()
        {
            StandInCore.VidAudioSettings = new VidAudioSettingConfigurationData
            {
                AudioFormat = GeneralConfigEnum.EAudioFormat.PCM_24bits, BitRate = 50,
                ChromaFormat = GeneralConfigEnum.EChromaFormat._4_2_2,
                CompressionFormat = GeneralConfigEnum.ECompressionFormat.DVCPro50,
                DigitalRefLvl = GeneralConfigEnum.EDigitalRefLvl._18dBFS, GopStructure = GeneralConfigEnum.EGopStructure.IFrame,
                ReferenceStandard = GeneralConfigEnum.EReferenceStandard.PAL, VideoAspects = GeneralConfigEnum.EVideoAspects.SixteenNine,
                VideoFormat = GeneralConfigEnum.EVideoFormat._1080i, VideoResolution = GeneralConfigEnum.EVidResolution._1440x1080
            };
            using (ALPEdiusShareFactory pFactory = new ALPEdiusShareFactory())
            {
                IALPFormat pFormat = (IALPFormat)pFactory.GetDataFromPackedData("fmt", ALPDataType.Format);
                Assert.Equal(ALPAudioFormatType.PCM_24bits, pFormat.audioFormat);
                Assert.Equal(50, pFormat.bitRate);
                Assert.Equal(ALPChromaFormatType._4_2_2, pFormat.chromaFormat);
                Assert.Equal(ALPCompressionFormatType.DVCPRO_50, pFormat.compressionFormat);
                Assert.Equal(ALPDigitalRefLevelType._18dBFS, pFormat.digitalRefLevel);
                Assert.Equal(ALPGopStructureType.I_Frame, pFormat.gopStructure);
                Assert.Equal(ALPReferenceStandardType.PAL, pFormat.referenceStandard);
                Assert.Equal(ALPVideoAspectsType._16_9, pFormat.videoAspects);
                Assert.Equal(ALPVideoFormatType._1080i, pFormat.videoFormat);
                Assert.Equal(ALPVidResolutionType._1440x1080, pFormat.videoResolution);
                Assert.Equal(ALPTimeCodeFormatType.NonDropFrame, pFormat.tcFormat);
                // The packed text passed in comes back unchanged as packedData.
                Assert.Equal("fmt", ((IALPData)pFormat).packedData);

                // New settings served to the same factory show up in the next Format request, so
                // the settings are read at each request rather than when the factory is made.
                StandInCore.VidAudioSettings = new VidAudioSettingConfigurationData
                {
                    ReferenceStandard = GeneralConfigEnum.EReferenceStandard.NTSC,
                    DigitalRefLvl = GeneralConfigEnum.EDigitalRefLvl._16dBFS,
                    VideoFormat = (GeneralConfigEnum.EVideoFormat)99
                };
                pFormat = (IALPFormat)pFactory.GetDataFromPackedData("fmt", ALPDataType.Format);
                Assert.Equal(ALPTimeCodeFormatType.Default, pFormat.tcFormat);
                // The expected result for video format 99 is Default.
                Assert.Equal(ALPVideoFormatType.Default, pFormat.videoFormat);
                Assert.Equal(ALPDigitalRefLevelType._16dBFS, pFormat.digitalRefLevel);
            }
        }
    }
}
