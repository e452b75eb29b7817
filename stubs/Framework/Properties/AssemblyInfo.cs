// Stand-in for the maker's framework: its assembly's identity.
using System.Reflection;

[assembly: AssemblyTitle("NorleNo Framework (stand-in)")]
[assembly: AssemblyCompany("NorleNo")]
[assembly: AssemblyVersion("1.0.0.0")]
