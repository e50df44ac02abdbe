using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Externals.Tables
{
    public partial class AddExternalAssembly
    {
        protected global::System.Web.UI.WebControls.Label lblTableName;

        protected ExternalAssemblyEditor ExternalAssemblyEditorControl;
    }
}
