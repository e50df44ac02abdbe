// Namespaces that using-directives of this assembly name but that hold no type here. Declaring
// them empty lets those directives compile; the types they stood for live in other assemblies.
namespace Microsoft.SharePoint.WebControls { }
namespace SelleZo.Sequence.Applications { }
namespace SelleZo.Sequence.Controls { }
namespace SelleZo.Sequence.Definitions { }
namespace SelleZo.Sequence.Delegation { }
namespace SelleZo.Sequence.DynamicProperties.Entities { }
namespace SelleZo.Sequence.Exceptions { }
namespace SelleZo.Sequence.Flowtime.Controls.Services { }
namespace SelleZo.Sequence.Flowtime.SharePoint.Resources { }
namespace SelleZo.Sequence.Messaging.Flowtime { }
namespace SelleZo.Sequence.ProcessEngine { }
namespace SelleZo.Sequence.ProcessEngine.Definition { }
namespace SelleZo.Sequence.ProcessEngine.Search { }
