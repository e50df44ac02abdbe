using System.Runtime.CompilerServices;

// The tests list their own package store as the engine's data stream package data provider, whose
// contract (IDataStreamPackageDataProvider, the package and part members) is internal to this assembly.
[assembly: InternalsVisibleTo("SelleZo.Tests")]

// The data streams designer (035) builds its design-time bindings on the runtime's internal binding contracts
// (IDashboardBinding, TileBinding, DataBoundVisualBinding, the binding factories).
[assembly: InternalsVisibleTo("SelleZo.Sequence.DataStreams.Design")]

// The system database's stand-in (stubs/SystemDatabase) keeps data stream packages behind the internal package store contract.
[assembly: InternalsVisibleTo("SystemDatabase")]
