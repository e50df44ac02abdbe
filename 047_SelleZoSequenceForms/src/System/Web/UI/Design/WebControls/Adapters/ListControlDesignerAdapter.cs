/*
 * Adapts the design-time smart-tag behaviour of list controls. FilterActionList recognises three
 * standard action lists by runtime type and swaps in wrappers that attach client-side script to
 * certain items. Two of the wrappers also route field selections through designer transactions.
 * When a chosen field is an association in the naming container's schema, the wrapper creates a
 * data source control for the related query, inserts it after the list, and binds DataSourceID,
 * DataTextField and DataValueField to it. OnComponentChanged keeps the text field, value field and
 * static items in step with DataSourceID edits while AutoManageDataSource is set.
 */
using System;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using SelleZo.Sequence.Forms.Design.Adapters;
using SelleZo.Sequence.Forms.Design;
using System.Collections;
using SelleZo.Sequence.Web.UI.Design;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Web.UI;
using System.Linq;
using System.Collections.Generic;
using SelleZo.Sequence.Web;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;

namespace System.Web.UI.Design.WebControls.Adapters
{
	public abstract class ListControlDesignerAdapter : DataBoundControlDesignerAdapter
	{
		/// <summary>
		/// Supplies the client-side check for the wrapped data-bound action list. It asks for
		/// confirmation only when the list already has a text or value field set.
		/// </summary>
		private class DataBoundListControlActionListWrapper : DataBoundControlDesignerActionListWrapper
		{
			#region Instantiation

			public DataBoundListControlActionListWrapper(ListControlDesignerAdapter adapter, DesignerActionList actionList, ListControl listControl)
				: base(adapter, actionList)
			{
				this.listControl = listControl;
			}

			#endregion

			/// <summary>
			/// Builds the same script whatever actionItem is given. Example: DataTextField "Name"
			/// with an empty DataValueField yields a function that calls confirm and returns the
			/// user's answer. With both fields empty, the function just returns true.
			/// </summary>
			protected override string GetClientDesignerActionStateCallback(DesignerActionPropertyItem actionItem)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				bool hasTextField = !String.IsNullOrEmpty(ListControl.DataTextField);
				bool hasValueField = !String.IsNullOrEmpty(ListControl.DataValueField);
				sb.Append("function(){ ");
				if ((hasTextField || hasValueField))
				{
					sb.Append("return confirm(\"The data text field and data value field do not match the data source.\\nDo you want to set a new data text field and data value field?\");");
				}
				else
				{
					sb.Append(" return true; ");
				}
				sb.Append(" }");

				return sb.ToString();
			}

			protected ListControl ListControl { get { return this.listControl; } }

			private ListControl listControl;
		}

		/// <summary>
		/// Wraps the bindable-control action list of a list control. It adds a client-side chooser
		/// script to the DataField item. When a field is picked, it may generate and attach a data
		/// source for that field's association.
		/// </summary>
		private class BindingControlActionListWrapper : DesignerActionList
		{
			private const string defaultDataSourceTagPrefix = "sq";
			private const string defaultDataSourceTagName = "DataSource";

			#region Instantiation

			public BindingControlActionListWrapper(ListControlDesignerAdapter adapter, BindableControlActionList actionList, ListControl listControl) : base(listControl)
			{
				this.bindingControlActionList = actionList;
				this.listControl = listControl;
				this.adapter = adapter;
			}

			#endregion

			/// <summary>
			/// Returns the inner list's items unchanged, except that the DataField property item,
			/// matched by member name, gets an OnClientEvent script.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection col = this.bindingControlActionList.GetSortedActionItems();

				foreach (DesignerActionItem item in col)
				{
					if (item is DesignerActionPropertyItem && ((DesignerActionPropertyItem)item).MemberName == "DataField")
					{
						// The component is the list control given to the constructor. Its adapter
						// supplies the query, element and entity type kind strings for the script.
						ControlDesignerAdapter adapter = ControlDesignerAdapter.GetControlDesignerAdapter((Web.UI.Control)this.Component);
						string querName = BindableControlDesignTimeHelper.GetQueryName(adapter);
						string elementName = BindableControlDesignTimeHelper.GetElementName(adapter);
						string controlEntityTypeKind = BindableControlDesignTimeHelper.GetControlDefaultEntityTypeKind(adapter);
						string clientCallback = GetClientDesignerActionStateCallback();
						// The callback is embedded as a function literal. The two $...$ tokens are
						// passed literally as the first two arguments.
						item.Properties["OnClientEvent"] = String.Format("javascript:chooseDataField(\"{0}\",\"{1}\", \"DataField\", this, {2}, \"{3}\", \"{4}\", \"{5}\");", "$elementid$", "$relatedelementid$", (String.IsNullOrEmpty(clientCallback) ? "null" : clientCallback), querName, elementName, controlEntityTypeKind);
					}
				}
				return col;
			}

			/// <summary>
			/// Uses BindableControlDataFieldConverter, so the choices start with "(None)" and may
			/// include "&lt;New field...&gt;".
			/// </summary>
			[TypeConverter(typeof(BindableControlDataFieldConverter))]
			public string DataField
			{
				get
				{
					return this.bindingControlActionList.DataField;
				}

				set
				{
					// Assigning an equal value does nothing. Otherwise the inner action list is
					// updated first, and then data-source generation runs inside a designer
					// transaction on the list control, with an empty description.
					if (this.DataField != value)
					{
						this.bindingControlActionList.DataField = value;
						ControlDesigner.InvokeTransactedChange(this.ListControl, new TransactedChangeCallback(this.SetDataFieldCallback), value, String.Empty);
					}
				}
			}

			/// <summary>
			/// The "(None)" value skips all work. A data source is generated only when the list has
			/// no DataSourceID yet, or when the designer UserData entry
			/// SQ_ControlDesignerActionState parses to true. Boolean.Parse accepts only "True" or
			/// "False" (any case) and throws on anything else. Every path returns true.
			/// </summary>
			private bool SetDataFieldCallback(object context)
			{
				string value = (string)context;
				if (value != "(None)")
				{
					IDictionary UserData = ((IControlDesignerAccessor)this.ListControl).UserData;
					bool hasForeignKeyConstraint = false;
					if (UserData != null && UserData["SQ_ControlDesignerActionState"] != null)
					{
						hasForeignKeyConstraint = Boolean.Parse((string)UserData["SQ_ControlDesignerActionState"]);
					}
					if ((String.IsNullOrEmpty(ListControl.DataSourceID)) || hasForeignKeyConstraint)
					{
						AddDataSourceControl(value);
					}
				}
				return true;
			}

			/// <summary>
			/// Acts only if dataField names an association in the naming container schema, compared
			/// case-insensitively. If any link is missing (schema, field, registered type, or an
			/// IEntityDataSource instance), nothing changes. Example: association Customer with
			/// related query Customers, display member Name and first key Id gives QueryName
			/// Customers, DataTextField Name and DataValueField Id.
			/// </summary>
			private void AddDataSourceControl(string dataField)
			{
				IEntityDataSourceViewSchema viewSchema = this.GetDataFieldsSchema();

				if (viewSchema != null)
				{
					IEntityDataSourceFieldSchema fieldSchema = viewSchema.GetProperties().FirstOrDefault(p => p.Property.IsAssociation && p.Name.Equals(dataField, StringComparison.OrdinalIgnoreCase));
					if (fieldSchema != null)
					{
						EntityAssociation association = fieldSchema.Property.Association;
						
						// Looks up the control type registered under the fixed tag prefix and tag
						// name. A null result means nothing is created.
						Type type = ((WebFormsReferenceManager)this.adapter.Component.Site.GetService(typeof(WebFormsReferenceManager))).GetType(defaultDataSourceTagPrefix, defaultDataSourceTagName);
						if (type != null)
						{							
							IEntityDataSource dataSource = Activator.CreateInstance(type) as IEntityDataSource;
							if (dataSource != null)
							{
								dataSource.QueryName = association.RelatedQuery.Name.LocalName;
								string dataSourceID = String.Empty;
								// Generates a name unique within the list control's container.
								// Without the naming service, the ID stays empty.
								INameCreationService service = (INameCreationService)this.listControl.Site.GetService(typeof(INameCreationService));
								if (service != null)
								{
									dataSourceID = service.CreateName(this.listControl.Site.Container, type);
								}
								// Values are set through property descriptors, so the designer
								// sees these edits as property changes on the sited list control.
								TypeDescriptor.GetProperties(typeof(ListControl))["DataSourceID"].SetValue(this.listControl, dataSourceID);
								if (association.RelatedDisplayMember != null)
								{
									TypeDescriptor.GetProperties(typeof(ListControl))["DataTextField"].SetValue(this.listControl, (association.RelatedDisplayMember).Name);
								}
								if (association.RelatedKeyMembers != null && association.RelatedKeyMembers.Count > 0)
								{
									// Only the first related key member is used, so a composite
									// key binds just its first member.
									TypeDescriptor.GetProperties(typeof(ListControl))["DataValueField"].SetValue(this.listControl, (association.RelatedKeyMembers[0]).Name);
								}

								DataSourceControl dataSourceControl = dataSource as DataSourceControl;
								dataSourceControl.ID = dataSourceID;
								// The data source is inserted right after the list control. When
								// the root designer returns a non-empty ID, DataSourceID is set
								// again to that ID.
								string id = this.adapter.RootDesigner.AddControlToDocument(dataSourceControl, this.listControl, ControlLocation.After);
								if (!String.IsNullOrEmpty(id))
								{
									ChangeDataSourceID(this.listControl, id);
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Builds the script the chooser calls, with the picked field name in arguments[0]. The
			/// script returns false for a missing or empty argument, for any non-association field,
			/// and for associations whose related query name equals the current data source schema
			/// name. Only other associations prompt to replace the data source. Example: schema
			/// Customers with associations Customer (to Customers) and Region (to Regions):
			/// Customer gives false, Region asks, Name gives false.
			/// </summary>
			private string GetClientDesignerActionStateCallback()
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				bool hasDataSource = String.IsNullOrEmpty(this.ListControl.DataSourceID) == false;
                IEntityDataSourceViewSchema dataFieldSchema = this.GetDataFieldsSchema();

				string dsName = GetDataSourceControlName();

				sb.Append("function(){ if (arguments != null && arguments.length != 0 && arguments[0] != null && arguments[0].length != 0){ ");
				// Without a data source, a field schema or a schema name, the script returns false
				// for every argument.
				if (hasDataSource && dataFieldSchema != null && !String.IsNullOrEmpty(dsName))
				{
					sb.Append("var optionFields = new Array();");
					sb.Append(Environment.NewLine);
					sb.Append("var associationFields = new Array();");
					sb.Append(Environment.NewLine);
					// Association fields whose type kind is None are left out of both arrays.
					var associationProperties = from p in dataFieldSchema.GetProperties() where (p.Property.IsAssociation && p.Property.TypeKind != EntityTypeKind.None) select p;
					int associationFieldsIndex = 0;
					int optionFieldsIndex = 0;
					foreach (IEntityDataSourceFieldSchema item in associationProperties)
					{
						sb.AppendFormat("associationFields[{0}] = \"{1}\";{2}", associationFieldsIndex++, item.Name, Environment.NewLine);
						// If reading a field's related query fails, the field stays in
						// associationFields but not in optionFields, so choosing it prompts.
						try
						{
							if (item.Property.Association.RelatedQuery.Name.LocalName.Equals(dsName, StringComparison.OrdinalIgnoreCase))
							{
								sb.AppendFormat("optionFields[{0}] = \"{1}\";{2}", optionFieldsIndex++, item.Name, Environment.NewLine);
							}
						}
						catch { }
					}
					sb.Append("var isAssociation = false;\n");
					sb.Append("for(var i=0; i<associationFields.length; i++)\n{");
					sb.Append("if(associationFields[i] == arguments[0]) isAssociation = true;");
					sb.Append("}\n");
					sb.Append("if(!isAssociation) return false;\n");
					sb.Append("for(var i=0; i<optionFields.length; i++)\n{");
					sb.Append("if(optionFields[i] == arguments[0]) return false;");
					sb.Append("}\n");
					sb.Append("return confirm(\"The data field does not match the data source.\\n Do you want to set a new data source?\");");
					sb.Append(" }");
				}
				else
				{
					sb.Append(" return false; }");
				}
				sb.Append(" else{   return false; }");
				sb.Append(" }");
				return sb.ToString();
			}

			/// <summary>
			/// Only these three designer kinds expose a DesignerView. Any other designer yields
			/// null, which makes GetDataFieldsSchema return null.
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
			/// Returns the schema name behind the list control's own designer view, which is
			/// compared with related query names. It is empty when the designer is not a
			/// DataBoundControlDesigner or has no view or schema.
			/// </summary>
			private string GetDataSourceControlName()
			{
				if (adapter.ControlDesigner is DataBoundControlDesigner)
				{
					DataBoundControlDesigner designer = (DataBoundControlDesigner)adapter.ControlDesigner;
					if (designer.DesignerView != null && designer.DesignerView.Schema != null)
					{
						return designer.DesignerView.Schema.Name;
					}
				}
				return string.Empty;
			}

			/// <summary>
			/// Reads the schema from the naming container's designer rather than the list's own, so
			/// the fields belong to the record the list sits in. Returns null when the adapter,
			/// container designer or view is missing, or when the schema is not an entity schema.
			/// </summary>
			private IEntityDataSourceViewSchema GetDataFieldsSchema()
			{
				IControlDesignerView view = ControlDesignerAdapter.GetControlDesignerAdapter(this.ListControl);
				if (view != null)
				{
					IDesigner designer = view.NamingContainerDesigner;
					if (designer != null)
					{
						DesignerDataSourceView sourceView = this.GetDataSourceView(designer);
						if (sourceView != null)
						{
							return sourceView.Schema as IEntityDataSourceViewSchema;
						}
					}
				}
				return null;
			}

			/// <summary>
			/// Brackets the assignment with OnComponentChanging and OnComponentChanged so the
			/// designer gets both the old and the new ID. The finally block raises the changed
			/// notification even if the setter throws.
			/// </summary>
			private void ChangeDataSourceID(DataBoundControl dataBoundControl, string newDataSourceID)
			{
				PropertyDescriptor pd = TypeDescriptor.GetProperties(typeof(DataBoundControl))["DataSourceID"];
				if (pd != null)
				{
					string oldDataSourceID = dataBoundControl.DataSourceID;
					
					IComponentChangeService service = (IComponentChangeService)this.adapter.Component.Site.GetService(typeof(IComponentChangeService));
					service.OnComponentChanging(dataBoundControl, pd);
					try
					{
						dataBoundControl.DataSourceID = newDataSourceID;
					}
					finally
					{
						service.OnComponentChanged(dataBoundControl, pd, oldDataSourceID, newDataSourceID);
					}
				}
			}

			protected ListControl ListControl { get { return this.listControl; } }
			private BindableControlActionList bindingControlActionList;
			private ListControlDesignerAdapter adapter;
			private ListControl listControl;
		}

		/// <summary>
		/// Follows the same pattern as the bindable wrapper, but for the stock list action list.
		/// ConfigureItems gets a client-side item editor, and picking a text or value field can
		/// generate a data source.
		/// </summary>
		private class ListControlActionListWrapper : DesignerActionList
		{
			private const string defaultDataSourceTagPrefix = "sq";
			private const string defaultDataSourceTagName = "DataSource";

			#region Instantiation

			public ListControlActionListWrapper(ListControlDesignerAdapter adapter, ListControlActionList actionList, ListControl listControl) : base(listControl)
			{
				this.actionList = actionList;
				this.adapter = adapter;
				this.listControl = listControl;
			}

			#endregion

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection col = this.actionList.GetSortedActionItems();

				foreach (DesignerActionItem item in col)
				{
					// Attaches an editListItems script keyed by this adapter's Id. Other items
					// pass through unchanged.
					if (item is DesignerActionMethodItem && ((DesignerActionMethodItem)item).MemberName == "ConfigureItems")
					{
						item.Properties["OnClientEvent"] = String.Format("javascript:editListItems(\"{0}\");", this.adapter.Id);
					}
				}

				return col;
			}

			/// <summary>
			/// DataTextField and DataValueField share one rule: equal values are skipped. Otherwise
			/// the inner action list is updated, and data-source generation runs in a designer
			/// transaction.
			/// </summary>
			[TypeConverter(typeof(ListControlDataFieldConverter))]
			public string DataTextField
			{
				get
				{
					return this.actionList.DataTextField;
				}
				set
				{
					if (this.DataTextField != value)
					{
						this.actionList.DataTextField = value;
						ControlDesigner.InvokeTransactedChange(this.listControl, new TransactedChangeCallback(this.SetDataTextFieldCallback), value, String.Empty);
					}
				}
			}

			[TypeConverter(typeof(ListControlDataFieldConverter))]
			public string DataValueField
			{
				get
				{
					return this.actionList.DataValueField;
				}
				set
				{
					if (this.DataValueField != value)
					{
						this.actionList.DataValueField = value;
						ControlDesigner.InvokeTransactedChange(this.listControl, new TransactedChangeCallback(this.SetDataValueFieldCallback), value, String.Empty);
					}
				}
			}

			/// <summary>
			/// Both callbacks follow SetDataFieldCallback's rules. Nothing happens for "(None)".
			/// Otherwise a data source is added when DataSourceID is empty or the stored
			/// SQ_ControlDesignerActionState flag is true.
			/// </summary>
			private bool SetDataTextFieldCallback(object context)
			{
				string value = (string)context;

				if (value != "(None)")
				{
					IDictionary UserData = ((IControlDesignerAccessor)this.listControl).UserData;
					bool hasForeignKeyConstraint = false;
					if (UserData != null && UserData["SQ_ControlDesignerActionState"] != null)
					{
						hasForeignKeyConstraint = Boolean.Parse((string)UserData["SQ_ControlDesignerActionState"]);
					}
					if ((String.IsNullOrEmpty(listControl.DataSourceID)) || hasForeignKeyConstraint)
					{
						AddDataSourceControl(value);
					}
				}
				return true;
			}

			private bool SetDataValueFieldCallback(object context)
			{
				string value = (string)context;
				if (value != "(None)")
				{
					IDictionary UserData = ((IControlDesignerAccessor)this.listControl).UserData;
					bool hasForeignKeyConstraint = false;
					if (UserData != null && UserData["SQ_ControlDesignerActionState"] != null)
					{
						hasForeignKeyConstraint = Boolean.Parse((string)UserData["SQ_ControlDesignerActionState"]);
					}
					if ((String.IsNullOrEmpty(listControl.DataSourceID)) || hasForeignKeyConstraint)
					{
						AddDataSourceControl(value);
					}
				}
				return true;
			}

			/// <summary>
			/// Works the same way as in the bindable wrapper. When the association supplies a
			/// display member and keys, they overwrite the text or value field that was just
			/// chosen.
			/// </summary>
			private void AddDataSourceControl(string dataField)
			{
				IEntityDataSourceViewSchema viewSchema = this.GetDataFieldsSchema();

				if (viewSchema != null)
				{
					IEntityDataSourceFieldSchema fieldSchema = viewSchema.GetProperties().FirstOrDefault(p => p.Property.IsAssociation && p.Name.Equals(dataField, StringComparison.OrdinalIgnoreCase));
					if (fieldSchema != null)
					{
						EntityAssociation association = fieldSchema.Property.Association;
						
						Type type = ((WebFormsReferenceManager)this.adapter.Component.Site.GetService(typeof(WebFormsReferenceManager))).GetType(defaultDataSourceTagPrefix, defaultDataSourceTagName);
						if (type != null)
						{							
							IEntityDataSource dataSource = Activator.CreateInstance(type) as IEntityDataSource;
							if (dataSource != null)
							{
								dataSource.QueryName = association.RelatedQuery.Name.LocalName;
								string dataSourceID = String.Empty;
								INameCreationService service = (INameCreationService)this.listControl.Site.GetService(typeof(INameCreationService));
								if (service != null)
								{
									dataSourceID = service.CreateName(this.listControl.Site.Container, type);
								}
								TypeDescriptor.GetProperties(typeof(ListControl))["DataSourceID"].SetValue(this.listControl, dataSourceID);
								if (association.RelatedDisplayMember != null)
								{
									TypeDescriptor.GetProperties(typeof(ListControl))["DataTextField"].SetValue(this.listControl, (association.RelatedDisplayMember).Name);
								}
								if (association.RelatedKeyMembers != null && association.RelatedKeyMembers.Count > 0)
								{
									TypeDescriptor.GetProperties(typeof(ListControl))["DataValueField"].SetValue(this.listControl, (association.RelatedKeyMembers[0]).Name);
								}

								DataSourceControl dataSourceControl = dataSource as DataSourceControl;
								dataSourceControl.ID = dataSourceID;
								string id = this.adapter.RootDesigner.AddControlToDocument(dataSourceControl, this.listControl, ControlLocation.After);
								if (!String.IsNullOrEmpty(id))
								{
									ChangeDataSourceID(this.listControl, id);
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Performs the same lookup as in the bindable wrapper: the entity schema of the naming
			/// container's designer view, or null.
			/// </summary>
			private IEntityDataSourceViewSchema GetDataFieldsSchema()
			{
				IControlDesignerView view = ControlDesignerAdapter.GetControlDesignerAdapter(this.listControl);
				if (view != null)
				{
					IDesigner designer = view.NamingContainerDesigner;
					if (designer != null)
					{
						DesignerDataSourceView sourceView = this.GetDataSourceView(designer);
						if (sourceView != null)
						{
							return sourceView.Schema as IEntityDataSourceViewSchema;
						}
					}
				}
				return null;
			}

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

			private void ChangeDataSourceID(DataBoundControl dataBoundControl, string newDataSourceID)
			{
				PropertyDescriptor pd = TypeDescriptor.GetProperties(typeof(DataBoundControl))["DataSourceID"];
				if (pd != null)
				{
					string oldDataSourceID = dataBoundControl.DataSourceID;

					IComponentChangeService service = (IComponentChangeService)this.adapter.Component.Site.GetService(typeof(IComponentChangeService));
					service.OnComponentChanging(dataBoundControl, pd);
					try
					{
						dataBoundControl.DataSourceID = newDataSourceID;
					}
					finally
					{
						service.OnComponentChanged(dataBoundControl, pd, oldDataSourceID, newDataSourceID);
					}
				}
			}
			private ListControlActionList actionList;
			private ListControlDesignerAdapter adapter;
			private ListControl listControl;
		}

		#region Instantiation

		public ListControlDesignerAdapter(Web.UI.Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
			: base(control, element, regionAdapter)
		{
		}

		#endregion

		#region Abstract, Virtual

		/// <summary>
		/// Adds Enabled, TabIndex (labelled "Tab Index"), ToolTip and Visible to the properties the
		/// base marks as basic.
		/// </summary>
		protected override void FilterBasicProperties(IDictionary properties)
		{
			base.FilterBasicProperties(properties);
			MarkAsBasicUIProperty("Enabled", properties);
			MarkAsBasicUIProperty("TabIndex", "Tab Index", properties);
			MarkAsBasicUIProperty("ToolTip", properties);
			MarkAsBasicUIProperty("Visible", properties);

		}

		/// <summary>
		/// Matches action lists by runtime type name. The two stock types must also come from the
		/// assembly of a known designer type, so a same-named type from elsewhere falls through.
		/// The data-bound wrapper is returned directly; the other two wrappers and any unmatched
		/// list go through the base filter.
		/// </summary>
		protected override SelleZo.Sequence.Forms.Design.DesignerActionListWrapper FilterActionList(DesignerActionList actionList)
		{
			Type type = actionList.GetType();
			if (type.FullName == "System.Web.UI.Design.WebControls.DataBoundControlActionList" && type.Assembly == typeof(DataBoundControlDesigner).Assembly)
			{
				return new DataBoundListControlActionListWrapper(this, actionList, (ListControl)this.Control);
			}
			else if (type.FullName == typeof(BindableControlActionList).FullName)
				return base.FilterActionList(new BindingControlActionListWrapper(this, (BindableControlActionList)actionList, (ListControl)this.Control));
			else if (type.FullName == "System.Web.UI.Design.WebControls.ListControlActionList" && type.Assembly == typeof(ListControlActionList).Assembly)
			{
				return base.FilterActionList(new ListControlActionListWrapper(this, (ListControlActionList)actionList, (ListControl)this.Control));
			}
			return base.FilterActionList(actionList);
		}

		/// <summary>
		/// Reacts only to DataSourceID changes, and only while AutoManageDataSource is set; a null
		/// value counts as empty. Example: changing "" to "ds1" clears the static items; "ds1" to
		/// "" blanks DataTextField and DataValueField in a transaction; "ds1" to "ds2" does
		/// neither.
		/// </summary>
		internal protected override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
		{
			base.OnComponentChanged(sender, ce);
			if (ce.Member != null && ce.Member.Name == "DataSourceID" && AutoManageDataSource)
			{

				if (String.IsNullOrEmpty((string)ce.NewValue))
				{
					System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(this.Control, new TransactedChangeCallback(this.DataSourceClearedCallback), null, String.Empty);
				}

				if (AutoManageDataSource == true && String.IsNullOrEmpty((string)ce.OldValue) == true && String.IsNullOrEmpty((string)ce.NewValue) == false)
				{
					ClearChoices();
				}
			}
		}

		/// <summary>
		/// Removes the static items directly, outside any designer transaction.
		/// </summary>
		private void ClearChoices()
		{
			ListControl listControl = (ListControl)this.Component;
			listControl.Items.Clear();
		}

		/// <summary>
		/// Returns true so the transaction counts as successful.
		/// </summary>
		private bool DataSourceClearedCallback(object context)
		{
			ListControl listControl = (ListControl)this.Component;
			listControl.DataTextField = String.Empty;
			listControl.DataValueField = String.Empty;
			return true;
		}

		#endregion
	}
}
