/*
 * Hosts two filter editors, one for parameterizable queries and one for the others. Before
 * rendering, it registers a formatting script and shows the editor that fits the selected query.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Analytics;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.Expressions;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using static SelleZo.Sequence.DataStreams.WhereExpressionBuilder;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    public class VisualFiltersEditor : VisualComponentDesigner
    {
        protected VisualServiceFiltersEditor VisualServiceFiltersEditor;
        protected VisualTableFiltersEditor VisualTableFiltersEditor;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The fingerprinted URL is registered under a fixed key, so the page includes the
            // script once.
            ScriptManager.RegisterClientScriptInclude(Page, typeof(Page), "designerformatjs",
                UrlUtility.GetFingerprint(Page.ResolveUrl(
                    "~/Web/UI/Analytics/Resources/JavaScript/designer.format.min.js")));

            SetEditorVisibility();
        }

        private void SetEditorVisibility()
        {
            // This is null when no query is selected or the name is not found, and then both
            // editors keep their current visibility.
            bool? targetQueryServiceEnabled = Helper.GetSelectedQuery(Editor.SelectedQueryName)?.IsParameterizable;

            if (targetQueryServiceEnabled.HasValue)
            {
                // Exactly one editor shows: parameterizable queries use the service editor, and
                // all others use the table editor.
                VisualServiceFiltersEditor.Visible = targetQueryServiceEnabled.Value;
                VisualTableFiltersEditor.Visible = !targetQueryServiceEnabled.Value;
            }
            
        }

    }
}
