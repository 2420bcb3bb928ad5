using System.Reflection;

[assembly: AssemblyTitle("Vizier XML")]
[assembly: AssemblyCopyright("Copyright © AID")]
[assembly: AssemblyVersion("3.0.0.0")]
[assembly: AssemblyFileVersion("3.0.0.0")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
