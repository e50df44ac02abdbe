/*
 * A modal wizard page that edits one recurrence rule for the rule list's grid. Its settings come
 * from its own URL query, built from the row's options plus the name and dates typed in the grid.
 * On the first request it deserializes the rule passed in the options and lets the query's name
 * and dates replace the rule's own. It then hands the rule, its id and the new flag to the editor
 * control. Ok saves through the editor, and Cancel writes a tiny page that asks the top window to
 * close the dialog.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using System.Security;
using System.Security.AccessControl;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Properties;

namespace SelleZo.Sequence.Design.Web.UI.Globalization
{
    using Sequence = SelleZo.Sequence.Globalization;
    // Inside the namespace: the core's SelleZo.Sequence.Rs (which the designer sees) would hide the using above.
    using Rs = SelleZo.Sequence.Design.Properties.Rs;

    public class BusinessCalendarRecurrenceRuleWizard : SequencePage
    {
        /// <summary>
        /// Created lazily by Options from the request's query string.
        /// </summary>
        private BusinessCalendarRecurrenceRuleWizardOptions options;
        protected WizardForm WizardForm;
        protected WizardTemplatedPage CreateNewBusinessCalendarRecurrenceRulePage;

        private WizardTemplatedPage WizardPage
        {
            get { return (WizardTemplatedPage)WizardForm.ActivePage; }
        }

        private BusinessCalendarRecurrenceRuleWizardOptions Options
        {
            get
            {
                if (options == null)
                    options = new BusinessCalendarRecurrenceRuleWizardOptions(this, Request.Url.Query);
                return options;
            }
        }

        /// <summary>
        /// Looked up inside the wizard's active page.
        /// </summary>
        private BusinessCalendarRecurrenceRuleEditor BusinessCalendarRecurrenceRuleEditor
        {
            get { return WizardPage.FindControl<BusinessCalendarRecurrenceRuleEditor>("BusinessCalendarRecurrenceRuleEditor"); }
        }

        /// <summary>
        /// The theme must be chosen in PreInit; the second theme is used when the layout is right
        /// to left.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            if (Sequence.GlobalizationInfo.Current.IsLeftToRight)
               Page.Theme = "ClassicWizard";
            else
               Page.Theme = "ClassicWizard.he_IL";
            base.OnPreInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            WizardForm.CancelButtonClick += new EventHandler(OnCancelButtonClick);
            WizardForm.OkButtonClick += new EventHandler(OnOkButtonClick);
        }


        protected override void OnPreRender(EventArgs e)
        {
            // Only the first request loads the editor; on postbacks the editor keeps its own
            // state.
            if (!Page.IsPostBack)
            {
                BusinessCalendarRecurrenceRuleEditor editorControl = this.BusinessCalendarRecurrenceRuleEditor;
                Sequence.RecurrenceRule definition = null;

                DateTime startDate = DateTime.Today;
                DateTime endDate = DateTime.Today;

                // DateTime.MinValue means the query date was missing or unparsable, in which case
                // today is used.
                if (Options.StartDate != DateTime.MinValue)
                    startDate = Options.StartDate;
                if (Options.EndDate != DateTime.MinValue)
                    endDate = Options.EndDate;
                
                // With no serialized rule in the options the editor receives a null Definition.
                if (Options.Object != null)
                  using (MemoryStream ms = new MemoryStream(Convert.FromBase64String((string)Options.Object)))
                  {
                    BinaryFormatter serializer = new BinaryFormatter();
                    // Uses the list's binder so the same type checks apply on both sides.
                    serializer.Binder = new BusinessCalendarRecurrenceRuleList.RecurrenceRuleBinder();
                    definition = (Sequence.RecurrenceRule)serializer.Deserialize(ms);
                    if (definition.StartDate != startDate)
                        definition.StartDate = startDate;
                    if (definition.EndDate != endDate)
                        definition.EndDate = endDate;
                    // Name has no fallback, so a missing name query value becomes a null name.
                    if (definition.Name != Options.Name)
                        definition.Name = Options.Name;
                }
                editorControl.Definition = definition;
                editorControl.RecurrenceRuleId = Options.Id;
                editorControl.IsNew = Options.IsNew;
            }
            // Button texts and the title are set on every render, postbacks included.
            WizardPage.FindControl<Button>("Ok").Text = Rs.Ok; 
            WizardPage.FindControl<Button>("Cancel").Text = Rs.Cancel; 
            WizardPage.Title = Rs.BusinessCalendarExceptionRule;
            
            base.OnPreRender(e);
        }

        #region Implementation

        /// <summary>
        /// ThreadAbortException, which ASP.NET raises when a response is ended or redirected, is
        /// ignored so it is not shown as an error.
        /// </summary>
        private void OnOkButtonClick(object sender, EventArgs e)
        {
            if(!Page.IsValid) return;

            try
            {
                this.BusinessCalendarRecurrenceRuleEditor.Save();
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception exception)
            {
                this.GetService<IUIService>().ShowError(exception);
            }
        }

        /// <summary>
        /// Sends a page whose only script calls top.closeDialog for this window, then ends the
        /// response so the rest of the page is never rendered.
        /// </summary>
        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window);\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        #endregion
    }
}
