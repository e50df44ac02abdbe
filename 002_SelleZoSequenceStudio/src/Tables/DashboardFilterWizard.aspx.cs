/*
 * Add-or-edit page for a dashboard filter. On the first render it either asks the design service
 * for a new filter or loads an existing one by the query-string id. It keeps that filter in
 * ViewState with an IsNew flag and fills the name, description and two hidden id fields. Update
 * re-reads the filter by its stored Id, copies in the name and description and saves it. Close
 * deletes the filter again when the page was opened to add one. Both then redirect to
 * QueryDataView for the current query path, and a server validator enforces case-insensitive name
 * uniqueness.
 */
using System;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Services.DataServices;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Tables
{
    public class DashboardFilterWizard : TableAddBasePage
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.HiddenField DashboardFilterIdHiddenField;
        protected System.Web.UI.WebControls.HiddenField DashboardFilterFormIdHiddenField;
        protected System.Web.UI.HtmlControls.HtmlTable tblMain;
        protected System.Web.UI.WebControls.Label lblTitle;
        protected System.Web.UI.WebControls.Label lblTableName;
        protected System.Web.UI.WebControls.Label NameLabel;
        protected System.Web.UI.WebControls.TextBox NameTextBox;
        protected System.Web.UI.WebControls.Label DescriptionLabel;
        protected System.Web.UI.WebControls.TextBox DescriptionTextBox;
        protected System.Web.UI.WebControls.Label EditFilterLabel;
        protected System.Web.UI.HtmlControls.HtmlInputButton EditFilterButton;
        protected System.Web.UI.WebControls.Label EditMappingLabel;
        protected System.Web.UI.HtmlControls.HtmlInputButton EditMappingButton;
        protected System.Web.UI.WebControls.Button UpdateButton;
        protected System.Web.UI.WebControls.Button CloseButton;

        /// <summary>
        /// Filter loaded or created on the first render, kept in ViewState so postbacks can reach
        /// its Id without going back to the query string.
        /// </summary>
        private DashboardFilter DashboardFilter
        {
            get
            {
                return this.ViewState.Get<DashboardFilter>("DashboardFilter");
            }
            set
            {
                this.ViewState.Set("DashboardFilter", value);
            }
        }

        /// <summary>
        /// Parsed from the "id" query-string value on every access and never cached; Guid.Empty
        /// here is what marks the page as adding rather than editing.
        /// </summary>
        private Guid DashboardFilterId
        {
            get
            {
                Guid result;
                GuidUtil.TryParse(Request.QueryString["id"], out result);
                return result;
            }
        }

        /// <summary>
        /// Set only on the first render, from whether DashboardFilterId is Guid.Empty, and stored
        /// in ViewState so Close and name validation still know the mode on postbacks.
        /// </summary>
        private Boolean IsNew
        {
            get
            {
                return this.ViewState.Get<Boolean>("IsNew");
            }
            set
            {
                this.ViewState.Set("IsNew", value);
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Only these two buttons post back; the two edit buttons are plain HTML inputs with no
            // server handler, so they act only on the client.
            this.CloseButton.Click += new EventHandler(this.OnCloseButtonClick);
            this.UpdateButton.Click += new EventHandler(this.OnUpdateButtonClick);
        }

        private void OnCloseButtonClick(Object sender, EventArgs e)
        {
            try
            {
                Guid id;
                // Only a filter obtained for an add is deleted, and only when the hidden field
                // still holds a parseable id; cancelling an existing filter leaves it untouched.
                // Example: opening the page without an id and then pressing Cancel removes the
                // filter obtained on the first render.
                if (this.IsNew && GuidUtil.TryParse(this.DashboardFilterIdHiddenField.Value, out id))
                {
                    this.Engine.GetService<IMonitoringDesignService>().DeleteDashboardFilter(id);
                }

                // Response.Redirect ends the response by throwing ThreadAbortException, which the
                // next catch swallows so it is not shown as an error.
                Response.Redirect("QueryDataView.aspx?queryPath=" + this.QueryPath);
            }
            catch (System.Threading.ThreadAbortException)
            {
                return;
            }
            catch (Exception ex)
            {
                this.ShowError(ex.Message);
            }
        }

        private void OnUpdateButtonClick(Object sender, EventArgs e)
        {
            // Stops when any validator failed, including the duplicate-name check in
            // OnNameServerValidate.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // The filter is fetched again by the Id held in ViewState rather than saved from
                // the ViewState copy, so only name and description change and every other field
                // keeps its stored value.
                DashboardFilter filter = this.Engine.GetService<IMonitoringService>().GetDashboardFilter(this.DashboardFilter.Id);
                filter.Name = this.NameTextBox.Text;
                filter.Description = this.DescriptionTextBox.Text;

                this.Engine.GetService<IMonitoringDesignService>().UpdateDashboardFilter(filter);
                // Clearing IsNew marks the filter as saved, so Close no longer treats it as one to
                // delete.
                this.IsNew = false;

                Response.Redirect("QueryDataView.aspx?queryPath=" + this.QueryPath);
            }
            catch (System.Threading.ThreadAbortException)
            {
                return;
            }
            catch (Exception ex)
            {
                this.ShowError(ex.Message);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(this.DashboardFilterIdHiddenField);
            this.RegisterControlOnClient(this.DashboardFilterFormIdHiddenField);

            this.UpdateButton.Text = RsButtons.Update;
            this.CloseButton.Text = RsButtons.Cancel;
            this.NameLabel.Text = RsFieldLabels.Name;
            this.DescriptionLabel.Text = RsFieldLabels.Description;
            this.EditFilterLabel.Text = RsFieldLabels.DashboardFilter;
            this.EditMappingLabel.Text = RsFieldLabels.Mappings;

            // The title reads the query-string id directly; this agrees with IsNew because the
            // query string is the same on every postback.
            if (this.DashboardFilterId == Guid.Empty)
            {
                this.lblTitle.Text = RsFieldLabels.AddRecordTo;
            }
            else
            {
                this.lblTitle.Text = RsFieldLabels.UpdateTable;
            }

            this.lblTableName.Text = RsTableNames.DashboardFilters;

            // Loading happens only on the first request; on postbacks the text boxes keep the
            // user's input and the filter comes from ViewState.
            if (!Page.IsPostBack)
            {
                Guid filterId = this.DashboardFilterId;
                this.IsNew = (filterId == Guid.Empty);

                DashboardFilter filter = this.IsNew ? this.Engine.GetService<IMonitoringDesignService>().CreateDashboardFilter() : this.Engine.GetService<IMonitoringService>().GetDashboardFilter(filterId);

                this.DashboardFilter = filter;

                this.NameTextBox.Text = filter.Name;
                this.DescriptionTextBox.Text = filter.Description;
                // The filter's Id and FormId go into the hidden fields registered on the client
                // above, so page script behind the edit buttons can read them.
                this.DashboardFilterIdHiddenField.Value = filter.Id.ToString();
                this.DashboardFilterFormIdHiddenField.Value = filter.FormId.ToString();

                this.Form1.Attributes.Add("dir", GlobalizationInfo.Current.IsLeftToRight ? "ltr" : "rtl");
            }

            // Without Write permission, Update is hidden and both client-side edit buttons are
            // disabled, leaving only Cancel.
            if (this.Permission != TablePermissionAccess.Write)
            {
                this.UpdateButton.Visible = false;
                this.EditFilterButton.Attributes["disabled"] = "true";
                this.EditMappingButton.Attributes["disabled"] = "true";
            }

            base.OnPreRender(e);
        }

        protected void OnNameServerValidate(Object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
        {
            IMonitoringService service = this.GetService<IMonitoringService>();

            if (this.IsNew)
            {
                // Adding: any existing filter whose name matches while ignoring case makes the
                // value invalid, so an existing "Sales" rejects "sales".
                args.IsValid = !service.GetDashboardFilters().Any(d => String.Compare(d.Name, args.Value, true) == 0);
                return;
            }

            // Editing: the filter's own Id is excluded, so keeping its current name passes while
            // taking another filter's name fails.
            args.IsValid = !service.GetDashboardFilters().Any(d => d.Id != this.DashboardFilter.Id && String.Compare(d.Name, args.Value, true) == 0);
        }
    }
}
