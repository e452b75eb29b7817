using System;
using System.Windows.Forms;

namespace NorleNo.Common.Tools.CyBootLoaderHost
{
    /// <summary>
    /// The start of bootloader_host.exe: the main window, or with arguments the command line.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            new CyBootLoaderHostApp();

            if (args.Length > 0)
            {
                new CyBootLoaderHostCmdline(args);
            }
            else
            {
                Application.Run(new CyBootLoaderHost());
            }
        }
    }
}
