using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Bootloader Host")]
[assembly: AssemblyDescription("Writes a .cyacd image into a target's flash")]
[assembly: AssemblyCompany("NorleNo")]
[assembly: AssemblyProduct("Bootloader Host")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("BootLoaderHost.Tests")]
