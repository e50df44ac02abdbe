using System.Runtime.CompilerServices;

// The jobs data providers implement the runtime's internal data contract (listener step rows).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Jobs.Data")]
[assembly: InternalsVisibleTo("SelleZo.Tests")]
// The system database's stand-in (stubs/SystemDatabase) implements the runtime's data contract (listener step rows).
[assembly: InternalsVisibleTo("SystemDatabase")]
