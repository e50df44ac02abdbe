/*
 * Code-behind of the grid editor panel, which holds a tab strip and a multi-view whose columns
 * step contains the columns editor; it adds no behaviour of its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Forms.Design;
using System.Web.UI.Design;
using SelleZo.Sequence.Forms.Design.Web;
using System.ComponentModel.Design;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.v8
{
    public class GridEditor : UserControl
    {

        protected Panel panelTabsHolder;
        protected TabStrip tabs;
        protected TabStripItem tabColumns;
        protected System.Web.UI.WebControls.Label Label1;
        protected MultiView GridView;
        protected View ColumnsStep;
        /// <summary>
        /// Declared as UserControl. GridWizard.SaveGridCallback finds it by the id columnsEditor
        /// inside gridEditor and casts it to GridColumnsEditor.
        /// </summary>
        protected UserControl columnsEditor;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
