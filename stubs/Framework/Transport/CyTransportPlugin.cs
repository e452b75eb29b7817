// Stand-in for the maker's transport framework: the plugin that finds the hardware, and its
// transport manager. The hardware it finds is the simulated hardware of CySimulatedHardware.cs.
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Transport
{
    public class CyTransportPlugin : ICyPlugin
    {
        private static readonly Guid m_guid = new Guid("{3F6C2A51-8D0E-4B7A-9C11-5E2B7D4A6F90}");

        public CyTransportPlugin()
        {
            PluginInfo = new CyPluginInfo(typeof(CyTransportPlugin), m_guid,
                CyPluginInfo.GetAssemblyVersion(typeof(CyTransportPlugin).Assembly),
                "Transport", "NorleNo", "Finds the ports that reach a target (simulated hardware)");
        }

        public CyPluginInfo PluginInfo { get; private set; }

        /// <summary>The transport manager; made when the plugins are loaded.</summary>
        public CyTransportMgr TransportManager { get; private set; }

        /// <summary>The loaded transport plugin of the current application, or null.</summary>
        public static CyTransportPlugin GetAppPlugin()
        {
            return CyApp.GetAppPlugin<CyTransportPlugin>(m_guid);
        }

        public void Init(NorleNoFramework framework)
        {
            // Needs nothing of the host program: the hardware is found once all plugins are loaded.
        }

        public void PostPluginsLoadedInit()
        {
            TransportManager = new CyTransportMgr(new CySimulatedChannelMgr());
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.CanClose;
        }

        public void Closed()
        {
            TransportManager = null;
        }
    }

    /// <summary>Holds the channel managers, one for each kind of hardware.</summary>
    public class CyTransportMgr
    {
        public CyTransportMgr(params ICyChannelMgr[] channelManagers)
        {
            ChannelManagers = new List<ICyChannelMgr>(channelManagers).AsReadOnly();
        }

        public IList<ICyChannelMgr> ChannelManagers { get; private set; }

        /// <summary>Raised when hardware is plugged in or out; the simulated hardware never is.</summary>
#pragma warning disable 67
        public event EventHandler HardwareChanged;
#pragma warning restore 67
    }
}
