// Stand-in for the maker's framework: starts programs and hands files to the system's opener.
using System;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    public static class CyWinShell
    {
        /// <summary>Starts the program (a .NET program through the runtime that runs this one).</summary>
        public static CyErr Open(string path)
        {
            return Start(new ProcessStartInfo(path) { UseShellExecute = false });
        }

        /// <summary>Hands the file to the program that the system opens such files with.</summary>
        public static CyErr OpenFileInExternalApp(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                return Start(new ProcessStartInfo("xdg-open") { Arguments = "\"" + path + "\"", UseShellExecute = false });
            }
            return Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>Opens the file with a program of the system's choice.</summary>
        public static CyErr OpenAs(string path)
        {
            return OpenFileInExternalApp(path);
        }

        private static CyErr Start(ProcessStartInfo info)
        {
            try
            {
                Process.Start(info);
                return CyErr.Ok;
            }
            catch (Exception ex)
            {
                return new CyErr(ex.Message);
            }
        }
    }
}
