/*
 * Edits a form's client event code. On the first load only, it fills the event-type list from a
 * stored procedure, the field list from the form's fields in name order, and the text area from
 * the form's client code. Later postbacks do not reload these controls.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class EditEvents : FormPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.DropDownList SelFields;
        protected System.Web.UI.HtmlControls.HtmlTextArea TxtActionInfo;
        protected System.Web.UI.WebControls.DropDownList SelEventType;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton BtnDebugger;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton BtnApply;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton BtnFinish;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardButton BtnBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                EventType();
                FieldsList();
                GetEvent();
            }
        }

        private void GetEvent()
        {
            TxtActionInfo.InnerText = FormDesigner.Form.ClientCode;
        }

        private void EventType()
        {
            SqlDataReader data = null;
            try
            {
                // Each row becomes one list item, and NVL puts "0" in place of a null id or event
                // name.
                data = Util.GetDataReader("spDev_GetEventTypes", (SqlParameter[])null);
                while (data.Read())
                {
                    ListItem item = new ListItem();
                    item.Value = Util.NVL(data["fldId"], "0");
                    item.Text = Util.NVL(data["fldEventType"], "0");

                    SelEventType.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged, so the list keeps whatever items were read before the
                // error.
                Util.LogError(ex, "Modules/WorkFlow/Wizard/FormEditor/EditEvents.aspx", "EventType");
            }
            finally
            {
                // The reader is null here only if the data call itself threw, and it is closed in
                // every other case.
                if (data != null)
                {
                    data.Close();
                }
            }
            // The blank first entry is inserted after loading, so no event type is preselected,
            // even when loading failed.
            SelEventType.Items.Insert(0, string.Empty);
        }

        private void FieldsList()
        {
            var fields = FormDesigner.Form.Fields.OrderBy(f => f.Name);
            foreach (FormField field in fields)
            {
                // The field name serves as both the shown text and the item value.
                ListItem item = new ListItem(field.Name, field.Name);
                SelFields.Items.Add(item);
            }
        }
    }
}
