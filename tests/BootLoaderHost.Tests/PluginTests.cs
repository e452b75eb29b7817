/*
 * Points the application's install location at a test folder that holds a shell script as
 * bin/bootloader_host.exe, then loads and initialises the bootloader host plugin in a framework.
 * The test checks the Tools menu entry the plugin merges, clicks it and waits for the script's
 * output file. It then deletes the script and expects the message manager to record one error
 * naming its path. The install location is restored in finally, so other tests see the real one.
 */
using System.IO;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NUnit.Framework;

namespace NorleNo.Common.Tools.CyBootLoaderHost.Tests
{
    /// <summary>The plugin in the designer application's stand-in.</summary>
    [TestFixture]
    public class PluginTests
    {
        [Test]
        public void ToolsEntryStartsTheProgram_AFailureGoesToTheMessageManager()
        {
            CyApp app = CyApp.GetCurrentApp();
            string install = app.InstallLocation;
            // During the test, the path the plugin builds for the program comes from this
            // location.
            app.InstallLocation = Path.Combine(TestSupport.Dir, "install");
            string program = Path.Combine(app.InstallLocation, "bin", "bootloader_host.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(program));
            File.WriteAllText(program, "#!/bin/sh\necho started > \"$0.out\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + program).WaitForExit();
            try
            {
                NorleNoFramework framework = new NorleNoFramework();
                CyBootloaderHostPlugin plugin = new CyBootloaderHostPlugin();
                app.LoadPlugin(plugin);
                plugin.Init(framework);
                plugin.PostPluginsLoadedInit();
                Assert.AreSame(plugin, CyBootloaderHostPlugin.GetAppPlugin());
                Assert.AreEqual("NorleNo", plugin.PluginInfo.Company);

                // The plugin's first menu merge adds a popup under the Tools menu, and that popup
                // holds the entry.
                BarPopupButtonLink tools = (BarPopupButtonLink)framework.MenuMerges[0].CommandLinks[0];
                Assert.AreEqual(NorleNoFramework.MenuToolsId.Key, tools.Command.Key);
                BarCommandLink entry = tools.CommandLinks[0];
                Assert.AreEqual("Bootloader Host...", entry.Command.Text);
                // The entry is placed before the Tools Options command and has a 16-pixel wide
                // image.
                Assert.AreEqual(BarMergeAction.Before, entry.MergeAction);
                Assert.AreEqual(CyCommandIDs.ToolsOptions.Key, entry.MergeTargetKey);
                Assert.AreEqual(16, ((CyButtonCommand)entry.Command).Image.Width);

                Assert.IsTrue(framework.ClickCommand(CyBootloaderHostPlugin.ToolsBootloader));
                Assert.IsTrue(TestSupport.Pump(() => File.Exists(program + ".out")));
                // A successful start adds no error.
                Assert.AreEqual(0, app.MessageManager.Errors.Count);

                File.Delete(program);
                Assert.IsTrue(framework.ClickCommand(CyBootloaderHostPlugin.ToolsBootloader));
                // With the program gone, the click still reports handled, and the failure becomes
                // one error whose text names the path.
                Assert.AreEqual(1, app.MessageManager.Errors.Count);
                StringAssert.Contains(program, app.MessageManager.Errors[0]);
            }
            finally
            {
                app.InstallLocation = install;
            }
        }
    }
}
