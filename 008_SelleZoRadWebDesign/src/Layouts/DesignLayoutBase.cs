using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Text;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Base of the layouts the list view and data form designers generate their templates from:
    /// the data source fields, and the markup pieces the layouts' templates are built of (the IDs
    /// derived from field names, Eval and Bind expressions, text boxes, command buttons).
    /// </summary>
    internal abstract class DesignLayoutBase
    {
        /// <summary>A key field shown in an edit template: a label of its value ({0} field, {1} expression, {2} derived ID).</summary>
        protected const string KeyEditItemTemplateStringNoLabel = "<asp:Label ID=\"{2}Label1\" runat=\"server\" Text='<%# {1} %>' />";

        /// <summary>A boolean field shown in an item template: a disabled check box ({0} field, {1} expression, {2} derived ID).</summary>
        protected const string BoolItemTemplateStringNoLabel = "<asp:CheckBox ID=\"{2}CheckBox\" runat=\"server\" Checked='<%# {1} %>' Enabled=\"false\" />";

        /// <summary>The break between the fields of a tile.</summary>
        protected const string BreakString = "<br />";

        private readonly IDesignerHost designerHost;
        private readonly IDataSourceFieldSchema[] fieldSchema;

        protected DesignLayoutBase(IDesignerHost designerHost, IDataSourceFieldSchema[] fieldSchema)
        {
            this.designerHost = designerHost;
            this.fieldSchema = fieldSchema;
        }

        /// <summary>The layout's key.</summary>
        public abstract string ID { get; }

        /// <summary>The name the layout is listed under.</summary>
        public abstract string LayoutName { get; }

        protected IDesignerHost DesignerHost
        {
            get { return designerHost; }
        }

        /// <summary>The data source's fields; null or empty when the schema is unknown.</summary>
        protected IDataSourceFieldSchema[] FieldSchema
        {
            get { return fieldSchema; }
        }

        /// <summary>The pager the layout template holds; null for none.</summary>
        protected System.Web.UI.Control DataPager { get; set; }

        public override string ToString()
        {
            return LayoutName;
        }

        /// <summary>A control ID made of the field name: letters, digits and underscores, not starting with a digit.</summary>
        public static string GetFieldDerivedID(string fieldName)
        {
            StringBuilder id = new StringBuilder();
            foreach (char c in fieldName ?? string.Empty)
            {
                id.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
            }
            if (id.Length == 0 || char.IsDigit(id[0]))
            {
                id.Insert(0, '_');
            }
            return id.ToString();
        }

        private static string CreateExpression(string method, string fieldName, string format)
        {
            string field = fieldName.IndexOfAny(new char[] { ' ', '.', '-', '[', ']' }) >= 0 && !fieldName.StartsWith("[")
                ? "[" + fieldName + "]"
                : fieldName;
            if (string.IsNullOrEmpty(format))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}(\"{1}\")", method, field);
            }
            return string.Format(CultureInfo.InvariantCulture, "{0}(\"{1}\", \"{{0:{2}}}\")", method, field, format);
        }

        /// <summary>The one-way binding expression of a field, e.g. Eval("Name").</summary>
        public static string CreateEvalExpression(string fieldName, string format)
        {
            return CreateExpression("Eval", fieldName, format);
        }

        /// <summary>The two-way binding expression of a field, e.g. Bind("Name").</summary>
        public static string CreateBindExpression(string fieldName, string format)
        {
            return CreateExpression("Bind", fieldName, format);
        }

        /// <summary>The text box that edits a field, bound two-way; its ID ends with "TextBox".</summary>
        public static string GetTextBox(string fieldName, Type dataType)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "<asp:TextBox ID=\"{0}TextBox\" runat=\"server\" Text='<%# {1} %>' />",
                GetFieldDerivedID(fieldName), CreateBindExpression(fieldName, string.Empty));
        }

        /// <summary>A command button (no validation, no CSS class).</summary>
        public static string GetButtonString(string commandName, string text)
        {
            return GetButtonString(commandName, text, null, false);
        }

        /// <summary>A command button with no CSS class.</summary>
        public static string GetButtonString(string commandName, string text, bool causesValidation)
        {
            return GetButtonString(commandName, text, null, causesValidation);
        }

        /// <summary>A command button that does not validate.</summary>
        public static string GetButtonString(string commandName, string text, string cssClass)
        {
            return GetButtonString(commandName, text, cssClass, false);
        }

        /// <summary>A command button: its ID is the command's followed by "Button".</summary>
        public static string GetButtonString(string commandName, string text, string cssClass, bool causesValidation)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "<asp:Button ID=\"{0}Button\" runat=\"server\" CausesValidation=\"{1}\" CommandName=\"{0}\" Text=\"{2}\"{3} />",
                commandName, causesValidation ? "True" : "False", text,
                string.IsNullOrEmpty(cssClass) ? string.Empty : " CssClass=\"" + cssClass + "\"");
        }

        /// <summary>
        /// Adds the calendar the fields' date pickers share; the layouts' editors are text boxes,
        /// which need none, so nothing is added.
        /// </summary>
        protected void AddSharedCalendar(StringBuilder template)
        {
        }
    }
}
