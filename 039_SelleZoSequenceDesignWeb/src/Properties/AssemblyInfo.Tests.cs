using System.Runtime.CompilerServices;

// The tests' own store of designer options implements the internal store contract.
[assembly: InternalsVisibleTo("SelleZo.Tests.Persistence")]
