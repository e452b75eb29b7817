// Stand-in for the maker's framework: what a plugin of the designer application is and tells.
using System;
using System.Reflection;

namespace NorleNo.Framework
{
    public enum CyClosingResult
    {
        CanClose,
        CannotClose,
    }

    /// <summary>
    /// A plugin: Init hands it the framework, PostPluginsLoadedInit follows once all plugins are
    /// loaded; Closing may refuse the application's end, Closed follows it.
    /// </summary>
    public interface ICyPlugin
    {
        CyPluginInfo PluginInfo { get; }

        void Init(NorleNoFramework framework);

        void PostPluginsLoadedInit();

        CyClosingResult Closing();

        void Closed();
    }

    public class CyPluginInfo
    {
        public CyPluginInfo(Type type, Guid guid, Version version, string name, string company, string description)
        {
            Guid = guid;
            Version = version;
            Name = name;
            Company = company;
            Description = description;
        }

        public Guid Guid { get; private set; }

        public Version Version { get; private set; }

        public string Name { get; private set; }

        public string Company { get; private set; }

        public string Description { get; private set; }

        public static Version GetAssemblyVersion(Assembly assembly)
        {
            return assembly.GetName().Version;
        }
    }
}
