// The deployment service (SelleZo.Sequence.Deployment) serializes data models with the workspace
// service's data model serializer.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SelleZo.Sequence.Deployment")]
