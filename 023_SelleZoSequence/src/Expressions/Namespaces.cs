// Namespaces that using-directives of the expression and activity files name but that hold no type
// of this assembly.
namespace SelleZo.Sequence.Expressions.Projection.ObjectModel { }
namespace SelleZo.Sequence.Expressions.Projection.Dynamic { }
namespace SelleZo.Sequence.Expressions.Configuration { }
namespace SelleZo.Sequence.ComponentModel.EventDescriptors { }
namespace SelleZo.Sequence.Resources.Expressions { }
namespace SelleZo.Sequence.Resources.Strings.Runtime { }
