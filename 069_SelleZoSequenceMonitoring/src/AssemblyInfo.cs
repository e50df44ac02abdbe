using System.Runtime.CompilerServices;

// The tests (tests/SelleZo.Tests) list a monitoring data provider of their own in an engine's
// persistence section; the provider contract (SelleZo.Sequence.Monitoring.Providers) is internal.
[assembly: InternalsVisibleTo("SelleZo.Tests")]
