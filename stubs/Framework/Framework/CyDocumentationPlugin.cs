// Stand-in for the maker's framework: the plugin that knows where the installed documentation is.
using System;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    public class CyDocumentationPlugin : ICyPlugin
    {
        private static readonly Guid m_guid = new Guid("{3D6C2A41-8F0B-4E57-9C1A-5B7E2F4D8A60}");

        public CyDocumentationPlugin()
        {
            PluginInfo = new CyPluginInfo(typeof(CyDocumentationPlugin), m_guid,
                CyPluginInfo.GetAssemblyVersion(typeof(CyDocumentationPlugin).Assembly),
                "Documentation", "NorleNo", "Finds the installed documentation.");
        }

        public CyPluginInfo PluginInfo { get; private set; }

        /// <summary>The system reference guide under the application's install location.</summary>
        public string SystemRefGuidesPath
        {
            get
            {
                string docs = Path.Combine(CyApp.GetCurrentApp().InstallLocation, "documentation");
                return Path.Combine(docs, "system_reference_guide.pdf");
            }
        }

        /// <summary>The plugin that the current application keeps under this GUID, or null.</summary>
        public static CyDocumentationPlugin GetAppPlugin()
        {
            return CyApp.GetAppPlugin<CyDocumentationPlugin>(m_guid);
        }

        public void Init(NorleNoFramework framework)
        {
            // Adds no commands: callers ask for the paths.
        }

        public void PostPluginsLoadedInit()
        {
            // Nothing waits for the other plugins.
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.CanClose;
        }

        public void Closed()
        {
            // Holds nothing to release.
        }
    }
}
