// Namespaces that using-directives of this assembly name but that hold no type here. Declaring
// them empty lets those directives compile; the types they stood for live in other assemblies.
namespace SelleZo.Sequence.BackgroundRuntime { }
namespace SelleZo.Sequence.DocMan { }
namespace SelleZo.Sequence.DocMan.Configuration { }
namespace SelleZo.Sequence.DocMan.Transportation { }
namespace SelleZo.Sequence.Messaging.Configuration { }
namespace SelleZo.Sequence.Processes { }
namespace SelleZo.Sequence.Processes.Activities { }
namespace SelleZo.Sequence.Processes.EventProvision { }
namespace SelleZo.Sequence.Processes.Iterators { }
namespace SelleZo.Sequence.Processes.Personalization { }
namespace SelleZo.Sequence.Reporting { }
namespace SelleZo.Sequence.Rules { }
