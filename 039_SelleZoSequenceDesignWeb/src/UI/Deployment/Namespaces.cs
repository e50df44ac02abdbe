// The deployment pages' using directives name these namespaces of the deployment part (037), which no
// file declares; these empty declarations let those usings compile (they add no types).
namespace SelleZo.Sequence.Deployment.DataStreams { }
namespace SelleZo.Sequence.Deployment.Dashboard.Runtime { }
namespace SelleZo.Sequence.Deployment.ProcessGroups { }
namespace SelleZo.Sequence.Deployment.Solutions.Runtime { }
