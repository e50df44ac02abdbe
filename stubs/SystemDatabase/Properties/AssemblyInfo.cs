using System.Runtime.CompilerServices;

// The system database's stand-in. The tests' own stores derive from its store bases.
[assembly: InternalsVisibleTo("SelleZo.Tests")]
