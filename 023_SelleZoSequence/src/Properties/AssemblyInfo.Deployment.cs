// The deployment service (SelleZo.Sequence.Deployment) uses the core's database objects, data model
// serializer and workflow element serializer internals.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SelleZo.Sequence.Deployment")]
