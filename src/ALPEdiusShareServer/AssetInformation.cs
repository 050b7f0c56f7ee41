/*
 * Holds the descriptive metadata of one media asset (name, type, location, timecodes, frame rate
 * and track counts) behind the IAssetInformation interface. Every getter and setter locks the same
 * per-instance object, so each single read or write is atomic across threads. A caller reading
 * several properties in a row can still see values written between its reads.
 * FactoryAssetInformation.Create builds an instance from the asset URI and server name and then
 * sets the properties one after another.
 */
namespace ALPEdiusShareServer
{
    public class AssetInformation : IAssetInformation
    {
        /// <summary>
        /// The one lock that every property accessor of this instance shares.
        /// </summary>
        object m_objLock;

        /// <summary>
        /// Kept from the constructor; no property of this class returns it.
        /// </summary>
        string m_stratusServerName;

        public AssetInformation(string assetUri, string stratusServerName)
        {
            // This must come before the uri assignment below, because the uri setter locks on this
            // object and locking a null reference throws ArgumentNullException.
            m_objLock = new object();

            uri = assetUri;
            m_stratusServerName = stratusServerName;
        }

        private string m_type;
        /// <summary>
        /// Create fills this from the asset's TypeDescription property. It stays null when the
        /// asset or the property is missing.
        /// </summary>
        public string type
        {
            get
            {
                lock (m_objLock)
                {
                    return m_type;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_type = value;
                }
            }
        }

        private string m_uri;
        /// <summary>
        /// The constructor sets this from assetUri, and it can still be written afterwards.
        /// </summary>
        public string uri
        {
            get
            {
                lock (m_objLock)
                {
                    return m_uri;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_uri = value;
                }
            }
        }

        private string m_location;
        /// <summary>
        /// Create fills this from the asset's Path property, or leaves it null when the property is
        /// absent.
        /// </summary>
        public string location
        {
            get
            {
                lock (m_objLock)
                {
                    return m_location;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_location = value;
                }
            }
        }

        private string m_clipName;
        /// <summary>
        /// Create fills this from the asset's Name property by calling ToString on it.
        /// </summary>
        public string clipName
        {
            get
            {
                lock (m_objLock)
                {
                    return m_clipName;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_clipName = value;
                }
            }
        }

        private bool m_isDropFrame;
        /// <summary>
        /// Create sets this to true exactly when framerateDenominator is 1001.
        /// </summary>
        public bool isDropFrame
        {
            get
            {
                lock (m_objLock)
                {
                    return m_isDropFrame;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_isDropFrame = value;
                }
            }
        }

        private string m_duration;
        /// <summary>
        /// Timecode text written by Create. It is null rather than empty when the asset has no
        /// duration.
        /// </summary>
        public string duration
        {
            get
            {
                lock (m_objLock)
                {
                    return m_duration;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_duration = value;
                }
            }
        }

        private string m_startTimeCode;
        /// <summary>
        /// Create writes an empty string here, not null.
        /// </summary>
        public string startTimeCode
        {
            get
            {
                lock (m_objLock)
                {
                    return m_startTimeCode;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_startTimeCode = value;
                }
            }
        }

        private string m_srcInTimeCode;
        /// <summary>
        /// Timecode text from the asset's MarkIn property. It is null when absent.
        /// </summary>
        public string srcInTimeCode
        {
            get
            {
                lock (m_objLock)
                {
                    return m_srcInTimeCode;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_srcInTimeCode = value;
                }
            }
        }

        private string m_srcOutTimeCode;
        /// <summary>
        /// Timecode text from the asset's MarkOut property. It is null when absent.
        /// </summary>
        public string srcOutTimeCode
        {
            get
            {
                lock (m_objLock)
                {
                    return m_srcOutTimeCode;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_srcOutTimeCode = value;
                }
            }
        }

        private int m_framerateDenominator;
        /// <summary>
        /// With framerateNumerator this gives the rate as numerator/denominator frames per second.
        /// For example, 30000/1001 is about 29.97 and 50/1 is 50. Create writes 1/1 for any rate it
        /// does not recognise.
        /// </summary>
        public int framerateDenominator
        {
            get
            {
                lock (m_objLock)
                {
                    return m_framerateDenominator;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_framerateDenominator = value;
                }
            }
        }
        
        private int m_framerateNumerator;
        /// <summary>
        /// Only 30000, 60000, 50, 25 or 1 are written here by Create.
        /// </summary>
        public int framerateNumerator
        {
            get
            {
                lock (m_objLock)
                {
                    return m_framerateNumerator;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_framerateNumerator = value;
                }
            }
        }

        private string m_timelineInTimeCode;
        /// <summary>
        /// Create writes an empty string here, as it does for timelineOutTimeCode.
        /// </summary>
        public string timelineInTimeCode
        {
            get
            {
                lock (m_objLock)
                {
                    return m_timelineInTimeCode;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_timelineInTimeCode = value;
                }
            }
        }

        private string m_timelineOutTimeCode;
        public string timelineOutTimeCode
        {
            get
            {
                lock (m_objLock)
                {
                    return m_timelineOutTimeCode;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_timelineOutTimeCode = value;
                }
            }
        }

        private int m_videoTrackCount;
        /// <summary>
        /// Create writes 0 here for every asset.
        /// </summary>
        public int videoTrackCount
        {
            get
            {
                lock (m_objLock)
                {
                    return m_videoTrackCount;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_videoTrackCount = value;
                }
            }
        }

        private int m_audioTrackCount;
        /// <summary>
        /// Create writes 0 here for every asset.
        /// </summary>
        public int audioTrackCount
        {
            get
            {
                lock (m_objLock)
                {
                    return m_audioTrackCount;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_audioTrackCount = value;
                }
            }
        }

        private int m_containsAssetCount;
        /// <summary>
        /// This is only a stored number. ContainsAsset below ignores it, so a nonzero value here
        /// does not make any index valid.
        /// </summary>
        public int containsAssetCount
        {
            get
            {
                lock (m_objLock)
                {
                    return m_containsAssetCount;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_containsAssetCount = value;
                }
            }
        }

        /// <summary>
        /// No contained asset is held, so every index is out of range.
        /// </summary>
        public IAssetInformation ContainsAsset(int index)
        {
            throw new System.ArgumentOutOfRangeException("index");
        }
    }
}
