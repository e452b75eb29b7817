// Example: does the designer application's part for the Bootloader Host plugin: loads it, shows
// what it merged into the Tools menu, and clicks that entry, which starts bin/bootloader_host.exe.
using System;
using System.IO;
using System.Linq;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.Tools.CyBootLoaderHost;
using NorleNo.Framework;

namespace NorleNo.Examples.PluginHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main()
        {
            CyApp app = new CyApp();
            NorleNoFramework framework = new NorleNoFramework();
            CyBootloaderHostPlugin plugin = new CyBootloaderHostPlugin();
            // The same order as CyBootLoaderHostApp's constructor: keep the plugin under its GUID,
            // Init it, then PostPluginsLoadedInit.
            app.LoadPlugin(plugin);
            plugin.Init(framework);
            plugin.PostPluginsLoadedInit();

            // SelectMany flattens the links of every merge; only popup links keyed as the Tools
            // menu are kept, so nothing prints if none matched.
            foreach (BarPopupButtonLink menu in framework.MenuMerges.SelectMany(m => m.CommandLinks).OfType<BarPopupButtonLink>()
                                                          .Where(p => p.Command.Key == NorleNoFramework.MenuToolsId.Key))
            {
                foreach (BarCommandLink link in menu.CommandLinks)
                {
                    // The cast throws if a Tools entry carries any other command type.
                    CyButtonCommand command = (CyButtonCommand)link.Command;
                    Console.WriteLine("Tools menu entry \"{0}\", image {1}x{2}, {3} {4}", command.Text,
                        command.Image.Width, command.Image.Height, link.MergeAction, link.MergeTargetKey);
                }
            }

            Console.WriteLine("Clicking it: starts {0}", Path.Combine(Path.Combine(app.InstallLocation, "bin"), "bootloader_host.exe"));
            // False means no handler took the command, which is reported with exit code 1.
            if (!framework.ClickCommand(CyBootloaderHostPlugin.ToolsBootloader))
            {
                Console.WriteLine("The command has no handler.");
                return 1;
            }
            foreach (string error in app.MessageManager.Errors)
            {
                Console.WriteLine("Message manager error: {0}", error);
            }
            // The error list grows from the application's creation on, so any error recorded at
            // all makes the exit code 1.
            return app.MessageManager.Errors.Count == 0 ? 0 : 1;
        }
    }
}
