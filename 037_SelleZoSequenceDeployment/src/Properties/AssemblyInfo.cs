// The deployment data providers (SelleZo.Sequence.Deployment.Data) implement this assembly's internal
// provider interfaces.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SelleZo.Sequence.Deployment.Data")]
[assembly: InternalsVisibleTo("SelleZo.Tests")]
[assembly: InternalsVisibleTo("SelleZo.Sequence.Design")]
// The system database's stand-in (stubs/SystemDatabase) numbers the deployment versions it stores (their internal Id setters).
[assembly: InternalsVisibleTo("SystemDatabase")]
