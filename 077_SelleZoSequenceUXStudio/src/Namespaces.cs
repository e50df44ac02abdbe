// Namespaces the files import that hold nothing the files use here (the classes the files use from them
// are written where their callers name them, or are in the parts referenced).
namespace SelleZo.Sequence.UXStudio.Views.Repository.DataModeling { }
namespace SelleZo.Sequence.UXStudio.Controls { }
namespace SelleZo.Sequence.UXStudio.ViewModels { }
namespace SelleZo.Sequence.Forms.Design.ComponentModel { }
namespace SelleZo.Sequence.Forms.Design.Web.Globalization { }
namespace SelleZo.Sequence.Design.Web.UI.WebParts { }
namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel.Design { }
namespace SelleZo.Sequence.Design.Messaging { }
namespace SelleZo.Sequence.Configuration.Resources { }
namespace SelleZo.Sequence.Configuration.Caching.Design { }
namespace SelleZo.Sequence.Extensions.Metadata { }
namespace SelleZo.Sequence.Runtime.VersionControl { }
namespace SelleZo.Utilities { }
namespace SelleZo.Rad.Web.UI.Clientside { }
