// Namespaces that using-directives of this assembly name but that hold no type the assembly uses;
// declaring them empty lets those directives compile.
namespace SelleZo.Sequence.Flowtime.Services.Template { }
namespace SelleZo.Sequence.Flowtime.Services.UI { }
namespace SelleZo.Sequence.Flowtime.Services.Query { }
namespace SelleZo.Sequence.Flowtime.Services.Provider { }
namespace SelleZo.Sequence.Flowtime.Services.Factories { }
namespace SelleZo.Sequence.Flowtime.Services.Common { }
namespace SelleZo.Sequence.Flowtime.Services.Views.Messages.Export { }
namespace SelleZo.Sequence.Query { }
namespace SelleZo.Sequence.Rule { }
namespace SelleZo.Sequence.Logging { }
namespace SelleZo.Sequence.Exceptions { }
namespace SelleZo.Sequence.Common { }
namespace SelleZo.Sequence.Extensions { }
namespace SelleZo.Sequence.Collections.Specialized { }
namespace SelleZo.Sequence.Analytics.Data { }
namespace SelleZo.Sequence.Analytics.Data.Providers { }
namespace SelleZo.Sequence.Analytics.Extensions { }
namespace SelleZo.Extensions { }
namespace SelleZo.Sequence.ServiceModel.Schemas { }
namespace SelleZo.Sequence.ServiceModel.Configuration { }
