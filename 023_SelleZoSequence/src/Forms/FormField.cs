using System;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms
{
    /// <summary>
    /// Base for every form field. A new field gets an Id, a type Id, a default size and visibility
    /// in OnCreated.
    /// </summary>
    [Serializable]
    [DeploymentActions(CanBeSelectedForImport = false)]
    [ValidationProvider(typeof(FormFieldValidationProvider))]
    public abstract class FormField : WorkflowElement
    {
        /// <summary>
        /// Displays the html string for the represntation of the field
        /// </summary>
        /// <param name="isMultiple">if set to <c>true</c> [is multiple].</param>
        /// <param name="isLtr">if set to <c>true</c> [is LTR].</param>
        /// <returns>A string with the html representation of the control</returns>
        public abstract string DisplayFieldDesignMode(bool isMultiple, bool isLtr);

        protected FormField()
            : base()
        {
        }

        /// <summary>
        /// Indicates if the tab order property is set.
        /// Used by the form for auto configuring with WYSIWYG editor.
        /// </summary>
        internal bool IsTabOrderSet
        {
            get { return Get<bool>("IsTabOrderSet", false); }
            private set { Set("IsTabOrderSet", value); }
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public Guid Id
        {
            get { return Get<Guid>("Id"); }
        }

        /// <summary>
        /// Gets the form.
        /// </summary>
        /// <value>The form.</value>
        public Form Form
        {
            get { return this.Parent as Form; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public virtual string Name { get { return Get<string>("Name"); } set { Set<string>("Name", value); if (Tooltip == null) Tooltip = value; } }

        /// <summary>
        /// Gets or sets the tooltip.
        /// </summary>
        /// <value>The tooltip.</value>
        public string Tooltip { get { return Get<string>("Tooltip"); } set { Set("Tooltip", value); } }

        /// <summary>
        /// Gets or sets the tab order.
        /// </summary>
        /// <value>The tab order.</value>
        public int TabOrder { get { return Get<int>("TabOrder"); } set { Set("TabOrder", value); IsTabOrderSet = true; } }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible { get { return Get<bool>("IsVisible"); } set { Set("IsVisible", value); } }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is disabled.
        /// </summary>
        /// <value><c>true</c> if this instance is disabled; otherwise, <c>false</c>.</value>
        public bool IsDisabled { get { return Get<bool>("IsDisabled"); } set { Set("IsDisabled", value); } }

        /// <summary>
        /// Gets the style.
        /// </summary>
        /// <value>The style.</value>
        public FormFieldStyle Style
        {
            get { return GetOrCreate<FormFieldStyle>("Style"); }
        }


        /// <summary>
        /// Gets the default CSS class.
        /// </summary>
        /// <value>The default CSS class.</value>
        internal virtual string DefaultCssClass
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Init method, called after construction performed shared by all constructors.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            // An empty Id marks a field that has never been created, so OnCreated runs only once
            // per field.
            if (Id == Guid.Empty)
            {
                OnCreated();
            }
        }

        protected virtual void OnCreated()
        {
            Set("Id", Guid.NewGuid());
            Set("TypeId", WfUtil.GetFormFieldTypeId(this));

            Style.Height = 19;
            Style.Width = 150;
            this.IsVisible = true;
        }

        /// <summary>
        /// Display field general information to be used in the XSLT transformation.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="isMultiple">if set to <c>true</c> [is multiple].</param>
        /// <param name="isLtr">if set to <c>true</c> [is LTR].</param>
        /// <returns>The html string containing the representation of the field</returns>
        protected string DisplayFieldGeneralInformation(string field, bool isMultiple, bool isLtr)
        {
            string direction = " dir=\"" + (isLtr ? "ltr" : "rtl") + "\" ";
            const string customMethod = " onmousedown=\"return oFieldonmousedown()\" onmouseup=\"return oFieldonmouseup()\" ";
            const string customStyle = " style=\"cursor:move\"";
            // In multiple mode the style carries no units, for example "width:150;height:19".
            string fieldStyle = isMultiple ? " style=\"width:" + Style.Width + ";height:" + Style.Height + ";z-index:" + Style.ZIndex + ";\" " : "";

            string tr = "<tr>";
            string endTr = "</tr>";

            string fieldValue = string.Empty;
            string rowSource = string.Empty;


            InputField inputField = this as InputField;
            OptionGroupField radioButtonField = this as OptionGroupField;
            ImageField imageField = this as ImageField;

            // Fields that are not InputField are cast to LabelField. The Text value is then
            // replaced by the image URL when the field is an ImageField.
            if (inputField != null)
            {
                // Disabled
                if (inputField.IsDisabled)
                {
                    // These controls use "disabled"; text-like inputs use "readonly".
                    if (inputField is ComboBoxField || inputField is OptionGroupField || inputField is CheckBoxField)
                    {
                        fieldStyle += " disabled ";
                    }
                    else
                    {
                        fieldStyle += " readonly ";
                    }
                }

                fieldValue = inputField.ToString();
            }
            else
            {
                fieldValue = (this as LabelField).Text;

                if (imageField != null)
                {
                    fieldValue = "DisplayImage.axd?resourceId=" + imageField.ImageId.ToString();
                }
            }

            if (radioButtonField != null)
            {
                // A vertical layout drops the row tags, so every option is added to one row.
                if (radioButtonField.RepeatDirection == OptionGroupFieldRepeatDirection.Vertical)
                {
                    tr = "";
                    endTr = "";
                }

                if (radioButtonField.DataSource == null)
                {
                    rowSource = "<input type=\"radio\" id=\"Radio0\" name=\"Radio0\">";
                }
                else
                {
                    var dataSourceDefinition = radioButtonField.DataSource as DbTableDataSourceDefinition;

                    if (dataSourceDefinition != null)
                    {
                        if (dataSourceDefinition.TableName != null && dataSourceDefinition.TableName.Length > 0)
                        {

                            IDbTableDataSourceExecutor executor = dataSourceDefinition.GetExecutor() as IDbTableDataSourceExecutor;
                            if (executor == null)
                            {//just in case for implicit conversion catch
                                throw new InvalidCastException();
                            }
                            // The sort column is wrapped in brackets. The reader is used with
                            // column 0 as the value and DataTextField as the label.
                            System.Data.Common.DbDataReader reader = (System.Data.Common.DbDataReader)executor.Execute((System.Collections.Generic.IDictionary<string, object>)null, "[" + radioButtonField.DataSortField + "]");

                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    if (isMultiple)
                                    {
                                        fieldValue = "0";
                                        rowSource += "<input type=\"radio\"  id=\"Radio" + Name + reader[0];
                                        rowSource += "\" value=\"" + reader[0] + "\" name=\"Radio" + Name + "\">";
                                        rowSource += reader[radioButtonField.DataTextField];
                                    }
                                    else
                                    {
                                        rowSource += tr + "<td>";
                                        rowSource += "<input type=\"radio\"  id=\"Radio" + Name + reader[0];
                                        rowSource += "\" value=\"" + reader[0] + "\" name=\"Radio" + Name + "\">";
                                        rowSource += "</td><td nowrap class=\"FormLabel\">" + reader[radioButtonField.DataTextField] + "</td>" + endTr;
                                    }
                                }
                            }
                            else
                            {
                                rowSource = "<input type=\"radio\" id=\"Radio0\" name=\"Radio0\">";
                            }
                        }
                        else
                        {
                            rowSource = "<input type=\"radio\" id=\"Radio0\" name=\"Radio0\">";
                        }
                    }
                }
            }

            // Every template token is replaced, even if empty, so no "$...$" text stays in the
            // output.
            field = field.Replace("$direction$", direction);
            field = field.Replace("$customMethod$", customMethod);
            field = field.Replace("$customStyle$", customStyle);
            field = field.Replace("$fieldStyle$", fieldStyle);
            field = field.Replace("$fieldValue$", fieldValue);
            field = field.Replace("$rowSource$", rowSource);

            return field;
        }
    }
}
