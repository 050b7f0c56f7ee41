/*
 * Fetches Edius project settings from a configuration service agent and exposes them as
 * lock-guarded read-only properties. The constructor first creates the agent and then loads
 * values. If either step fails, construction throws, so a constructed instance always holds a full
 * set of loaded settings. _LoadValues asks the agent for an EdiusData record and copies its eight
 * fields under objLock; LoadValues wraps it so that every failure becomes false. All backing
 * fields share the single objLock, which each accessor takes.
 */
using System;
using System.ServiceModel;
using Atlas.SoftwareConfiguration.Services.Contracts;
using EdiusConfigServiceProxy;

namespace ALPEdiusShareServer
{
    public class EdiusConfigFromStratusCP
    {
        protected object m_agentObject;
        protected bool m_isLoaded;
        protected string m_projectLocation;
        protected string m_startTimeCode;
        protected int m_videoTracks;
        protected int m_audioTracks;
        protected int m_titleTracks;
        protected int m_overScanSize;
        protected string m_xreServerName;
        protected int m_xreServerPort;

        /// <summary>
        /// This single monitor guards every m_ field through the properties. C# locks are
        /// reentrant, so _LoadValues can hold it while calling the setters, which take it again.
        /// </summary>
        private object objLock = new object();
        // Constructor

        public EdiusConfigFromStratusCP()
        {            
            agentObject = null;
            try
            {
                this.CreateAgent();
            }
            catch
            {
                // Whatever CreateAgent throws is replaced by a FileNotFoundException with no
                // message or inner exception, so callers learn only that the agent could not be
                // created.
                throw new System.IO.FileNotFoundException();
            }
            // This runs only after the agent exists. A false result aborts construction; it comes
            // from a null agent, a failed retrieval or an unreadable record.
            if (!this.LoadValues())
            {
                throw new System.InvalidOperationException();
            }
        }

        protected bool LoadValues()
        {
            // Load the values into this class using the values from the other class.
            if (this.agentObject == null) return false;
            try
            {
                // Exceptions that escape _LoadValues become false here, for example one from
                // reading the fields of a null EdiusData record.
                return this._LoadValues();                
            }
            catch
            {
                return false;
            }
        }

        protected void CreateAgent()
        {
            this.agentObject = new EdiusConfigServiceProxy.EdiusConfigServiceAgent();
        }

        protected bool _LoadValues()
        {
            EdiusData ediusData = null;
            try
            {
                // The agent is stored as object, so it is cast back here. A value of any other
                // type leads to an InvalidCastException, which the catch below turns into false.
                EdiusConfigServiceAgent agent = this.agentObject as EdiusConfigServiceAgent;
                if (agent == null)
                    throw new System.InvalidCastException();

                ediusData = agent.RetrieveEdiusConfigData();
            }
            catch
            {
                return false;
            }
            // Holding the lock across all eight assignments means no property getter can run
            // between them. Two separate getter calls can still straddle a reload.
            lock (this.objLock)
            {
                this.projectLocation = ediusData.ProjectLocation;
                this.startTimeCode = ediusData.StartTimecode;
                this.videoTracks = ediusData.VideoTracks;
                this.audioTracks = ediusData.AudioTracks;
                this.titleTracks = ediusData.TitleTracks;
                this.overScanSize = ediusData.OverscanSize;
                this.xreServerName = ediusData.ConformServer;
                this.xreServerPort = ediusData.PortNumber;
            }
            return true;
        }

        /// <summary>
        /// Typed as object and guarded by the same lock, so _LoadValues must cast it back before
        /// use.
        /// </summary>
        protected object agentObject
        {
            get { lock (this.objLock) { return this.m_agentObject; } }
            set { lock(this.objLock) { this.m_agentObject = value; } }
        }

        protected bool isLoaded
        {
            get { lock (this.objLock) { return this.m_isLoaded; } }
            set { lock (this.objLock) { this.m_isLoaded = value; } }
        }

        // Public Properties 
        public string projectLocation
        {
            get { lock (this.objLock) { return this.m_projectLocation; } }
            protected set { lock(this.objLock) { this.m_projectLocation = value; } }
        }

        public string startTimeCode
        {
            get { lock (this.objLock) { return this.m_startTimeCode; } }
            protected set { lock (this.objLock) { this.m_startTimeCode = value; } }
        }

        public int videoTracks
        {
            get { lock (this.objLock) { return this.m_videoTracks; } }
            protected set { lock (this.objLock) { this.m_videoTracks = value; } }
        }

        public int audioTracks
        {
            get { lock (this.objLock) { return this.m_audioTracks; } }
            protected set { lock (this.objLock) { this.m_audioTracks = value; } }
        }

        public int titleTracks
        {
            get { lock (this.objLock) { return this.m_titleTracks; } }
            protected set { lock (this.objLock) { this.m_titleTracks = value; } }
        }

        public int overScanSize
        {
            get { lock (this.objLock) { return this.m_overScanSize; } }
            protected set { lock (this.objLock) { this.m_overScanSize = value; } }
        }

        public string xreServerName
        {
            get { lock (this.objLock) { return this.m_xreServerName; } }
            protected set { lock (this.objLock) { this.m_xreServerName = value; } }
        }

        public int xreServerPort
        {
            get { lock (this.objLock) { return this.m_xreServerPort; } }
            protected set { lock (this.objLock) { this.m_xreServerPort = value; } }
        }

    }
}
