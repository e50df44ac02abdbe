using System.Runtime.CompilerServices;

// The tests (tests/SelleZo.Tests) list data providers of their own in an engine's persistence
// section; the provider contracts (SelleZo.Sequence.Providers) and their records are internal.
[assembly: InternalsVisibleTo("SelleZo.Tests")]
