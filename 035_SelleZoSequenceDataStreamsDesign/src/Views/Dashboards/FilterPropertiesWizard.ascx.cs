/*
 * Runs a modal dialog that edits one dashboard filter's properties. The filter arrives serialized
 * in the request query, is deserialized on the first load and kept in ViewState across postbacks.
 * A category-specific properties control is loaded into a placeholder and registers itself back
 * through RegisterFilterPropertiesEditor. On OK, the wizard asks that control to update the
 * properties, then replaces the response with a script that returns the serialized filter and
 * closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class FilterPropertiesWizard : ComponentWizard<DataStream>, IFilterPropertiesEditor
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage FilterPropertiesPage;

        IFilterPropertiesOptionEditor filterPropertiesOptionEditor;

        public WizardForm Wizard
        {
            get { return WizardForm; }
        }

        public override WebDesignerWindowType WindowType
        {
            get { return WebDesignerWindowType.WizardWindow; }
        }

        private PlaceHolder FilterPropertiesPlaceHolder
        {
            get { return ((WizardPage)FilterPropertiesPage).FindControl<PlaceHolder>("FilterPropertiesPlaceHolder"); }
        }

        /// <summary>
        /// Resolved from the hosting page, so the page must implement IFilterPropertiesEditor; the
        /// loaded properties controls use the same lookup.
        /// </summary>
        IFilterPropertiesEditor Editor
        {
            get
            {
                return Page as IFilterPropertiesEditor;
            }
        }

        public FilterProperties FilterProperty
        {
            // ViewState-backed, so the deserialized filter survives postbacks without rereading
            // the query.
            get { return this.ViewState.Get<FilterProperties>("FilterProperty"); }
            set { this.ViewState.Set("FilterProperty", value); }
        }

        protected override bool IsAccessAllowed()
        {
            return IsLoggedIn();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Deserializes only when ViewState holds no filter yet and the query carries a
            // non-blank value.
            if (FilterProperty == null)
            {
                FilterPropertiesWizardOptions options = new FilterPropertiesWizardOptions(this, Page.Request.Url.Query);
                if (!string.IsNullOrWhiteSpace(options.Value))
                {
                    FilterProperty = DashboardFilterPropertiesSerializer.DeserializeConverter(options.Value);
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            FilterPropertiesWizardOptions options = new FilterPropertiesWizardOptions(this, Page.Request.Url.Query);
            if (!String.IsNullOrEmpty(options.PageTitle))
            {
                Page.Title = options.PageTitle;
            }
            if (!String.IsNullOrEmpty(options.WizardTitle))
            {
                // Titles come from the query and override the defaults just before rendering.
                WizardForm.ActivePage.Title = options.WizardTitle;
            }
            base.Render(writer);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            string filterPropertiesControlFormat = "~/Web/UI/Analytics/Views/Dashboards/{0}FilterProperties.ascx";
            // The category names the control file; for example, a Date category loads
            // .../Dashboards/DateFilterProperties.ascx.
            Control filterPropertiesControl = base.LoadControl(String.Format(filterPropertiesControlFormat, Editor.FilterProperty.PropertiesAdapter.Category));
            FilterPropertiesPlaceHolder.Controls.Add(filterPropertiesControl);

            Wizard.OkButtonClick += new EventHandler(OnWizardFormOkButtonClick);
        }

        void IFilterPropertiesEditor.RegisterFilterPropertiesEditor(IFilterPropertiesOptionEditor editor)
        {
            filterPropertiesOptionEditor = editor;
        }

        void OnWizardFormOkButtonClick(object sender, EventArgs e)
        {
            if (this.Page.IsValid)
            {
                // Only the last control to register is updated, and it must have registered in its
                // own OnLoad before OK is handled.
                filterPropertiesOptionEditor.UpdateProperties();
                Page.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
                Page.Response.Write("window.returnValue=");
                // The serialized filter is wrapped as a JavaScript string literal and becomes the
                // dialog's return value.
                Page.Response.Write(JsUtil.EncloseJsValueString(DashboardFilterPropertiesSerializer.SerializeConverter(Editor.FilterProperty)));
                Page.Response.Write(";\n");
                Page.Response.Write("top.closeDialog(window)\n");
                Page.Response.Write("\n//-->\n</script></head><body></body></html>");
                // Ends the response so no normal page markup is written after the script.
                Page.Response.End();
            }
        }
    }
}
