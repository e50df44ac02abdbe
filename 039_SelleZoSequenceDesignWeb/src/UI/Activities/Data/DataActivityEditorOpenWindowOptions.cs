/*
 * Options for opening a data activity editor window; they add nothing of their own and pass the
 * activity, owner control and optional query string to the base options.
 */
using System.Web.UI;

    namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
    public class DataActivityEditorOpenWindowOptions : ActivityDetailsOpenWindowOptions
    {
        public DataActivityEditorOpenWindowOptions(Activity activity, Control owner)
            : base(activity, owner)
        {
        }


        internal DataActivityEditorOpenWindowOptions(Activity activity, Control owner, string query)
            : base(activity, owner, query)
        {
        }
    }
}
