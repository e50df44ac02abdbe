using System.Runtime.CompilerServices;

// The tests (tests/SelleZo.Tests) list a monitoring data provider of their own in an engine's
// persistence section; the provider contract (SelleZo.Sequence.Monitoring.Providers) is internal.
[assembly: InternalsVisibleTo("SelleZo.Tests")]

// The system database's stand-in (stubs/SystemDatabase) keeps charts behind the internal monitoring store contract.
[assembly: InternalsVisibleTo("SystemDatabase")]
