// Namespaces that using-directives of this assembly name but that hold no type the assembly uses;
// declaring them empty lets those directives compile.
namespace SelleZo.Sequence.Flowtime.Services.Security { }
namespace SelleZo.Sequence.Flowtime.Services.Aspects { }
namespace SelleZo.Sequence.ServiceModel.WebViews { }
