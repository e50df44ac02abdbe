using System.Runtime.CompilerServices;

// Part 034 (SelleZo.Sequence.DataStreams) builds its data-stream definitions on the core's internal object model
// (IPersistedWorkflowElement, IWorkflowEditContext, property bags, the XML element serializer) and helpers (Guard).
[assembly: InternalsVisibleTo("SelleZo.Sequence.DataStreams")]
// The tests' own data providers (tests/SelleZo.Tests.Persistence) implement the internal provider contracts;
// the data stream tests list its system data source provider (IDbSystemDataSourceProvider).
[assembly: InternalsVisibleTo("SelleZo.Tests.Persistence")]
