/*
 * Serves a wizard dialog in which the user picks an entity query and returns the chosen name to
 * the opener's script. On the first request it opens a read session, loads the entity model
 * through design-time services, hands it to the EntityQueryList on the first wizard page, and
 * registers a script that defines rootQuery. The edit-model button posts back asynchronously and
 * reloads the model the same way. A valid OK click replaces the page output with a small script
 * that sets window.returnValue and closes the dialog.
 */
using System;
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Web;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource {

    public class SelectEntityQueryWizard : DesignSurfacePage {
        protected ValidationSummary PageValidationSummary;
        protected WizardForm WizardForm;

        public override WebDesignerWindowType WindowType {
            get {
                return WebDesignerWindowType.WizardWindow;
            }
        }

        private EntityQueryList QueryList {
            get {
                // Looks up the list on the first wizard page on each access instead of caching it.
                return WizardForm.WizardPages[0].FindControl<EntityQueryList>("QueryList");
            }
        }

        private string ElementId {
            get {
                return Request.QueryString["elementId"];
            }
        }

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);

            if (!Page.IsPostBack) {
                using(var session = CreateReadSession()) {
                    BindQueriesListBox(session);
                }

                // Emits a global rootQuery variable for client script, built from the host's root
                // component query and passed through JsUtil.EncloseJsValueString.
                Page.ClientScript.RegisterStartupScript(GetType(), "queryVariables",
                            string.Format("var rootQuery = {0};", JsUtil.EncloseJsValueString(Host.RootComponentQuery)),
                            true);
            }
        }

        protected override void CreateChildControls() {
            base.CreateChildControls();
            WizardForm.OkButtonClick += WizardFormOkButtonClick;

            WizardButton editModelButton = WizardForm.ActivePage.FindControl<WizardButton>("EditModelButton");

            // Registering the button with the ScriptManager makes its click a partial postback
            // rather than a full page reload.
            ScriptManager.GetCurrent(Page).RegisterAsyncPostBackControl(editModelButton);

        }

        // Handlers for events
        private void WizardFormOkButtonClick(object sender, EventArgs e) {
            // Nothing happens when validation fails, so the wizard stays open and the validation
            // summary can show the errors.
            if (!Page.IsValid)
                return;

            WriteResponse();
        }

        protected void EditModelButtonClick(object sender, EventArgs e) {
            using (var session = CreateReadSession()) {
                BindQueriesListBox(session);
            }
        }

        private void WriteResponse() {
            // notify dialog
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");

            // The value handed back to the opener is the name of the query currently selected in
            // the list.
            Response.Write(JsUtil.EncloseJsValueString(QueryList.SelectedQueryName));

            Response.Write(";\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Response.End stops the request here, so the normal page render does not follow the
            // script.
            Response.End();
        }

        private void BindQueriesListBox(FormDesignSession session) {
            var model = GetEntityModel(session);
            QueryList.EntityModel = model;
        }

        // Additional helpers
        private EntityModel GetEntityModel(FormDesignSession session) {
            // All three services come from the same session; the model is resolved from the host's
            // data model using the workspace.
            IDesignerHost host = (IDesignerHost)session.GetService(typeof(IDesignerHost));
            IEntityModelWorkspace workspace = (IEntityModelWorkspace)session.GetService(typeof(IEntityModelWorkspace));

            return ((IDesignTimeDataModelProvider)session.GetService(typeof(IDesignTimeDataModelProvider))).
                        GetDataModel(host).
                        EntityModelFactory.GetModel(workspace);
        }
    }           
}
