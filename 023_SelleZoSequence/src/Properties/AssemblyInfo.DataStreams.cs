using System.Runtime.CompilerServices;

// Part 034 (SelleZo.Sequence.DataStreams) builds its data-stream definitions on the core's internal object model
// (IPersistedWorkflowElement, IWorkflowEditContext, property bags, the XML element serializer) and helpers (Guard).
[assembly: InternalsVisibleTo("SelleZo.Sequence.DataStreams")]
// The system database's stand-in (stubs/SystemDatabase) implements the internal provider contracts;
// its system data source provider among them (IDbSystemDataSourceProvider).
[assembly: InternalsVisibleTo("SystemDatabase")]
