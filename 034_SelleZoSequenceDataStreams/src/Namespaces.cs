// Namespaces that using-directives of this assembly name but that hold no type here. Declaring
// them empty lets those directives compile; the types they stood for live in other assemblies.
namespace SelleZo.Linq { }
namespace SelleZo.Sequence.Activities.Design { }
namespace SelleZo.Sequence.DataStreams.Extensibility.ServerSide { }
namespace SelleZo.Sequence.DataStreams.Global.Dependency { }
namespace SelleZo.Sequence.DataStreams.Model { }
namespace SelleZo.Sequence.Environment.Extensions.Composition { }
namespace SelleZo.Sequence.Processes { }
namespace SelleZo.Sequence.Runtime.Tracking { }
namespace SelleZo.Sequence.ServiceStack { }
namespace SelleZo.Sequence.Specialized { }
namespace SelleZo.Sequence.WorkflowExtensions { }
