// The deployment service (SelleZo.Sequence.Deployment) uses the core's database objects, data model
// serializer and workflow element serializer internals.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SelleZo.Sequence.Deployment")]
// Its SQL Server data provider (SelleZo.Sequence.Deployment.Data) scripts the same database objects.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Deployment.Data")]
