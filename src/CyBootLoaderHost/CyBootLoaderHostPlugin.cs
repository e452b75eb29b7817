/*
 * Adds a Bootloader Host entry to the designer's Tools menu, and clicking it launches
 * bootloader_host.exe from the install's bin folder. Init must run before PostPluginsLoadedInit,
 * because the icon, the command handler and the menu merge all go through the framework that Init
 * stores. Closed drops that reference. GetAppPlugin finds an instance through the application's
 * data repository, keyed by the plugin guid.
 */
using System;
using System.Reflection;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Common.Tools.CyBootLoaderHost.Properties;

namespace NorleNo.Common.Tools.CyBootLoaderHost
{
    //This class adds the plugin to the designer
    public class CyBootloaderHostPlugin : ICyPlugin, ICyCommandTarget
    {
        #region Constructor

        /// <summary>
        /// Call the base constructor and create the plugin info data
        /// </summary>
        public CyBootloaderHostPlugin()
        {
            // The version comes from the assembly that holds the runtime type, paired with the
            // fixed guid and the resource strings.
            PluginInfo = new CyPluginInfo(typeof(CyBootloaderHostPlugin), m_guid, CyPluginInfo.GetAssemblyVersion(
                Assembly.GetAssembly(GetType())), Resources.PluginName, Resources.PluginCompany, Resources.PluginDesc);
        }

        #endregion

        #region Fields

        private NorleNoFramework m_framework;
        /// <summary>
        /// This identity is also what GetAppPlugin looks up, in its string form, as the repository
        /// key.
        /// </summary>
        private static readonly Guid m_guid = new Guid("{7E2E003F-E1AA-4a85-9C6C-BEBF7B1BB563}");
        public static readonly CyCommandID ToolsBootloader = CyCommandID.ObtainID("Tools", "Bootloader Host");

        #endregion

        #region ICyPlugin Members

        public CyPluginInfo PluginInfo { get; private set; }

        public void Init(NorleNoFramework framework)
        {
            m_framework = framework;
        }

        public void PostPluginsLoadedInit()
        {
            //Adds the icon to the menu item
            CyUniqueID imgId = new CyUniqueID("Bootloader", m_guid, "Bootloader Host");
            // The icon is shrunk to a 16x16 thumbnail and stored under imgId, which the button
            // command below refers to.
            m_framework.ImageStrips.Add(imgId, Resources.icon.ToBitmap().GetThumbnailImage(16, 16, null, IntPtr.Zero));

            // Clicks on ToolsBootloader reach BootloaderClicked through Execute, and IsValid
            // admits only this command.
            m_framework.RegisterCommandHandler(ToolsBootloader, this, BootloaderClicked);

            CyButtonCommand buttonCommand =
                CyButtonCommand.Obtain(m_framework, ToolsBootloader, Resources.BootloaderMenuItem, 0, imgId);
            buttonCommand.CanCustomizeCreate = false;
            CyPopupButtonCommand popupCommand = CyPopupButtonCommand.Obtain(m_framework,
                                                                             NorleNoFramework.MenuToolsId,
                                                                             String.Empty);
            var popup = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(popupCommand);
            // The button link is placed before the Tools Options command in the Tools popup.
            popup.CommandLinks.Add(buttonCommand.CreateCommandLink(false, CyCommandIDs.ToolsOptions,
                ActiproSoftware.UIStudio.Bar.BarMergeAction.Before));

            // The links are copied into the popup command's defaults.
            popupCommand.DefaultCommandLinks.AddRange(popup.CommandLinks.CloneToArray());

            CyMenuBar newMenu = new CyMenuBar("bootloader");
            newMenu.CommandLinks.Add(popup);
            m_framework.RequestMenuMerge(newMenu);
        }

        #endregion

        #region ICyPlugin Members

        public CyClosingResult Closing()
        {
            return CyClosingResult.CanClose;
        }

        public void Closed()
        {
            m_framework = null;
        }

        #endregion

        public static CyBootloaderHostPlugin GetAppPlugin()
        {
            object pluginObj;

            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                // The result is null when there is no current app, when the key is absent, or when
                // the stored object is not this type.
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out pluginObj))
                {
                    return pluginObj as CyBootloaderHostPlugin;
                }
            }

            return null;
        }

        #region Event Handlers

        /// <summary>
        /// A launch failure is shown through the application's message manager rather than thrown.
        /// </summary>
        protected virtual void BootloaderClicked(object sender, CyCommandClickedEventArgs e)
        {
            //Gets the current application
            CyApp curApp = CyApp.GetCurrentApp();

            //Gets the path to the bootloader host
            string boot_host = Path.Combine(Path.Combine(curApp.InstallLocation, "bin"), "bootloader_host.exe");
            //Opens the bootloader host
            CyErr err = CyWinShell.Open(boot_host);

            //Check if there was an error
            if (err.IsNotOk)
            {
                CyStandardMessages.ErrorOpeningApplication(CyApp.GetCurrentApp().MessageManager, boot_host, err.Message);
            }
        }

        #endregion

        #region ICyCommandTarget Members

        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        public bool IsValid(CyCommandID commandId)
        {
            return commandId == ToolsBootloader;
        }

        #endregion
    }
}
