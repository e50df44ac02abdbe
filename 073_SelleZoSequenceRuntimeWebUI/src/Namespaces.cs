// using directives in this part name namespaces that no file declares; these empty declarations let
// those usings compile (they add no types).
namespace SelleZo.Forms { }
namespace SelleZo.Helpers { }
namespace SelleZo.Web.Orgchart { }
namespace SelleZo.Web.UI { }
namespace SelleZo.Sequence.Client.Sharing { }
namespace SelleZo.Sequence.Helpers { }
namespace SelleZo.Sequence.IO { }
namespace SelleZo.Sequence.ProcessModel.Graphs { }
namespace SelleZo.Sequence.Rendering { }
namespace SelleZo.Sequence.Rendering.Actions { }
namespace SelleZo.Sequence.Reporting { }
namespace SelleZo.Sequence.Runtime.FormsEngine { }
namespace SelleZo.Sequence.Runtime.Web.UI.DataTypes { }
namespace SelleZo.Sequence.Runtime.Web.UI.WebControls.HtmlView { }
namespace SelleZo.Sequence.Runtime.Web.UI.Web.HtmlView { }
namespace SelleZo.Sequence.Services { }
namespace SelleZo.Sequence.Validation { }
namespace SelleZo.Sequence.Views.Storage { }
