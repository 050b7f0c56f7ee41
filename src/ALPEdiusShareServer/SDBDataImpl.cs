/*
 * Wraps one SDBPlaceholder so it can be read and changed through ISDBData and passed around as
 * IALPData of type SDB, together with a packed string. Every placeholder property and query
 * forwards to the placeholder inside a lock on an object supplied by the creator, so wrappers
 * given the same object serialize with one another. Most properties map to the placeholder member
 * of the same name, ignoring case; MediaBin and MediaID read through placeholder methods instead.
 * CommitToSDB passes the placeholder to ALPEdiusShareFactory.UpdatePlaceholder under that same
 * lock.
 */
using System;

using Aurora.SDB;

namespace ALPEdiusShareServer
{
    /// <summary>
    /// Implementing both interfaces on one object lets the same instance serve as placeholder data
    /// and as a generic ALP data item.
    /// </summary>
    internal class SDBDataImpl : ISDBData, IALPData
    {
        /// <summary>
        /// This is the wrapped record. It is never replaced after construction, so every accessor
        /// reads and writes this one object.
        /// </summary>
        private SDBPlaceholder m_placeholder;
        /// <summary>
        /// The packed form comes from the creator and is returned unchanged through
        /// IALPData.packedData; nothing in this class rebuilds it when placeholder fields change.
        /// </summary>
        private String m_strPackedData;
        /// <summary>
        /// The lock object is owned by the caller rather than created here, so the caller decides
        /// which wrappers and which other code share one critical section.
        /// </summary>
        private object m_objLock;

        /// <summary>
        /// Stores the three references as given, without copying them or checking for null. A null
        /// lock object surfaces only on first use, when lock(null) throws ArgumentNullException.
        /// </summary>
        internal SDBDataImpl(
            SDBPlaceholder placeholder,
            String strPackedData,
            object objLock)
        {
            m_placeholder = placeholder;
            m_strPackedData = strPackedData;
            m_objLock = objLock;
        }

        /// <summary>
        /// This fixed tag tells IALPData consumers to treat the instance as SDB data. It reads no
        /// state, so it takes no lock.
        /// </summary>
        ALPDataType IALPData.type
        {
            get { return ALPDataType.SDB; }
        }

        /// <summary>
        /// Returned without locking because the field is assigned only in the constructor.
        /// </summary>
        String IALPData.packedData
        {
            get { return m_strPackedData; }
        }

        /// <summary>
        /// Each property follows this pattern: take the shared lock, then read or write the
        /// placeholder member. A getter therefore cannot run while CommitToSDB, or another wrapper
        /// using the same lock, is inside its own critical section.
        /// </summary>
        public string Availability
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Availability;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Availability = value;
                }
            }
        }

        public string Category
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Category;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Category = value;
                }
            }
        }

        public string Clip
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Clip;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Clip = value;
                }
            }
        }

        public string ClipMarks
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.ClipMarks;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.ClipMarks = value;
                }
            }
        }

        /// <summary>
        /// DateTime is a value type, so the getter hands back a copy taken while the lock is held;
        /// Modified behaves the same way.
        /// </summary>
        public DateTime Created
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Created;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Created = value;
                }
            }
        }

        public string Creator
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Creator;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Creator = value;
                }
            }
        }

        public string Description
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Description;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Description = value;
                }
            }
        }

        /// <summary>
        /// The lower-case duration forwards to the placeholder's Duration. It is distinct from
        /// EditorialDuration and MediaDuration, which forward to their own members.
        /// </summary>
        public string duration
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Duration;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Duration = value;
                }
            }
        }

        /// <summary>
        /// Editing and Protected are the bool members. Every other placeholder property here is a
        /// string, except Created and Modified.
        /// </summary>
        public bool Editing
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Editing;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Editing = value;
                }
            }
        }

        public string EditorialDuration
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.EditorialDuration;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.EditorialDuration = value;
                }
            }
        }

        public string Id
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Id;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Id = value;
                }
            }
        }

        public string ItemID
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.ItemID;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.ItemID = value;
                }
            }
        }

        public string MarkIn
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.MarkIn;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.MarkIn = value;
                }
            }
        }

        public string MarkOut
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.MarkOut;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.MarkOut = value;
                }
            }
        }

        /// <summary>
        /// Reading and writing go through different placeholder members: get calls GetBin(), while
        /// set assigns MediaBin.
        /// </summary>
        public string MediaBin
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.GetBin();
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.MediaBin = value;
                }
            }
        }

        public string MediaDuration
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.MediaDuration;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.MediaDuration = value;
                }
            }
        }

        /// <summary>
        /// As with MediaBin, the getter returns GetClipname() while the setter assigns the MediaID
        /// member.
        /// </summary>
        public string MediaID
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.GetClipname();
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.MediaID = value;
                }
            }
        }

        public string MfUrn
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.MfUrn;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.MfUrn = value;
                }
            }
        }

        public DateTime Modified
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Modified;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Modified = value;
                }
            }
        }

        public string MosID
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.MosID;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.MosID = value;
                }
            }
        }
        public bool Protected
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Protected;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Protected = value;
                }
            }
        }

        /// <summary>
        /// Ready is a plain string. SetReady below writes the two values this class itself uses for
        /// it.
        /// </summary>
        public string Ready
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Ready;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Ready = value;
                }
            }
        }

        public string Sound
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Sound;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Sound = value;
                }
            }
        }

        public string StartTC
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.StartTC;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.StartTC = value;
                }
            }
        }

        public string Status
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Status;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Status = value;
                }
            }
        }

        public string StoryID
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.StoryID;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.StoryID = value;
                }
            }
        }

        public string StoryMarks
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.StoryMarks;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.StoryMarks = value;
                }
            }
        }

        public string Title
        {
            get
            {
                lock (m_objLock)
                {
                    return m_placeholder.Title;
                }
            }
            set
            {
                lock (m_objLock)
                {
                    m_placeholder.Title = value;
                }
            }
        }

        /// <summary>
        /// IsOnAir, IsRaw and IsReady forward to the placeholder's own checks while the lock is
        /// held, so no setter on the same lock can change fields during a check.
        /// </summary>
        public bool IsOnAir()
        {
            lock (m_objLock)
            {
                return m_placeholder.IsOnAir();
            }
        }

        public bool IsRaw()
        {
            lock (m_objLock)
            {
                return m_placeholder.IsRaw();
            }
        }

        public bool IsReady()
        {
            lock (m_objLock)
            {
                return m_placeholder.IsReady();
            }
        }

        /// <summary>
        /// SetReady(true) stores "OK" in Ready, and SetReady(false) stores an empty string. How
        /// IsReady reads these is decided inside SDBPlaceholder.
        /// </summary>
        public void SetReady(bool bReady)
        {
            lock (m_objLock)
            {
                m_placeholder.Ready = bReady ? "OK" : String.Empty;
            }
        }

        /// <summary>
        /// Holds the lock while the update runs, so no wrapper changes fields meanwhile.
        /// </summary>
        public bool CommitToSDB()
        {
            // The bool from ALPEdiusShareFactory.UpdatePlaceholder is returned as is. Because the
            // lock spans that call, every accessor on the same lock object waits until the whole
            // update finishes.
            lock (m_objLock)
            {
                return ALPEdiusShareFactory.UpdatePlaceholder(m_placeholder);
            }
        }
    }
}
