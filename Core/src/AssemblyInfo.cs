using System.Reflection;
using System.Runtime.CompilerServices;

// Information about this assembly is defined by the following attributes. 
// Change them to the values specific to your project.

[assembly: AssemblyTitle("Rekordbox to Traktor")]
[assembly: AssemblyDescription("Convert your existing Rekordbox library including cue points & loops to Traktor")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("TelneRia")]
[assembly: AssemblyProduct("Rekordbox to Traktor")]
[assembly: AssemblyCopyright("Copyright © TelneRia")]
[assembly: AssemblyTrademark("TelneRia")]
[assembly: AssemblyCulture("")]

// The assembly version has the format "{Major}.{Minor}.{Build}.{Revision}".

[assembly: AssemblyVersion("1.28.0.0")]
[assembly: InternalsVisibleTo("Sollavan.Tests")]
