// Namespaces that using-directives of this assembly name but that hold no type here or in the parts
// it references. Declaring them empty lets those directives compile; they add no types.
namespace SelleZo.Sequence.Definitions { }
namespace SelleZo.Sequence.Definitions.DesignTime { }
namespace SelleZo.Sequence.Definitions.UnitTesting { }
namespace SelleZo.Sequence.Design.Web.UI.Controls { }
namespace SelleZo.Sequence.Diagrams.Serialization { }
namespace SelleZo.Sequence.Dto { }
namespace SelleZo.Sequence.Services { }
namespace SelleZo.Sequence.Web.Diagrams { }
