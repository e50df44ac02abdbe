using System.Runtime.CompilerServices;

// Part 026 (SelleZo.Sequence.Administration.Data) implements the internal data-provider contracts of this service.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Administration.Data")]
// The tests list a directory-settings data provider of their own in the engine's persistence section.
[assembly: InternalsVisibleTo("SelleZo.Tests")]
// The system database's stand-in (stubs/SystemDatabase) keeps categories behind the internal administration store contract.
[assembly: InternalsVisibleTo("SystemDatabase")]
