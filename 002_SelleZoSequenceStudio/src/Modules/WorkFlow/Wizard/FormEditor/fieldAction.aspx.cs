/*
 * Serves XML requests that the client form designer posts, and answers with an XML document rooted
 * at root. The posted fieldId elements and the toUpdate flag pick the action. A single id equal to
 * Guid.Empty adds a new field of the posted type. Otherwise toUpdate "0" returns one field's
 * design-mode markup, "1" applies posted positions and sizes, and "-1" removes the listed fields.
 * Changes go through an edit context that is validated and then submitted. A checkout conflict is
 * returned as an error element, other failures are only logged, and non-POST requests get no
 * output.
 */
using System;
using System.Web.UI;
using System.Xml;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using System.ComponentModel.Design;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.ProcessModel.Events;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class fieldAction : FormPage
    {
        protected override bool IsActionPage
        {
            get { return true; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only POST requests are handled, with the method name compared in lower case.
            if (Request.ServerVariables["REQUEST_METHOD"].ToLower() == "post")
            {
                this.Response.ContentType = "text/xml";
                this.Response.Charset = "UTF-8";

                XmlDocument objXMLDoc = new XmlDocument();

                // The writer streams straight into the response, so elements written before an
                // error are still sent.
                XmlTextWriter writer = new XmlTextWriter(Response.Output);
                // The true argument makes the declaration carry standalone="yes".
                writer.WriteStartDocument(true);
                writer.WriteStartElement("root");
                try
                {
                    using (var xmlReader = 
                        XmlReaderUtil.CreateSafeXmlReader(this.Request.InputStream))
                    {
                        // The reader is disposed once the body is loaded into the document.
                        objXMLDoc.Load(xmlReader);
                    }
                    
                    var objNode = objXMLDoc.DocumentElement;
                    // //fieldId searches the whole document, so ids at any depth count, in
                    // document order.
                    var objNodeList = objNode.SelectNodes("//fieldId");

                    // Adding needs exactly one id equal to Guid.Empty; refreshing also needs
                    // exactly one id, while update and delete accept one or more.
                    if (objNodeList.Count == 1)
                    {
                        if (objNodeList[0].InnerText == Guid.Empty.ToString())
                        {
                            AddNewField(objNode, writer);
                        }
                    }

                    if (objNodeList.Count == 1)
                    {
                        if (objNodeList[0].InnerText != Guid.Empty.ToString())
                        {
                            // If no toUpdate element is posted, SelectSingleNode gives null and
                            // the access throws into the general catch.
                            if (objNode.SelectSingleNode("//toUpdate").InnerText == "0")
                            {
                                RefreshWindow(objNode, writer);
                            }
                        }
                    }

                    if (objNodeList.Count > 0)
                    {
                        if (objNodeList[0].InnerText != Guid.Empty.ToString())
                        {
                            if (objNode.SelectSingleNode("//toUpdate").InnerXml == "1")
                            {
                                UpdateFields(objNode, objNodeList, writer);
                            }
                        }
                    }

                    if (objNodeList.Count > 0)
                    {
                        if (objNodeList[0].InnerText != Guid.Empty.ToString())
                        {
                            if (objNode.SelectSingleNode("//toUpdate").InnerXml == "-1")
                            {
                                DeleteField(objNode, writer);
                            }
                        }
                    }
                }
                catch (CheckoutException chex)
                {
                    // A checkout conflict is reported to the client as an error element inside
                    // root.
                    writer.WriteElementString("error", chex.Message);
                }
                catch (Exception chex)
                {
                    // Other errors are only logged, and the client receives root with neither an
                    // html nor an error child.
                    Util.LogError(chex, "Modules/Workflow/Wizard/FormEditor/fieldAction.aspx", "Page_Load");
                }
                finally
                {
                    if (writer != null)
                    {
                        // WriteEndDocument closes any element still open, so root is ended even
                        // after an exception.
                        writer.WriteEndDocument();
                    }
                }
            }
        }

        /// <summary>
        /// Left position for the next added field, set by NewParams right before it is used.
        /// </summary>
        private int newX;
        /// <summary>
        /// Width given to a new field's caption label, also used as the distance between label and
        /// field.
        /// </summary>
        private const int LABELWIDTH = 50;

        /// <summary>
        /// Sets the start position to Left 100 for left-to-right layouts and 450 for right-to-left
        /// ones; the form and field arguments are not read.
        /// </summary>
        private void NewParams(Form form, FormField field)
        {

            bool isLtr = !FormDesigner.UICulture.TextInfo.IsRightToLeft;

            if (isLtr)
            {
                newX = 100;
            }
            else
            {
                newX = 450;
            }
        }

        private void DeleteField(XmlElement pos, XmlTextWriter writer)
        {
            using (IFormEditContext context = FormDesigner.RequestEditContext())
            {
                Form form = context.Form;

                XmlNodeList objNodeList = pos.SelectNodes("//fieldId");
                foreach (XmlNode fieldIdNode in objNodeList)
                {
                    // Each id must parse as a Guid, or the constructor throws and the request ends
                    // in the caller's general catch.
                    Guid fieldId = new Guid(fieldIdNode.InnerText);
                    FormField field = form.GetField(fieldId);

                    form.Fields.Remove(field);
                }

                context.Validate();
                context.SubmitChanges();
            }
            // html is written as "1" only after the removals are submitted.
            writer.WriteElementString("html", "1");
        }

        private void UpdateFields(XmlElement pos, XmlNodeList objNodeList, XmlTextWriter writer)
        {
            // These four lists are read by position alongside the ids, so the j-th fieldLeft
            // belongs to the j-th fieldId.
            XmlNodeList fieldLeft = pos.SelectNodes("//fieldLeft");
            XmlNodeList fieldTop = pos.SelectNodes("//fieldTop");
            XmlNodeList fieldWidth = pos.SelectNodes("//fieldWidth");
            XmlNodeList fieldHeight = pos.SelectNodes("//fieldHeight");

            // At most 101 entries, indexes 0 to 100, are applied, and any ids past those are
            // ignored.
            int i = objNodeList.Count - 1;
            if (i > 100)
                i = 100;

            using (IFormEditContext context = FormDesigner.RequestEditContext())
            {
                Form form = context.Form;

                for (int j = 0; j <= i; j++)
                {
                    Guid fieldId = new Guid(objNodeList[j].InnerText);
                    FormField field = form.GetField(fieldId);

                    // Util.NVL is given 0 as the fallback for each posted value.
                    field.Style.Left = Util.NVL((object)fieldLeft[j].InnerText, 0);
                    field.Style.Top = Util.NVL((object)fieldTop[j].InnerText, 0);
                    field.Style.Width = Util.NVL((object)fieldWidth[j].InnerText, 0);

                    // For these combo types the posted height is ignored: height is fixed at 19
                    // and 15 is added to the posted width.
                    if (field is AdvancedComboField || field is SPComboField || field is DynamicMethodComboField)
                    {
                        field.Style.Height = 19;
                        field.Style.Width += 15;
                    }
                    else
                    {
                        field.Style.Height = Util.NVL((object)fieldHeight[j].InnerText, 0);
                    }

                    if (field is DateField)
                    {
                        // Date fields get 23 more width, so a posted width of 100 is stored as
                        // 123.
                        field.Style.Width = field.Style.Width + 23;
                    }
                }

                context.Validate();
                context.SubmitChanges();
            }

            writer.WriteElementString("html", "1");
        }

        private void AddNewField(XmlElement pos, XmlTextWriter writer)
        {
            // The posted fieldType is a Guid that the workflow definition factory maps to a field
            // type, and an unknown one falls back to TextBoxField.
            var strFieldType = new Guid(pos.SelectSingleNode("//fieldType").InnerText);
            var type = GetService<IWorkflowDefinitionService>().Factory.GetFormFieldType(strFieldType); 
            string strData = string.Empty;
            if (type == null)
            {
                type = typeof(TextBoxField);
            }

            using (IFormEditContext context = FormDesigner.RequestEditContext())
            {
                Form form = context.Form;

                var field = (FormField) Activator.CreateInstance(type);

                var inputField = field as InputField;
                var labelField = field as LabelField;
                var buttonField = field as ButtonField;

                bool isLtr = !FormDesigner.UICulture.TextInfo.IsRightToLeft;

                // The field joins the form before its name is read below for the label text and
                // the response.
                form.Fields.Add(field);

                NewParams(form, field);

                field.Style.Left = newX;

                if (labelField != null)
                {
                    if (labelField is LabelControlField || labelField is SubformField)
                    {
                        if (!isLtr)
                        {
                            // The text is "Label" plus the name after its first four characters,
                            // so a name such as abcd5 gives Label5, right-aligned in RTL layouts.
                            labelField.Text = "<p align=\"right\">Label" +
                                              labelField.Name.Substring(4) + "</p>";
                        }
                        else
                        {
                            labelField.Text = "Label" +
                                              labelField.Name.Substring(4);
                        }
                    }

                    if (labelField is HorizontalLineField)
                    {
                        // Negating the z-index, e.g. 3 to -3, places horizontal lines behind the
                        // other fields.
                        labelField.Style.ZIndex = -labelField.Style.ZIndex;
                    }
                }

                var newFieldData = new System.Text.StringBuilder();
                // The response starts with formId_name_id_ followed by the field's design-mode
                // markup, and any caption label's markup is appended directly after it.
                newFieldData.AppendFormat("{0}_{1}_{2}_{3}",
                        this.FormDesigner.FormId, field.Name, field.Id,
                        field.DisplayFieldDesignMode(form.IsMultiple,isLtr));

                // T.Field Title
                if ( !(field is LabelField) &&
                     !(field is OptionGroupField) &&
                     !form.IsMultiple)
                {
                    var label = new LabelControlField();
                    label.Name = WfUtil.GetNewFieldName(Global.Engine, form, label);
                    if(isLtr)
                    {
                        label.Text = field.Name;
                    }
                    else
                    {
                        label.Text = "<p align=\"right\">" + field.Name + "</p>";
                    }
                    label.Style.Top = field.Style.Top;
                    label.Style.Width = LABELWIDTH;

                    if (field is CheckBoxField)
                    {
                        if (isLtr)
                        {
                            // Checkbox captions go right of the box in LTR (Left + 50) and left of
                            // it in RTL (Left − 88), e.g. 450 − 50 − 38 = 362.
                            label.Style.Left = field.Style.Left + LABELWIDTH;
                        }
                        else
                        {
                            label.Style.Left = field.Style.Left - LABELWIDTH - 38;
                        }
                    }
                    else
                    {
                        if (isLtr)
                        {
                            // In LTR the caption ends where the field starts (100 − 50 = 50). In
                            // RTL it starts past the field's right edge, with a gap of 38 for
                            // advanced combos, 48 for dates and 20 otherwise.
                            label.Style.Left = field.Style.Left - LABELWIDTH;
                        }
                        else if (field is AdvancedComboField)
                        {
                            label.Style.Left = field.Style.Left + field.Style.Width + 38;
                        }
                        else if (field is DateField)
                        {
                            label.Style.Left = field.Style.Left + field.Style.Width + 48;
                        }
                        else
                        {
                            label.Style.Left = field.Style.Left + field.Style.Width + 20;
                        }
                    }

                    form.Fields.Add(label);

                    newFieldData.Append(label.DisplayFieldDesignMode(form.IsMultiple, isLtr));
                }
                    
                // Validation precedes the submit, and the html reply is written only once both
                // succeed.
                context.Validate();
                context.SubmitChanges();

                writer.WriteElementString("html",newFieldData.ToString());
            }
        }

        private void RefreshWindow(XmlElement pos, XmlTextWriter writer)
        {
            // The form is read without an edit context because nothing is changed.
            Form form = FormDesigner.Form;

            bool isLtr = !FormDesigner.UICulture.TextInfo.IsRightToLeft;

            Guid fieldId = new Guid(pos.SelectSingleNode("//fieldId").InnerText);
            FormField field = form.GetField(fieldId);
            // An id not found on the form writes nothing, leaving root empty.
            if (field != null)
            {
                writer.WriteElementString("html", field.DisplayFieldDesignMode(form.IsMultiple, isLtr));
            }
        }
    }
}
