using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Framework;

namespace NorleNo.Common.Tools.CyBootLoaderHost
{
    /// <summary>
    /// The Bootloader Host application: loads the plugins the program needs (transport and
    /// documentation) so that their GetAppPlugin() find them.
    /// </summary>
    public class CyBootLoaderHostApp : CyApp
    {
        private readonly List<ICyPlugin> m_plugins = new List<ICyPlugin>();

        public CyBootLoaderHostApp()
        {
            m_plugins.Add(new CyTransportPlugin());
            m_plugins.Add(new CyDocumentationPlugin());

            foreach (ICyPlugin plugin in m_plugins)
            {
                LoadPlugin(plugin);
                plugin.Init(null);
            }
            foreach (ICyPlugin plugin in m_plugins)
            {
                plugin.PostPluginsLoadedInit();
            }
        }

        /// <summary>The loaded plugins, in load order.</summary>
        public IList<ICyPlugin> Plugins
        {
            get { return m_plugins.AsReadOnly(); }
        }

        public static new CyBootLoaderHostApp GetCurrentApp()
        {
            return CyApp.GetCurrentApp() as CyBootLoaderHostApp;
        }
    }
}
