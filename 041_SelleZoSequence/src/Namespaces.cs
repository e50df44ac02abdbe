// Namespaces that using-directives of this assembly name but that hold no type here (nor in the
// assemblies it references). Declaring them empty lets those directives compile.
namespace SelleZo.Sequence.ComponentModel.Linq { }
namespace SelleZo.Sequence.Cryptography { }
namespace SelleZo.Sequence.Data.Converters { }
namespace SelleZo.Sequence.Expressions.Configuration { }
namespace SelleZo.Sequence.Linq.Caching { }
namespace SelleZo.Sequence.Linq.Framework { }
namespace SelleZo.Sequence.Linq.Query { }
namespace SelleZo.Sequence.Logging { }
namespace SelleZo.Sequence.Mappings { }
namespace SelleZo.Sequence.Operations.Models { }
namespace SelleZo.Sequence.Properties { }
namespace SelleZo.Sequence.Reflection { }
namespace SelleZo.Sequence.SequenceTypes { }
namespace SelleZo.Sequence.Utility.Collections { }
namespace SelleZo.Sequence.Utility.Design { }
namespace SelleZo.Sequence.Web.UI.Controls { }
namespace SelleZo.Sequence.Web.UI.Design { }
