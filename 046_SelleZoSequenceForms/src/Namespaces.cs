// Namespaces that using-directives of this assembly name but that hold no type here (nor in the
// assemblies it references). Declaring them empty lets those directives compile.
namespace SelleZo.Collections.ObjectModel { }
namespace SelleZo.Sequence.Core { }
namespace SelleZo.Sequence.Data.Linq { }
namespace SelleZo.Sequence.Drawing { }
namespace SelleZo.Sequence.Forms.ActivityMessages { }
namespace SelleZo.Sequence.Forms.Collections { }
namespace SelleZo.Sequence.Forms.Config { }
namespace SelleZo.Sequence.Forms.Data.Modeling { }
namespace SelleZo.Sequence.Forms.Drawing { }
namespace SelleZo.Sequence.Forms.Linq { }
namespace SelleZo.Sequence.Forms.Runtime { }
namespace SelleZo.Sequence.Messaging.Runtime { }
namespace SelleZo.Sequence.Runtime.Internal.Interception { }
namespace SelleZo.Sequence.Serialization.Common { }
namespace SelleZo.Sequence.Web.Activities { }
namespace SelleZo.Sequence.Web.IO { }
namespace SelleZo.Sequence.Work { }
namespace SelleZo.Sequence.Xml { }
