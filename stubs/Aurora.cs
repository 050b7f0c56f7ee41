// Stand-in: the story database and XMOS clients, the database served from StandInCore.
using System;
using System.ServiceModel;
using StandIns;

namespace Aurora.SDB
{
    public class SDBPlaceholder
    {
        public string Availability, Category, Clip, ClipMarks, Creator, Description, Duration, EditorialDuration;
        public string Id, ItemID, MarkIn, MarkOut, MediaBin, MediaDuration, MediaID, MfUrn, MosID;
        public string Ready, Sound, StartTC, Status, StoryID, StoryMarks, Title;
        public DateTime Created, Modified;
        public bool Editing, Protected;

        public string GetBin()
        {
            return !string.IsNullOrEmpty(MediaBin) ? MediaBin : MediaID.Substring(0, Math.Max(0, MediaID.LastIndexOf('/')));
        }

        public string GetClipname() { return MediaID.Substring(MediaID.LastIndexOf('/') + 1); }
        public bool IsReady() { return "OK" == Ready; }
        public bool IsOnAir() { return 0 == string.Compare(Status, "ON AIR", StringComparison.OrdinalIgnoreCase); }
        public bool IsRaw() { return 0 == string.Compare(Category, "RAW", StringComparison.OrdinalIgnoreCase); }

        internal SDBPlaceholder Copy() { return (SDBPlaceholder)MemberwiseClone(); }
    }

    public class SDBClient
    {
        private bool m_bConnected;

        // Connects to the server, or to the backup where no server is named.
        public void Connect(string strServer, string strPorts, string strBackupServer, string strBackupPorts)
        {
            if (string.IsNullOrEmpty(strServer) && string.IsNullOrEmpty(strBackupServer))
                throw new EndpointNotFoundException("No story database server is named");
            m_bConnected = true;
        }

        public bool GetPlaceholder(string strId, out SDBPlaceholder placeholder)
        {
            placeholder = null;
            SDBPlaceholder held;
            if (!m_bConnected || null == strId || !StandInCore.Placeholders.TryGetValue(strId, out held))
                return false;
            placeholder = held.Copy();
            return true;
        }

        public bool UpdatePlaceholder(SDBPlaceholder placeholder)
        {
            if (!m_bConnected || null == placeholder.Id || !StandInCore.Placeholders.ContainsKey(placeholder.Id))
                return false;
            StandInCore.Placeholders[placeholder.Id] = placeholder.Copy();
            return true;
        }

        public void Disconnect() { m_bConnected = false; }
    }
}

namespace Aurora.XMOS
{
    public class XMOSClient
    {
        public void Connect(string strServer, string strPorts)
        {
            if (string.IsNullOrEmpty(strServer))
                throw new EndpointNotFoundException("No XMOS server is named");
        }

        public void Disconnect() { }
    }
}
