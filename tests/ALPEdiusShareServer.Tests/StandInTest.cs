using System;
using System.Collections.Generic;
using Atlas.SoftwareConfiguration.Services.Contracts;
using StandIns;
using Xunit;

namespace ALPEdiusShareServer.Tests
{
    //
    // Base of every test: the stand-in server starts with a core and is cleared after the test.
    //
    public abstract class StandInTest : IDisposable
    {
        /// <summary>
        /// Core host and domain every test starts from.
        /// </summary>
        protected const string s_strCore = "core01";
        protected const string s_strDomain = "dom";

        /// <summary>
        /// xUnit builds a new instance for each test, so the static StandInCore is cleared at the
        /// start as well as in Dispose.
        /// </summary>
        protected StandInTest()
        {
            StandInCore.Clear();
            StandInCore.CoreData = new MediaFrameCoreData { CoreHostname = s_strCore, Domain = s_strDomain };
        }

        public void Dispose()
        {
            StandInCore.Clear();
        }

        protected static void ServePlayout(string strDatabaseServer, params ClientData[] pClients)
        {
            // Each call replaces the whole playout settings; clients are copied into a new list.
            StandInCore.PlayoutSettings = new PlayoutConfigData
            {
                PlayoutClients = new List<ClientData>(pClients),
                MediaDirectory = "Media",
                DatabaseServer = strDatabaseServer,
                XMOSServer = "xmos01"
            };
        }

        //
        // A SAN named strName holding the devices given.
        //
        protected static void ServeSan(string strName, params K2SANDevice[] pDevices)
        {
            // The list is created once, so repeated calls add SANs to the same list.
            if (null == StandInCore.SANs)
                StandInCore.SANs = new K2SANList();
            // A fresh Guid keys each SAN's devices, so two SANs with the same name still keep
            // separate device lists.
            K2SAN san = new K2SAN { Name = strName, SANUniqueId = Guid.NewGuid() };
            StandInCore.SANs.Add(san);
            K2SANDeviceList devices = new K2SANDeviceList();
            // Device order is kept, and the secondary FTP lookup depends on it.
            devices.AddRange(pDevices);
            StandInCore.SANDevices[san.SANUniqueId] = devices;
        }

        //
        // A device of the type and role given; bPrimary null means no iSCSI bridge configuration.
        //
        protected static K2SANDevice Device(string strName, K2SANDeviceType type, K2SANRoleType role, bool? bPrimary)
        {
            K2SANDevice device = new K2SANDevice { Name = strName, K2DeviceTypeProperty = type };
            device.SoftwareRoles.Add(new K2SANConfigSoftwareRole { K2SoftwareRoleTypeProperty = role });
            if (null != bPrimary)
                device.DeviceConfig.K2iSCSIBridgeConfigurationProperty = new K2iSCSIBridgeConfiguration { IsPrimary = bPrimary.Value };
            return device;
        }
    }
}
