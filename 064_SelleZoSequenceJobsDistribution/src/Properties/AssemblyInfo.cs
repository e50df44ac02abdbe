using System.Runtime.CompilerServices;

// The jobs runtime's primary leader and worker stations read the distribution's configuration
// (ConfigUtil) and build its stations.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Jobs.Runtime")]
