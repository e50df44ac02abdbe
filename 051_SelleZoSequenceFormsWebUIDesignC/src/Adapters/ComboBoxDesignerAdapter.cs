/*
 * Extends the combo box's form-designer adapter so that choosing a data field can also create and
 * wire a data source for the related entity. FilterActionList replaces the binding action list
 * with a wrapper whose DataField item opens a client-side picker. A chosen field goes through the
 * DataField setter into a transacted callback. For association fields, that callback adds a
 * DataSource control next to the combo box and sets the box's DataSourceID, DataTextField and
 * DataValueField. OnComponentChanged separately reacts to edits of DataSourceID.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Web.UI;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Forms.Design;
using IUIService = System.Windows.Forms.Design.IUIService;
using System.Collections.Generic;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;

using SelleZo.Rad.Web.Design.Adapters;
using SelleZo.Rad.Web.Design;
using SelleZo.Rad.Web.UI;

using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Web.UI.Design;
using SelleZo.Sequence.Data.Modeling;

using SelleZo.Sequence.Forms.Design.Adapters;

using SqDS = SelleZo.Sequence.Forms.Web.UI.Controls;

namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters
{
    public partial class ComboBoxDesignerAdapter : RadComboBoxDesignerAdapter
    {
        public ComboBoxDesignerAdapter(Control control, IFormElement element, DesignerRegionAdapter regionAdapter) :
            base(control, element, regionAdapter)
        {
        }

		/// <summary>
		/// Only the binding action list is wrapped, matched by its full type name. The wrapper gets
		/// this adapter and the control so it can reach designer services and the combo box later.
		/// Any other list goes to the base unchanged.
		/// </summary>
		protected override DesignerActionListWrapper FilterActionList(DesignerActionList actionList)
		{
			if (actionList.GetType().FullName == typeof(BindableControlActionList).FullName)
			{
				return base.FilterActionList(
					new ControlItemContainerActionListWrapper(
						this, (BindableControlActionList)actionList, (ControlItemContainer)base.Control
					)
				);
			}
			return base.FilterActionList(actionList);
		}

		/// <summary>
		/// Base handling runs before the data-source rules. With auto-management on, clearing
		/// DataSourceID ("DS1" to "") runs DataSourceClearedCallback in a designer transaction.
		/// Setting it from empty ("" to "DS1") clears the hand-entered choices. A switch from "DS1"
		/// to "DS2" triggers neither.
		/// </summary>
		protected internal override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            base.OnComponentChanged(sender, ce);

            if (ce.Member != null && ce.Member.Name == "DataSourceID" && this.AutoManageDataSource)
            {
                if (string.IsNullOrEmpty((string)ce.NewValue))
                {
                    ControlDesigner.InvokeTransactedChange(Control, DataSourceClearedCallback, null, string.Empty);
                }

                if (this.AutoManageDataSource && string.IsNullOrEmpty((string)ce.OldValue) && !string.IsNullOrEmpty((string)ce.NewValue))
                {
                    this.ClearChoices();
                }
            }
        }
  
        /// <summary>
        /// Adds Items to the base's basic set so hand-entered choices stay reachable in the
        /// simplified grid.
        /// </summary>
        protected override void FilterBasicProperties(System.Collections.IDictionary properties)
        {
            base.FilterBasicProperties(properties);

            MarkAsBasicUIProperty("Items", properties);
        }
    }

    public class ComboBoxDesignerAdapterProvider : FormElementDesignerProvider
    {
        public ComboBoxDesignerAdapterProvider() : base() { }

        public override FormElementDesigner CreateFormElementDesigner(IDesignerHost designerHost, Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
        {
            return new ComboBoxDesignerAdapter(control, element, parentRegionAdapter);
        }
    }


	/// <summary>
	/// Stands in for the binding action list. Items come from the wrapped list, and only the
	/// DataField item gains a client event. A DataField change is passed to the wrapped list before
	/// the wrapper's own follow-up, which may add a data source.
	/// </summary>
	internal class ControlItemContainerActionListWrapper : DesignerActionList
	{
		private BindableControlActionList bindingControlActionList;
		private ControlItemContainer controlItemContainer;
        private RadControlItemContainerDesignerAdpater adapter;

		public ControlItemContainerActionListWrapper(RadControlItemContainerDesignerAdpater adapter, BindableControlActionList actionList, ControlItemContainer controlItemContainer)
			: base(controlItemContainer)
		{
			this.bindingControlActionList = actionList;
			this.controlItemContainer = controlItemContainer;
            this.adapter = adapter;
		}

        [TypeConverter(typeof(BindableControlDataFieldConverter))]
		public string DataField
		{
			get
			{
				return this.bindingControlActionList.DataField;
			}
			set
			{
				// Assigning the current value does nothing, so no transaction runs. A new value
				// goes to the wrapped list first, then SetDataFieldCallback runs as a designer
				// transaction with the value as its context.
				if (this.DataField != value)
				{
					this.bindingControlActionList.DataField = value;
					ControlDesigner.InvokeTransactedChange(ControlItemContainer, SetDataFieldCallback, value, string.Empty);
				}
			}
		}

		protected ControlItemContainer ControlItemContainer
		{
			get { return this.controlItemContainer; }
		}

        /// <summary>
        /// The DataField item gets an OnClientEvent script calling chooseDataField with two literal
        /// placeholder tokens, the property name, the state callback, and the query, element,
        /// entity type kind and data-source query names.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
             DesignerActionItemCollection actionItems = this.bindingControlActionList .GetSortedActionItems();

            foreach (DesignerActionItem item in actionItems)
            {
                if (item is DesignerActionPropertyItem && ((DesignerActionPropertyItem)item).MemberName == "DataField")
                {   
                   
                    ControlDesignerAdapter controlDesigner = ControlDesignerAdapter.GetControlDesignerAdapter((Control)this.Component);

                    string queryName = BindableControlDesignTimeHelper.GetQueryName(controlDesigner);
                    string elementName = BindableControlDesignTimeHelper.GetElementName(controlDesigner);
                    string entityTypeKind = BindableControlDesignTimeHelper.GetControlDefaultEntityTypeKind(controlDesigner);

                    // This is JavaScript source and is inserted unquoted, so the client receives a
                    // function; an empty result becomes the literal null.
                    string designerActionStateCallback = GetClientDesignerActionStateCallback();

                    // Reads the combo box's own designer view, while the field schema comes from
                    // the naming container's designer.
                    string dataSourceQueryName = GetDataSourceQueryName(controlDesigner.ControlDesigner);

                    item.Properties["OnClientEvent"] = string.Format("javascript:chooseDataField(\"{0}\", \"{1}\", \"DataField\", this, {2}, \"{3}\", \"{4}\", \"{5}\", \"{6}\");",
                    "$elementid$", 
                    "$relatedelementid$",
                       string.IsNullOrEmpty(designerActionStateCallback) ? "null" : designerActionStateCallback,
                       queryName,
                       elementName,
                       entityTypeKind,
                       dataSourceQueryName
                    );

                      

                }
            }

            return actionItems;
        }

		/// <summary>
		/// "(None)" means no field, so nothing is created. Otherwise a data source is added when
		/// the combo box has no DataSourceID yet, or when the control's user data holds the text
		/// "True" under SQ_ControlDesignerActionState, which bool.Parse requires to be a boolean
		/// string. Every path returns true, telling InvokeTransactedChange to commit.
		/// </summary>
		private bool SetDataFieldCallback(object context)
		{
			string dataField = (string)context;
			if (dataField != "(None)")
			{
				IDictionary userData = ((IControlDesignerAccessor)this.ControlItemContainer).UserData;
				bool isAssociation = false;

				if (userData != null && userData["SQ_ControlDesignerActionState"] != null)
				{
					isAssociation = bool.Parse((string)userData["SQ_ControlDesignerActionState"]);
				}

				if (string.IsNullOrEmpty(this.ControlItemContainer.DataSourceID) || isAssociation)
				{
					AddDataSourceControl(dataField);
				}
			}

			return true;
		}

		/// <summary>
		/// Acts only on a field that the container's entity schema lists as an association, matched
		/// case-insensitively. Any other field, or a missing schema, leaves the document unchanged.
		/// </summary>
		private void AddDataSourceControl(string dataField)
		{
			IEntityDataSourceViewSchema fieldsSchema = this.GetDataFieldsSchema();
            if (fieldsSchema != null)
            {
                IEntityDataSourceFieldSchema fieldSchema = fieldsSchema.GetProperties().FirstOrDefault(p =>
                    p.Property.IsAssociation && p.Name.Equals(dataField, StringComparison.OrdinalIgnoreCase));

				if (fieldSchema != null)
				{
					EntityAssociation association = null;
					// Reading the association can throw for a badly configured field. The user
					// then sees an error and nothing is created. If there is no UI service, or
					// showing the error throws, the original exception is rethrown.
					try
					{
						association = fieldSchema.Property.Association;
					}
					catch (Exception)
					{
						if (this.adapter.DesignerHost.GetService(typeof(IUIService)) is IUIService uiService)
						{
							try
							{
								uiService.ShowError(new Exception(string.Format("Unable to create a new data source: The data field '{0}' is not configured properly.", dataField)));
								return;
							}
							catch
							{}
						}
						throw;
					}

					var dsa = new SqDS.DataSource();

					var rootDesigner = this.adapter.RootDesigner;

					string dataSourceId = string.Empty;
					
					// Without a name-creation service the ID stays empty, and that empty ID is
					// still written to DataSourceID.
					var nameCreationService = (INameCreationService)this.ControlItemContainer.Site.GetService(typeof(INameCreationService));
					if (nameCreationService != null)
					{
						dataSourceId = nameCreationService.CreateName(ControlItemContainer.Site.Container, typeof(SqDS.DataSource));
					}

					dsa.QueryName = association.RelatedQuery.Name.LocalName;

					dsa.ID = dataSourceId;

					// Setting values through property descriptors rather than directly lets the
					// designer record them as component changes.
					TypeDescriptor.GetProperties(typeof(RadComboBox)).Find("DataSourceID", false)
						.SetValue(this.ControlItemContainer, dataSourceId);

					// A null display member leaves DataTextField alone. Only the first key member
					// is used, so with keys Id and Code, DataValueField becomes Id.
					if (association.RelatedDisplayMember != null)
					{
						TypeDescriptor.GetProperties(typeof(RadComboBox)).Find("DataTextField", false)
							.SetValue(this.ControlItemContainer, association.RelatedDisplayMember.Name);
					}

					if (association.RelatedKeyMembers != null && association.RelatedKeyMembers.Count > 0)
					{
						TypeDescriptor.GetProperties(typeof(RadComboBox)).Find("DataValueField", false)
							.SetValue(this.ControlItemContainer, association.RelatedKeyMembers[0].Name);
					}

					rootDesigner.AddControlToDocument(dsa, ControlItemContainer, System.Web.UI.Design.ControlLocation.After);
				}
			}
		}


		/// <summary>
		/// Returns source for a JavaScript function whose first argument is the chosen field name
		/// and whose result says whether to replace the data source. It returns false when there is
		/// no argument, when the box is unbound or has no field schema, or when its designer
		/// reports no data-source name. Otherwise it returns false for non-association fields and
		/// for fields matching the current data source, and asks the user to confirm for the rest.
		/// </summary>
		private string GetClientDesignerActionStateCallback()
				{
			StringBuilder calback = new StringBuilder();

            bool isDataBound = !string.IsNullOrEmpty(this.ControlItemContainer.DataSourceID);

            string elementName = this.ControlItemContainer.ID;
            string controlType = this.ControlItemContainer.GetType().Name;

			IEntityDataSourceViewSchema fieldsSchema = GetDataFieldsSchema();
			string dataSourceControlName = GetDataSourceControlName();

			calback.AppendLine("function() { if (arguments != null && arguments.length != 0 && arguments[0] != null && arguments[0].length != 0){ ");
            if (isDataBound && fieldsSchema != null && !string.IsNullOrEmpty(dataSourceControlName))
            {
                calback.Append("var optionFields = new Array();");
                calback.Append(Environment.NewLine);

                calback.Append("var associationFields = new Array();");
                calback.Append(Environment.NewLine);

				var associationProperties = fieldsSchema.GetProperties().Where(p =>
					p.Property.IsAssociation &&
					// The model names an association to a table's rows (to many) Set.
					!(p.Property.TypeKind == EntityTypeKind.Set)
				);
				int associationPropertiesCount = 0;
				int optionFieldsCount = 0;

                // Example: take associations Customer (related query Customers) and Product, with
                // data source name "customers". Both go into associationFields, but only Customer
                // goes into optionFields. Picking Product then prompts, while picking Customer or
                // a plain field like Name returns false. A field whose association throws stays in
                // associationFields only.
                foreach (var fieldSchema in associationProperties)
                {
                    calback.AppendFormat("associationFields[{0}] = \"{1}\";{2}", associationPropertiesCount++, fieldSchema.Name, Environment.NewLine);
                    try
                    {
                        if (dataSourceControlName.Equals((string)fieldSchema.Property.Association.RelatedQuery.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            calback.AppendFormat("optionFields[{0}] = \"{1}\";{2}", optionFieldsCount++, fieldSchema.Name, Environment.NewLine);
                        }
                    }
                    catch { }
                }

				calback.Append("var isAssociation = false;\n");
                calback.Append("for(var i=0; i<associationFields.length; i++)\n{");
                calback.Append("if(associationFields[i] == arguments[0]) isAssociation = true;"); 
                calback.Append("}\n");
                calback.Append("if(!isAssociation) return false;\n");
                calback.Append("for(var i=0; i<optionFields.length; i++)\n{");
                calback.Append("if(optionFields[i] == arguments[0]) return false;"); 
                calback.Append("}\n");
                calback.Append(@"return confirm(""The data field does not match the data source.\n Do you want to set a new data source?"");");
                calback.Append(" }");
			}
			else
			{
                calback.Append(" return false; }");
			}
            calback.Append(" else{   return false; }");
			calback.Append(" }");
			return calback.ToString();
		}

		/// <summary>
		/// Gives the schema name of the designer's data source view, or an empty string when there
		/// is no recognized view or schema.
		/// </summary>
		private string GetDataSourceQueryName(IDesigner designer)
		{
			var dataSourceView = GetDataSourceView(designer);
			if (dataSourceView != null && dataSourceView.Schema != null)
			{
				return dataSourceView.Schema.Name;
			}
			return string.Empty;
		}

		/// <summary>
		/// Recognizes three data-bound designer kinds; any other designer yields null, which
		/// callers treat as having no data source.
		/// </summary>
		private DesignerDataSourceView GetDataSourceView(IDesigner designer)
		{
			if (designer is DataBoundControlDesigner)
			{
				return ((DataBoundControlDesigner)designer).DesignerView;
			}
			else if (designer is BaseDataListDesigner)
			{
				return ((BaseDataListDesigner)designer).DesignerView;
			}
			else if (designer is RepeaterDesigner)
			{
				return ((RepeaterDesigner)designer).DesignerView;
			}

			return null;
		}

		/// <summary>
		/// Only a DataBoundControlDesigner counts. The entity query name is preferred over the
		/// plain schema name, so the result can be compared with an association's related query
		/// name.
		/// </summary>
		private string GetDataSourceControlName()
		{
			if (this.adapter.ControlDesigner is DataBoundControlDesigner)
			{
				var dataSourceDesigner = (DataBoundControlDesigner)this.adapter.ControlDesigner;
				if (dataSourceDesigner.DesignerView != null && dataSourceDesigner.DesignerView.Schema != null)
				{
					var entityDataSourceViewSchema = dataSourceDesigner.DesignerView.Schema as IEntityDataSourceViewSchema;

					if (entityDataSourceViewSchema != null && entityDataSourceViewSchema.Query != null)
					{
						return (string)entityDataSourceViewSchema.Query.Name;
					}

					return dataSourceDesigner.DesignerView.Schema.Name;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Fields come from the naming container's data-bound designer, not the combo box's own
		/// data source. The result is null if any link in that chain is missing or the schema is
		/// not an entity schema.
		/// </summary>
		private IEntityDataSourceViewSchema GetDataFieldsSchema()
		{
			IControlDesignerView controlDesigner = ControlDesignerAdapter.GetControlDesignerAdapter(this.ControlItemContainer);
			if (controlDesigner != null)
			{
				IDesigner containerDesigner = controlDesigner.NamingContainerDesigner;
				if (containerDesigner != null)
				{
                    var designerView = GetDataSourceView(containerDesigner);

					if (designerView != null)
					{				
						return designerView.Schema as IEntityDataSourceViewSchema;
					}
				}
			}

			return null;
		}
    }
}
