using System.Runtime.CompilerServices;

// The tests list their own package store as the engine's data stream package data provider, whose
// contract (IDataStreamPackageDataProvider, the package and part members) is internal to this assembly.
[assembly: InternalsVisibleTo("SelleZo.Tests")]
