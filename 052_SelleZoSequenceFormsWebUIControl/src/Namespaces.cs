// Namespaces that using-directives of this assembly name but that hold no type here (nor in the
// assemblies it references). Declaring them empty lets those directives compile.
namespace SelleZo.Rad.Web.UI.Upload.Extensions { }
namespace SelleZo.Sequence.Config.Configuration.ConfigurationSection.ServicesSection { }
namespace SelleZo.Sequence.Forms.Web.UI.Controls.Services { }
namespace SelleZo.Sequence.Security.Principal { }
namespace SelleZo.Sequence.StandardServices.Policies.Routing { }
namespace SelleZo.Sequence.Utility.Linq.Parsing { }
namespace SelleZo.Sequence.Web.Script.Serialization { }
namespace SelleZo.Sequence.Work { }
