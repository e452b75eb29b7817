// Stand-in for the maker's framework: the running application, its settings, its data repository
// and its message manager.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using NorleNo.Framework;

namespace NorleNo.Common.Base
{
    public class CyApp
    {
        private static CyApp s_current;
        private static readonly Dictionary<Type, ApplicationSettingsBase> s_settings =
            new Dictionary<Type, ApplicationSettingsBase>();

        /// <summary>
        /// Becomes the current application. The install location is the folder above the one the
        /// program runs from (the program lives in &lt;install&gt;/bin).
        /// </summary>
        public CyApp()
        {
            DataRepository = new Dictionary<string, object>();
            MessageManager = new CyMessageManager();
            InstallLocation = Path.GetDirectoryName(
                AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            s_current = this;
        }

        public static CyApp GetCurrentApp()
        {
            return s_current;
        }

        public string InstallLocation { get; set; }

        /// <summary>Shared objects by key; a loaded plugin is kept under its GUID.</summary>
        public Dictionary<string, object> DataRepository { get; private set; }

        public CyMessageManager MessageManager { get; private set; }

        /// <summary>Keeps the plugin in the data repository under its GUID.</summary>
        public void LoadPlugin(ICyPlugin plugin)
        {
            DataRepository[plugin.PluginInfo.Guid.ToString()] = plugin;
        }

        /// <summary>The plugin the current application keeps under the GUID, or null.</summary>
        public static T GetAppPlugin<T>(Guid guid) where T : class
        {
            object plugin;
            CyApp app = GetCurrentApp();
            if (app != null && app.DataRepository.TryGetValue(guid.ToString(), out plugin))
            {
                return plugin as T;
            }
            return null;
        }

        /// <summary>
        /// One settings object per type for the whole process, loaded on first use and saved
        /// when the process ends.
        /// </summary>
        public static T AquireSettings<T>() where T : ApplicationSettingsBase, new()
        {
            lock (s_settings)
            {
                ApplicationSettingsBase settings;
                if (!s_settings.TryGetValue(typeof(T), out settings))
                {
                    if (s_settings.Count == 0)
                    {
                        AppDomain.CurrentDomain.ProcessExit += delegate { SaveSettings(); };
                    }
                    settings = new T();
                    s_settings.Add(typeof(T), settings);
                }
                return (T)settings;
            }
        }

        /// <summary>Saves every settings object handed out so far.</summary>
        public static void SaveSettings()
        {
            lock (s_settings)
            {
                foreach (ApplicationSettingsBase settings in s_settings.Values)
                {
                    settings.Save();
                }
            }
        }
    }

    /// <summary>Collects the messages that the application shows the user.</summary>
    public class CyMessageManager
    {
        private readonly List<string> m_errors = new List<string>();

        public IList<string> Errors { get { return m_errors.AsReadOnly(); } }

        public void AddError(string message)
        {
            m_errors.Add(message);
        }
    }

    /// <summary>Standard messages of the framework.</summary>
    public static class CyStandardMessages
    {
        public static void ErrorOpeningApplication(CyMessageManager messageManager, string path, string message)
        {
            messageManager.AddError(String.Format("Could not open the application {0}: {1}", path, message));
        }
    }
}
