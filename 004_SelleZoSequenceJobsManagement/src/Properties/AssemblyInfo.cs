using System.Runtime.CompilerServices;

// The jobs designer (063) adds the management endpoint behaviour to the clients it makes; the jobs
// runtime (001) adds the management service behaviour to the service host it opens.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Jobs.Design")]
[assembly: InternalsVisibleTo("SelleZo.Sequence.Jobs.Runtime")]
