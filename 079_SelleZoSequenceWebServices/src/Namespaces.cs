// Namespaces that using-directives of this assembly name but that hold no type here. Declaring
// them empty lets those directives compile.
namespace SelleZo.Sequence.Services { }
