/*
 * Supplies the server side of a workflow form-design page, showing the properties of the form
 * activity being edited and a toolbox of the form field types the designer supports. OnLoad looks
 * for a WorkflowFormDesigner that holds a FormActivity. If it finds one, it reads into isQueue
 * whether the activity's message recipients include a queue and then calls FillValues, which
 * depends on that flag; otherwise it hides the properties row. OnPreRender binds the supported
 * field types to the FieldToolbarItems repeater, and the handler attached in CreateChildControls
 * turns each type into a clickable toolbox cell.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Messaging;
using System.Web.UI.WebControls;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.AddFlow
{
	public class FormAction : FormPage
	{
        /// <summary>
        /// Set in OnLoad before FillValues runs, and false on any request where the activity is not
        /// a message activity or has no recipients; when true, the instancing select is locked.
        /// </summary>
        private bool isQueue;

        protected System.Web.UI.HtmlControls.HtmlForm FrmAction;
        protected System.Web.UI.HtmlControls.HtmlTableRow ActivityPropertiesRow;
        protected System.Web.UI.HtmlControls.HtmlInputText txtName;
        protected System.Web.UI.HtmlControls.HtmlInputText txtAlias;
        protected System.Web.UI.HtmlControls.HtmlTextArea txtDescription;
        protected System.Web.UI.HtmlControls.HtmlSelect txtcheckOnce;
        protected System.Web.UI.HtmlControls.HtmlTableRow TrAI;
        protected System.Web.UI.HtmlControls.HtmlTableRow TrInstancing;
        protected System.Web.UI.HtmlControls.HtmlSelect SelInstancing;
        protected System.Web.UI.HtmlControls.HtmlInputText DataTbl;
        protected System.Web.UI.HtmlControls.HtmlTableRow trLinkedAct;
        protected System.Web.UI.HtmlControls.HtmlInputText LinkedAct;
        protected Repeater FieldToolbarItems;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Attached after base.CreateChildControls, and it has to be attached before
            // OnPreRender calls DataBind, or the cells would render with empty literals.
            FieldToolbarItems.ItemDataBound += OnFieldToolbarItemsItemDataBound;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (FormDesigner is WorkflowFormDesigner)
            {
                FormActivity activity = ((WorkflowFormDesigner)FormDesigner).Activity as FormActivity;
                if (activity != null)
                {
                    IMessageActivity msgActivity = activity as IMessageActivity;
                    if (msgActivity != null)
                    {
                        RecipientSetCollection recipients = msgActivity.Message.Recipients;
                        if (recipients != null)
                        {
                            this.isQueue = recipients.HasQueue;
                        }
                    }
                    // FillValues reads isQueue, so the recipient check above must come first; the
                    // return keeps the properties row visible.
                    FillValues(activity);
                    return;
                }
            }
            ActivityPropertiesRow.Visible = false;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Each data item is a Type, which the item handler casts back; this binding happens on
            // every request, after OnLoad.
            FieldToolbarItems.DataSource = FormDesigner.GetSupportedFormFields();
            FieldToolbarItems.DataBind();

            base.OnPreRender(e);
        }

        private void OnFieldToolbarItemsItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no data item, so only data rows get a cell.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Type type = (Type)e.Item.DataItem;

                string fieldName = null;
                string imageName = null;
                string fieldTypeId = null;

                // A type not matched below leaves fieldName and imageName null, which concatenate
                // as empty strings, so that field still gets a cell with its type id but no label
                // or image.
                if (type == typeof(TextBoxField))
                {
                    fieldName = "Text Box";
                    imageName = "edit.gif";
                }
                else if (type == typeof(ComboBoxField))
                {
                    fieldName = "Combo Box";
                    imageName = "combo.gif";
                }
                else if (type == typeof(AdvancedComboField))
                {
                    fieldName = "Advanced Combo Box";
                    imageName = "Advcombo.gif";
                }
                else if (type == typeof(SPComboField))
                {
                    fieldName = "SP Combo Box";
                    imageName = "Advcombo.gif";
                }
                else if (type == typeof(DynamicMethodComboField))
                {
                    fieldName = "Method Call Combo Box";
                    imageName = "Advcombo.gif";
                }
                else if (type == typeof(DateField))
                {
                    fieldName = "Date";
                    imageName = "date.gif";
                }
                else if (type == typeof(TextAreaField))
                {
                    fieldName = "Text Area";
                    imageName = "txtArea.gif";
                }
                else if (type == typeof(OptionGroupField))
                {
                    fieldName = "Option Group";
                    imageName = "Option.gif";
                }
                else if (type == typeof(SelleZo.Sequence.Forms.CheckBoxField))
                {
                    fieldName = "Check Box";
                    imageName = "chkbox.gif";
                }
                else if (type == typeof(HyperlinkField))
                {
                    fieldName = "Hyperlink";
                    imageName = "hyper.gif";
                }
                else if (type == typeof(FileUploadField))
                {
                    fieldName = "Attachment";
                    imageName = "attach.gif";
                }
                else if (type == typeof(LabelControlField))
                {
                    fieldName = "Label";
                    imageName = "label.gif";
                }
                else if (type == typeof(SelleZo.Sequence.Forms.ImageField))
                {
                    fieldName = "Image";
                    imageName = "image.gif";
                }
                else if (type == typeof(SelleZo.Sequence.Forms.ButtonField))
                {
                    fieldName = "Button";
                    imageName = "button.gif";
                }
                else if (type == typeof(SubformField))
                {
                    fieldName = "SubForm";
                    imageName = "subfrm.gif";
                }
                else if (type == typeof(PasswordField))
                {
                    fieldName = "Password";
                    imageName = "Pass.gif";
                }
                else if (type == typeof(HorizontalLineField))
                {
                    fieldName = "Horizontal Line";
                    imageName = "line.gif";
                }
                else if (type == typeof(RectangleField))
                {
                    fieldName = "Rectangle";
                    imageName = "rectn.gif";
                }

                // The id is formatted with "D" and embedded in the mousedown call, so the client
                // toolbox script receives it as the argument for the chosen field type.
                fieldTypeId = WfUtil.GetFormFieldTypeId(type).ToString("D");
                // The item template must contain a Literal with the ID ContentLiteral; otherwise
                // the cast yields null and setting Text throws.
                var ContentLiteral = (Literal)e.Item.FindControl("ContentLiteral");
                ContentLiteral.Text = @"<td style=""padding-left:30px; background-image:url(../../../../images/Toolbox/" +
                    imageName + @"); cursor:hand; background-repeat:no-repeat"" onmousedown=""return Toolbox_mousedown('" +
                    fieldTypeId + @"')"">" + "\n" +
                    fieldName + "\n" +
                    @"</td>";
            }
        }

        private void FillValues(FormActivity activity)
        {
            TaskActivity taskActivity = activity as TaskActivity;

            // Name and alias keep any value the control already holds, such as one posted back, so
            // user edits survive a postback, while the description and data table are refreshed
            // from the activity on every load.
            txtName.Value = txtName.Value == string.Empty ? activity.Name : txtName.Value;
            txtAlias.Value = txtAlias.Value == string.Empty ? activity.Alias : txtAlias.Value;
            txtDescription.Value = activity.Description;
            DataTbl.Value = activity.DataSource.CommandText;

            // For activities that are not tasks, both rows are hidden through CSS display rather
            // than Visible, so they are still rendered to the client.
            if (taskActivity == null)
            {
                TrAI.Style["display"] = "none";
                TrInstancing.Style["display"] = "none";
                return;
            }

            // When a queue is among the recipients, the instancing select is disabled, though its
            // selection below is still set.
            SelInstancing.Disabled = isQueue;
            // The second option is selected when the task uses multiple instancing or when the
            // select's current value is "0"; that value is read before this line changes the
            // selection.
            SelInstancing.Items[1].Selected = taskActivity.Instancing == TaskActivityInstancing.MultipleInstancing ||
                SelInstancing.Value == "0";
        }
	}
}
