/*
 * Add-or-edit page for a colour palette. On the first render it builds an empty Palette when no Id
 * is in the query string. Otherwise it loads the stored palette and fills the name, description
 * and colour-list hidden field. The object and the IsNew flag then live in ViewState. Update
 * copies the three inputs onto that object and calls AddPalette or UpdatePalette by mode, while
 * Cancel simply leaves. Both redirect to QueryDataView without ending the response, and a server
 * validator rejects names already used by another palette, ignoring case.
 */
using System;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Studio.Resources;

namespace SelleZo.Sequence.Studio.Tables
{
	using EntityQueryPage = SelleZo.Sequence.Design.Web.UI.Tables.EntityQueryPage; // the tables' base page
    public class UpdatePalette : EntityQueryPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.HiddenField ColorListHiddenField;
        protected System.Web.UI.HtmlControls.HtmlTable tblMain;
        protected System.Web.UI.WebControls.Label lblTitle;
        protected System.Web.UI.WebControls.Label lblTableName;
        protected System.Web.UI.WebControls.Label NameLabel;
        protected System.Web.UI.WebControls.TextBox NameTextBox;
        protected System.Web.UI.WebControls.Label DescriptionLabel;
        protected System.Web.UI.WebControls.TextBox DescriptionTextBox;
        protected System.Web.UI.WebControls.Label EditPaletteLabel;
        protected System.Web.UI.WebControls.Button UpdateButton;
        protected System.Web.UI.WebControls.Button CloseButton;

        /// <summary>
        /// Parsed from the "Id" query-string value on each access; Guid.Empty means no stored
        /// palette is being edited.
        /// </summary>
        private Guid PaletteId
        {
            get
            {
                Guid result;
                GuidUtil.TryParse(Request.QueryString["Id"], out result);
                return result;
            }
        }

        private Boolean IsNew
        {
            get
            {
                return ViewState.Get<Boolean>("IsNew");
            }
            set
            {
                ViewState.Set("IsNew", value);
            }
        }

        /// <summary>
        /// Palette being edited, held in ViewState from the first render until Update so the same
        /// object, with its Id, is handed back to the design service.
        /// </summary>
        private Palette Pallete
        {
            get
            {
                return ViewState.Get<Palette>("Pallete");
            }
            set
            {
                ViewState.Set("Pallete", value);
            }
        }             

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
                                    
            CloseButton.Click += OnCloseButtonClick;
            UpdateButton.Click += OnUpdateButtonClick;
        }

        private void OnDeleteButtonClick(Object sender, EventArgs e)
        {
            IMonitoringDesignService design = this.Engine.GetService<IMonitoringDesignService>();
            design.DeletePalette(Pallete);
            this.RedirectBack();
        }

        private void OnUpdateButtonClick(Object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            // The ViewState copy is changed in place; ColorList is taken as the raw string of the
            // hidden field, which is registered on the client and never set on the server during a
            // postback.
            IMonitoringDesignService design = this.Engine.GetService<IMonitoringDesignService>();
            Pallete.Name = this.NameTextBox.Text;
            Pallete.Description = this.DescriptionTextBox.Text;
            Pallete.ColorList = this.ColorListHiddenField.Value;

            // A new palette exists only in memory until this call, which is why Cancel has nothing
            // to delete.
            if (IsNew)
            {
                design.AddPalette(Pallete);
            }
            else
            {
                design.UpdatePalette(Pallete);
            }

            this.RedirectBack();
        }

        private void OnCloseButtonClick(Object sender, EventArgs e)
        {
            this.RedirectBack();
        }

        private void RedirectBack()
        {
            // Passing false keeps the request running instead of throwing ThreadAbortException, so
            // the remaining page lifecycle still executes after the redirect is set.
            Response.Redirect("QueryDataView.aspx?queryPath=" + this.QueryPath, false);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.tblMain.Attributes.Add("dir", GlobalizationInfo.Current.IsLeftToRight ? "ltr" : "rtl");

            // Only on the first request: IsNew and Pallete are fixed here, and on postbacks the
            // text boxes keep what the user typed.
            if (!Page.IsPostBack)
            {
                IsNew = (PaletteId == Guid.Empty);

                if (IsNew)
                {
                    // A new palette leaves the inputs empty, so the hidden colour list starts
                    // blank.
                    Pallete = new Palette();
                }
                else
                {
                    IMonitoringService service = this.Engine.GetService<IMonitoringService>();
                    Pallete = service.GetPalette(PaletteId);

                    this.NameTextBox.Text = Pallete.Name;
                    this.DescriptionTextBox.Text = Pallete.Description;
                    // ColorList is turned into a string for the hidden field and comes back on
                    // Update as that field's text.
                    this.ColorListHiddenField.Value = Pallete.ColorList.ToString();
                }
            }

            // Registered on every render, after the first-request load, so the client always sees
            // the current colour-list field.
            this.RegisterControlOnClient(ColorListHiddenField);

            this.UpdateButton.Text = RsButtons.Update;
            this.CloseButton.Text = RsButtons.Cancel;
            this.NameLabel.Text = RsFieldLabels.Name;
            this.DescriptionLabel.Text = RsFieldLabels.Description;
            this.EditPaletteLabel.Text = RsFieldLabels.Palette;
            this.lblTableName.Text = RsTableNames.Palettes;

            if (IsNew)
            {
                this.lblTitle.Text = RsFieldLabels.AddRecordTo;
            }
            else
            {
                this.lblTitle.Text = RsFieldLabels.UpdateTable;
            }

            // Read-only users get no Update button; Cancel stays available.
            if (this.Permission != TablePermissionAccess.Write)
            {
                this.UpdateButton.Visible = false;
            }
        }

        protected void OnNameServerValidate(Object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
        {
            IMonitoringService service = this.Engine.GetService<IMonitoringService>();

            if (IsNew)
            {
                // New palette: any existing palette with the same name, compared ignoring case,
                // fails validation.
                args.IsValid = !service.GetPalettes().Any(p => String.Compare(p.Name, args.Value, true) == 0);
                return;
            }

            // Existing palette: PaletteId from the query string excludes the palette itself, so
            // saving under its own name passes.
            args.IsValid = !service.GetPalettes().Any(p => p.Id != PaletteId && String.Compare(p.Name, args.Value, true) == 0);
        }
    }
}
