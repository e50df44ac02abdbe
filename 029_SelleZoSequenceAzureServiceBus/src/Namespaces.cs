// Namespaces that using-directives of this assembly name but that hold no type here. Declaring
// them empty lets those directives compile; the types they stood for live in other assemblies.
namespace SelleZo.Sequence.Conditions { }
