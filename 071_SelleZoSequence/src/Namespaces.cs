// Namespaces that using-directives of this assembly name but that hold no type here or in the parts
// it references. Declaring them empty lets those directives compile; they add no types.
namespace SelleZo.Runtime { }
namespace SelleZo.Security { }
namespace SelleZo.Sequence.Design.Data { }
namespace SelleZo.Sequence.Design.Data.Forms { }
namespace SelleZo.Sequence.Design.Extensions { }
namespace SelleZo.Sequence.Design.Serialization { }
namespace SelleZo.Sequence.Design.Serialization.Activities { }
namespace SelleZo.Sequence.Design.Web.UI.WorkflowObjectBrowser { }
namespace SelleZo.Sequence.Utilities { }
