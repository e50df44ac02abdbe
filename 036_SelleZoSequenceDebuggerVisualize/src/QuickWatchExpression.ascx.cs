/*
 * On each pre-render, fills the expression text box from the vis.e query value, overwriting any
 * posted text, and registers the box for client-side access.
 */
using System;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls;

namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI
{
    public partial class QuickWatchExpression : SequenceUserControl
    {
        protected override void OnPreRender(EventArgs e)
        {
            ExpressionTextBox.Text = Request.QueryString["vis.e"];

            this.RegisterControlOnClient(ExpressionTextBox);

            base.OnPreRender(e);
        }
    }
}
