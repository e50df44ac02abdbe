using System.Runtime.CompilerServices;

// The parts built on the job host use its internal members: the distribution (Guard), the jobs
// runtime (the jobs configuration section, the trace) and the jobs data providers (the host data
// provider contract and its rows).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Jobs.Distribution")]
[assembly: InternalsVisibleTo("SelleZo.Sequence.Jobs.Runtime")]
[assembly: InternalsVisibleTo("SelleZo.Sequence.Jobs.Data")]
[assembly: InternalsVisibleTo("SelleZo.Tests")]
// The system database's stand-in (stubs/SystemDatabase) implements the host data provider contract over its rows.
[assembly: InternalsVisibleTo("SystemDatabase")]
