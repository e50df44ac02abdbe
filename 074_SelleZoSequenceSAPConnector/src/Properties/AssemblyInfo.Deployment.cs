// The deployment validators (SelleZo.Sequence.Deployment) read the SAP connections and consumers.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SelleZo.Sequence.Deployment")]
