using System.Reflection;

// The main window shows Application.ProductVersion, which is read from the file version.
[assembly: AssemblyTitle("Sequence Toolkit")]
[assembly: AssemblyProduct("Sequence Toolkit")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
