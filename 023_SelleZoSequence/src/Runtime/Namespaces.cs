// Namespaces of the runtime area that using-directives of this assembly name but that hold no
// type here; declaring them empty lets those directives compile.
namespace SelleZo.Sequence.Runtime.Configuration { }
namespace SelleZo.Sequence.Execution { }
namespace SelleZo.Sequence.AdministrationManagement { }
