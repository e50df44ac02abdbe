namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
    public partial class SelectSnippet
    {
        protected SelleZo.Rad.Web.UI.RadTreeView FolderTreeView;
        protected SelleZo.Rad.Web.UI.RadGrid SnippetsGrid;
        protected SelleZo.Rad.Web.UI.RadAjaxLoadingPanel AjaxLoadingPanel;
    }
}
