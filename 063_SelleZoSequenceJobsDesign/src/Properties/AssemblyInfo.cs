using System.Runtime.CompilerServices;

// The tests list a job definition data provider of their own.
[assembly: InternalsVisibleTo("SelleZo.Tests")]
// The system database's stand-in (stubs/SystemDatabase) implements the internal job definition store contract.
[assembly: InternalsVisibleTo("SystemDatabase")]
