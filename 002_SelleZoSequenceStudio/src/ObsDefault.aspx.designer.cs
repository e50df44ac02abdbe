namespace SelleZo.Sequence.Studio
{
    public partial class ObsDefault
    {
        protected global::System.Web.UI.WebControls.Label lblDescription;

        protected global::System.Web.UI.WebControls.HyperLink hlHere;
    }
}
