using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelleZo.Sequence.Processes;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Forms
{
    /// <summary>
    /// Workflow element that holds a form's fields, its style and its client script. While the form
    /// is being edited, it fills in defaults for fields as they are added.
    /// </summary>
    [Serializable]
    [DeploymentActions(CanBeSelectedForImport = true)]
    [FormMetadata]
    public class Form : WorkflowElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Form"/> class.
        /// </summary>
        public Form() : base() { }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public Guid Id
        {
            get { return Get<Guid>("Id"); }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get { return Get<string>("Title"); } set { Set("Title", value); } }
        
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get { return Get<string>("Description"); } set { Set("Description", value); } }

        /// <summary>
        /// Gets or sets the client code.
        /// </summary>
        /// <value>The client code.</value>
        public string ClientCode { get { return Get<string>("ClientCode"); } set { Set("ClientCode", value); } }

        /// <summary>
        /// Gets the fields.
        /// </summary>
        /// <value>The fields.</value>
        public FormFieldCollection Fields
        {
            get { return GetOrCreate<FormFieldCollection>("Fields"); }
        }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        /// <value>The created on.</value>
        internal DateTime CreatedAt { get { return Get<DateTime>("CreatedAt"); } set { Set("CreatedAt", value); } }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        /// <value>The updated on.</value>
        internal DateTime UpdatedAt { get { return Get<DateTime>("UpdatedAt"); } set { Set("UpdatedAt", value); } }

        /// <summary>
        /// Gets or sets the created by identifier.
        /// </summary>
        /// <value>The created by identifier.</value>
        internal int CreatedById { get { return Get<int>("CreatedById"); } set { Set("CreatedById", value); } }

        /// <summary>
        /// Gets or sets the updated by identifier.
        /// </summary>
        /// <value>The updated by identifier.</value>
        internal int UpdatedById { get { return Get<int>("UpdatedById"); } set { Set("UpdatedById", value); } }

        /// <summary>
        /// Gets the formatting.
        /// </summary>
        /// <value>The formatting.</value>
        public FormStyle Style
        {
            get { return GetOrCreate<FormStyle>("Style"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is multiple.
        /// </summary>
        /// <value><c>true</c> if this instance is multiple; otherwise, <c>false</c>.</value>
        public bool IsMultiple { get { return Get<bool>("IsMultiple"); } set { if (IsMultiple != value) { Set("IsMultiple", value); Settings = CreateFormSettings(); } } }

        /// <summary>
        /// Gets the workflow.
        /// </summary>
        /// <value>The workflow.</value>
        public virtual Workflow Workflow
        {
            get { return this.Parent as Workflow; }
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>The settings.</value>
        public FormSettings Settings { get { return GetOrCreate<FormSettings>("Settings", CreateFormSettings); } private set { Set<FormSettings>("Settings", value); } }

        /// <summary>
        /// Init method, called after construction performed shared by all constructors.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            // Only an empty Id counts as new, so a form loaded with an existing Id keeps it.
            if (IsNew())
            {
                // Give to the new formm a brand new ID
                Set("Id", Guid.NewGuid());
            }
        }

        protected virtual FormSettings CreateFormSettings()
        {
            if (IsMultiple)
            {
                return new MultipleFormSettings();
            }
            else
            {
                return new SingleFormSettings();
            }
        }

        

        /// <summary>
        /// Raises the <see cref="E:BeginEdit" /> event.
        /// </summary>
        protected override void OnBeginEdit()
        {
            base.OnBeginEdit();
            //Register internal handlers
            this.Fields.CollectionChanging += FormFieldsCollectionChanging;

            // Default values
            if (string.IsNullOrEmpty(Style.BackgroundColor))
            {
                Style.BackgroundColor = "#ffffff";
            }

            if (string.IsNullOrEmpty(Style.Xslt))
            {
                Style.Xslt = "AddForm.xslt";
            }

            // Default buttons are added only to a new, empty, single-instance form. They take tab
            // orders 1 and 2, which GetDefaultLeft and GetDefaultTop skip. The handler is already
            // attached at this point, so it also fills in their class names.
            if (Fields.Count == 0 && !IsMultiple && !IsPersisted)
            {
                // Add form buttons
                ButtonField btnUpdate = new ButtonField();
                btnUpdate.Name = "BtnUpdate";
                btnUpdate.IsVisible = true;
                btnUpdate.Text = "Update";
                btnUpdate.Tooltip = "BtnUpdate";
                btnUpdate.TabOrder = 1;
                btnUpdate.Style.ZIndex = 1;
                btnUpdate.Style.Height = 30;
                btnUpdate.Style.Width = 80;
                btnUpdate.Style.Top = 320;
                btnUpdate.Style.Left = 320;
                btnUpdate.Style.ClassName = "clsButton";

                ButtonField btnReset = new ButtonField();
                btnReset.Name = "BtnReset";
                btnReset.IsVisible = true;
                btnReset.Text = "Reset";
                btnReset.Tooltip = "BtnReset";
                btnReset.TabOrder = 2;
                btnReset.Style.ZIndex = 2;
                btnReset.Style.Height = 30;
                btnReset.Style.Width = 80;
                btnReset.Style.Top = 320;
                btnReset.Style.Left = 420;
                btnReset.Style.ClassName = "clsButton";

                this.Fields.Add(btnUpdate);
                this.Fields.Add(btnReset);
            }

            // The script wires up the default buttons by their names, BtnUpdate and BtnReset.
            // Renaming those buttons means changing this script as well.
            if (string.IsNullOrEmpty(ClientCode))
            {
                StringBuilder clientCode = new StringBuilder();

                //Se genera una plantilla de escenario de eventos para los botones de actualizar y resetear
                clientCode.Append("<script type=\"text/javascript\">\n<!--\n");
                clientCode.Append("/***************************Event for Update Button**************************************/\n");
                clientCode.Append("// SaveData(1) - Updates the form + Redirect\n");
                clientCode.Append("// SaveData(0) - Updates the form without redirect. Action Items related to the instance activity will be closed\n");
                clientCode.Append("// SaveData(0,0) - Updates the form without redirect. Action Items related to the instance activity will not be closed\n\t\n\t");
                clientCode.Append("addFormFieldEventHandler(\"BtnUpdate\", \"click\", function(e){ SaveData(1); });\n");
                clientCode.Append("/******************************************************************************************/\n\n");
                clientCode.Append("/***************************Event for  Reset Button**************************************/\n\t");
                clientCode.Append("addFormFieldEventHandler(\"BtnReset\", \"click\", function(e){ document.forms[0].reset(); });\n");
                clientCode.Append("/******************************************************************************************/\n\n\t");
                clientCode.Append("\n//-->\n</script>\n");

                ClientCode = clientCode.ToString();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:EndEdit" /> event.
        /// </summary>
        protected override void OnEndEdit()
        {
            base.OnEndEdit();
            //Unregister internal handlers
            this.Fields.CollectionChanging -= FormFieldsCollectionChanging;
        }

        /// <summary>
        /// Gets the field with the given identifier.
        /// </summary>
        /// <param name="fieldId">The field identifier.</param>
        public FormField GetField(Guid fieldId)
        {
            // Returns null when no field has the given Id.
            return Fields.FirstOrDefault(field => field.Id == fieldId);
        }

        /// <summary>
        /// Gets the default tab order.
        /// </summary>
        /// <returns>The default value for tab order field</returns>
        public int GetDefaultTabOrder()
        {
            // With no fields the result is 3, so new fields come after the two default buttons.
            // Otherwise it is one more than the highest tab order, for example a max of 7 gives 8.
            int maxTabOrder = 2;

            if (Fields.Count > 0)
            {
                maxTabOrder = this.Fields.Max(field => field.TabOrder);
            }
            
            maxTabOrder += 1;

            return maxTabOrder;
        }

        /// <summary>
        /// Gets the default left.
        /// </summary>
        /// <returns>The default value for the left property</returns>
        public int GetDefaultLeft()
        {
            int maxLeft = 0;
            // Any field with tab order 1 or 2 is treated as a default button and left out, even if
            // it is not one.
            var elements = Fields.Where(field => field.TabOrder != 1 && field.TabOrder != 2);
            if (elements.Count() > 0)
            {
                maxLeft = elements.Max(field => field.Style.Left);
            }

            return maxLeft;
        }

        /// <summary>
        /// Gets the default top.
        /// </summary>
        /// <returns>The default value for the top poperty</returns>
        public int GetDefaultTop()
        {
            var elements = Fields.Where(field => field.TabOrder != 1 && field.TabOrder != 2);

            int maxTop = 20;

            if (elements.Count() > 0)
            {
                // Places a new field 20 px below the lowest field. A field at Top 100 with Height
                // 19 gives 139. With no other fields the result is 20.
                maxTop = elements.Max(field => field.Style.Top + field.Style.Height + 20);
            }

            return maxTop;
        }

        /// <summary>
        /// Gets the default z-index.
        /// </summary>
        /// <returns>The default value for zindex field</returns>
        public int GetDefaultZIndex()
        {
            return 100;
        }

        public bool IsNew()
        {
            return Get<Guid>("Id") == Guid.Empty;
        }

        /// <summary>
        /// Form field handle
        /// </summary>
        private void FormFieldsCollectionChanging(object sender, WorkflowElementCollectionChangeEventArgs e)
        {
            if (e.Action == WorkflowElementCollectionChangeAction.Add)
            {
                // Names are generated only when the context is a WorkflowEditContext. In any other
                // context an unnamed field stays unnamed.
                var engine = Context as WorkflowEditContext;

                foreach (var field in e.AddedItems.OfType<FormField>())
                {
                    // Generate unique name (only on 1st level fields)
                    if (string.IsNullOrEmpty(field.Name) && engine != null)
                    {
                        field.Name = WfUtil.GetNewFieldName(engine.Engine, this, field);
                    }

                    // Defaults are applied only to values that were never set, so explicit values
                    // survive, including 0.
                    if (!field.IsTabOrderSet)
                    {
                        field.TabOrder = GetDefaultTabOrder();
                    }

                    if (!field.Style.IsZIndexSet)
                    {
                        field.Style.ZIndex = GetDefaultZIndex();
                    }

                    if (!field.Style.IsTopSet)
                    {
                        field.Style.Top = GetDefaultTop();
                    }

                    if (string.IsNullOrEmpty(field.Style.ClassName))
                    {
                        field.Style.ClassName = field.DefaultCssClass;
                    }
                }
            }
            if (e.Action == WorkflowElementCollectionChangeAction.Remove)
            {
                // When a list field is removed, any filtered list that used it as its filtering
                // field stops filtering. This keeps filtered lists from pointing at a field that
                // no longer exists.
                foreach (var deletedListField in e.DeletedItems.OfType<ListField>())
                {
                    //Update filtered field
                    var filteredFields = Fields.OfType<FilteredListField>();

                    if (filteredFields != null && filteredFields.Count() > 0)
                    {
                        foreach (var field in filteredFields.Where(field => field.FilteringField != null && field.FilteringField.ToId == deletedListField.Id))
                        {
                            field.IsFiltered = false;
                        }
                    }
                }
            }
        }
    }
}
