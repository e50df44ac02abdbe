using System.Runtime.CompilerServices;

// The tests' own stores derive from this assembly's store bases.
[assembly: InternalsVisibleTo("SelleZo.Tests")]
