using System.Runtime.CompilerServices;

// The system database's stand-in (stubs/SystemDatabase) implements the internal designer options store contract.
[assembly: InternalsVisibleTo("SystemDatabase")]
