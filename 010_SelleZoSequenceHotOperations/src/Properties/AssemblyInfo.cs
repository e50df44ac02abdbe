using System.Runtime.CompilerServices;

// The tests (tests/SelleZo.Tests) list a hot operations data provider of their own in an engine's
// persistence section and drive the runtime as its activities and operations do; the provider
// contract (IHotOperationDataProvider) and the runtime's internal interface are internal.
[assembly: InternalsVisibleTo("SelleZo.Tests")]

// The SQL Server hot operations data provider (006) implements the internal provider contract.
[assembly: InternalsVisibleTo("SelleZo.Sequence.HotOperations.Data")]

// The system database's stand-in (stubs/SystemDatabase) keeps dynamic tasks behind the internal provider contract.
[assembly: InternalsVisibleTo("SystemDatabase")]
