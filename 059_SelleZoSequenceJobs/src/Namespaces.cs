// Namespaces that the part's files import and that hold nothing the files use.
namespace SelleZo.Sequence.Jobs.State
{
}

namespace SelleZo.Sequence.Jobs.ObjectModel
{
}

namespace SelleZo.Sequence.Jobs.Security
{
}

namespace SelleZo.Sequence.MBus.JobManagement
{
}
