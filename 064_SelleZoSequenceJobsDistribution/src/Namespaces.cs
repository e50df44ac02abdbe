// Namespaces that the part's files import and that hold nothing the files use.
namespace SelleZo.Sequence.Jobs.Distribution.Messages
{
}

namespace SelleZo.Sequence.Jobs.Distribution.Notifications
{
}

namespace SelleZo.Sequence.Jobs.OutOfProcess
{
}

namespace SelleZo.Sequence.Jobs.Exceptions
{
}
