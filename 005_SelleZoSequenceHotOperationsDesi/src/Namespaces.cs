// using directives in this part name namespaces that no file declares (or that hold no public type in the
// parts it references); these empty declarations let those usings compile (they add no types).
namespace SelleZo.Sequence.ActivityTypes { }
namespace SelleZo.Sequence.ActivityTypes.WebDesign { }
namespace SelleZo.Sequence.Config { }
namespace SelleZo.Sequence.Definitions { }
namespace SelleZo.Sequence.Design.Containers { }
namespace SelleZo.Sequence.Design.ObjectExpressions { }
namespace SelleZo.Sequence.Design.Web.Proxies { }
namespace SelleZo.Sequence.Design.Web.UI.Proxies { }
namespace SelleZo.Sequence.Design.Web.UI.Workflows { }
namespace SelleZo.Sequence.Design.Workspaces { }
namespace SelleZo.Sequence.HotOperations.SolutionManagement { }
namespace SelleZo.Sequence.Management { }
namespace SelleZo.Sequence.Management.ObjectSerialization { }
namespace SelleZo.Sequence.Programmability { }
namespace SelleZo.Sequence.Rules { }
namespace SelleZo.Sequence.Web.Menu { }
namespace SelleZo.Sequence.WebAppConfigSectionManagement { }
namespace SelleZo.Sequence.Workflows { }
