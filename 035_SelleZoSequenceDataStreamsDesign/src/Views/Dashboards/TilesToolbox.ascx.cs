/*
 * Fills the dashboard designer's toolbox during pre-render with one clickable item for each visual
 * already in the data stream being edited, sorted by name. It also registers the update panel and
 * the toolbox script on the client.
 */
using System;
using SelleZo.Sequence.Web.UI.Controls;
using SelleZo.Sequence.Web.Utility;
using System.Linq;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.DataStreams.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Web.UI.Shell;
namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public class TilesToolbox : SequenceUserControl
    {
        protected System.Web.UI.UpdatePanel ExistingTileUpdatePanel;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ExistingTiles;


        /// <summary>
        /// Assumes the hosting page is a ComponentWindow&lt;Dashboard&gt; whose component's parent
        /// is the data stream; any other page fails the cast.
        /// </summary>
        private DataStream dataStream
        {
            get
            {
                return (DataStream)((ComponentWindow<Dashboard>)Page).Component.Parent;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.RegisterControlOnClient(ExistingTileUpdatePanel);

            foreach (var visual in dataStream.Visuals.OrderBy(v => v.Name))
            {
                ToolboxItem existingTitleItem = new ToolboxItem();
                existingTitleItem.ToolId = visual.GetType().Name;
                existingTitleItem.DisplayName = visual.Name;
                existingTitleItem.ToolTip = visual.Name;
                // The icon is looked up by the visual's CLR type name.
                existingTitleItem.ImageUrl = "~/Web/UI/Shell/ToolboxImageHandler.ashx?toolboxId=Sequence.VisualsDesigner&toolId=" + visual.GetType().Name + "&v=8.0.0.0";
                // Clicking passes the visual's id to InvokeToolboxItem as an encoded JS string,
                // and return false stops the default click action.
                existingTitleItem.Attributes.Add("onclick", "InvokeToolboxItem(" + visual.Id.ToString().EncloseJsValueString() + ");return false");

                ExistingTiles.Controls.Add(existingTitleItem);
            }

            Page.ClientScript.RegisterClientScriptInclude("toolboxjs", UrlUtility.GetFingerprint("~/Web/UI/Analytics/Resources/JavaScript/designer.toolbox.min.js"));
        }
    }
}
