// using directives in this part name namespaces that no file declares (or that hold no public type in the
// parts it references); these empty declarations let those usings compile (they add no types).
namespace SelleZo.Rad.Web.UI.UI { }
namespace SelleZo.Sequence.Activities.Design.Application.Settings { }
namespace SelleZo.Sequence.Data.Files { }
namespace SelleZo.Sequence.Design.Extensions { }
namespace SelleZo.Sequence.Design.Web.UI.Files { }
namespace SelleZo.Sequence.Design.Web.UI.UserControls { }
namespace SelleZo.Sequence.Files.Data.Design.Converters { }
namespace SelleZo.Sequence.Files.Design.Application.Settings { }
namespace SelleZo.Sequence.Files.Transfer { }
namespace SelleZo.Sequence.Files.Transfer.Design { }
namespace SelleZo.Sequence.Web.Extensions { }
namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Controls { }
