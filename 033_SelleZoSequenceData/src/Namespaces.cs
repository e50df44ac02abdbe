// Namespaces that using-directives of this assembly name but that hold no type here. Declaring
// them empty lets those directives compile.
namespace SelleZo.Sequence.Activities.DataStatistics { }
namespace SelleZo.Sequence.Data.Configuration { }
namespace SelleZo.Sequence.Data.Entity { }
namespace SelleZo.Sequence.Data.ServiceModel { }
namespace SelleZo.Sequence.Definitions { }
namespace SelleZo.Sequence.Entities { }
namespace SelleZo.Sequence.ServiceModel { }
namespace SelleZo.Sequence.Services.Query { }
namespace SelleZo.Sequence.Threading { }
