// Namespaces that using-directives of this assembly name but that hold no type here (nor in the
// assemblies it references). Declaring them empty lets those directives compile (they add no types).
namespace SelleZo.Sequence.Forms.Design.Wrappers { }
namespace SelleZo.Sequence.Forms.Design.UI.Widgets.Editors { }
namespace SelleZo.Sequence.Forms.Design.Layout { }
namespace SelleZo.Sequence.Forms.Configuration { }
namespace SelleZo.Sequence.Design.DataBinding.Linq { }
namespace SelleZo.Sequence.Data.Design.Xml { }
namespace SelleZo.Sequence.Metadata { }
namespace SelleZo.Sequence.Design.Metadata { }
namespace SelleZo.Sequence.Web.UI.Controls.Metadata { }
namespace SelleZo.Sequence.Reflection { }
namespace SelleZo.Sequence.Design.Web.UI.Design { }
