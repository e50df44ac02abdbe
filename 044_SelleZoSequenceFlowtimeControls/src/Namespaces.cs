// Namespaces that using-directives of this assembly name but that hold no type here. Declaring
// them empty lets those directives compile; the types they stood for live in other assemblies.
namespace SelleZo.AspNet { }
namespace SelleZo.Sequence.Analytics { }
namespace SelleZo.Sequence.Analytics.Queries { }
namespace SelleZo.Sequence.DataStreams.Variables { }
namespace SelleZo.Sequence.Flowtime.Helpers { }
namespace SelleZo.Sequence.Flowtime.Serializer { }
namespace SelleZo.Sequence.Handler { }
namespace SelleZo.Sequence.Localization { }
namespace SelleZo.Sequence.Metamodel { }
namespace SelleZo.Sequence.Processes { }
namespace SelleZo.Sequence.ProcessModel { }
namespace SelleZo.Sequence.Repository { }
namespace SelleZo.Sequence.Setup { }
namespace SelleZo.Sequence.Views.Setup { }
namespace SelleZo.Sequence.Views.UI { }
namespace SelleZo.Sequence.Web.Controls { }
namespace SelleZo.Sequence.Web.Services { }
namespace SelleZo.Sequence.Web.Views { }
namespace SelleZo.AspNet.Core { }
namespace SelleZo.Sequence.Handler.UI { }
namespace SelleZo.Sequence.ProcessModel.Graphs { }
namespace SelleZo.Sequence.Repository.Models { }
namespace SelleZo.Sequence.Setup.Web { }
namespace SelleZo.AspNet.Core.Utility { }
namespace SelleZo.Sequence.Setup.Web.UI { }
