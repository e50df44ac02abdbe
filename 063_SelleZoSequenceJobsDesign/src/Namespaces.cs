// Namespaces that the part's files import and that hold nothing the files use.
namespace SelleZo.Sequence.Jobs.Design.Model
{
}

namespace SelleZo.Sequence.Jobs.Design.Web.UI.Jobs
{
}

namespace SelleZo.Sequence.Jobs.Management.Proxy
{
}

namespace SelleZo.Sequence.Web.UI.Documents
{
}
