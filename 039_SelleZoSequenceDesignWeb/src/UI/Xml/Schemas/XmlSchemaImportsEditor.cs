using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Schema;
using System.Xml.Serialization;

using SelleZo.Sequence.Diagnostics;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Xml.Linq;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas {
	/// <summary>
	/// Provides an editor for the Xml and Xsd imports.
	/// </summary>
	public class XmlSchemaImportsEditor : SequenceUserControl {
		/// <summary>
		/// Filled lazily from RetrieveXmlSchemas and not kept in view state, so it is fetched again
		/// on each request.
		/// </summary>
		private XmlSchemas xmlSchemas;
		private int selectedXmlSchemaIndex;
		private PanelStyle controlStyle;
		protected System.Web.UI.WebControls.Panel XmlSchemaImportsPanel;
		protected Label MainInstructionLabel;
		protected Label SecondaryInstructionLabel;
		protected Repeater SchemasRepeater;
		protected HiddenField AddNewSchemaHiddenField;
		protected LinkButton AddNewSchemaButton;

		/// <summary>
		/// Gets or sets the main instruction of the control.
		/// </summary>
		public string MainInstruction {
			get { return ViewState.Get<string>("MainInstruction"); }
			set { ViewState.Set<string>("MainInstruction", value); }
		}
		
		/// <summary>
		/// Gets or sets the secondary instruction of the control.
		/// </summary>
		public string SecondaryInstruction {
			get { return ViewState.Get<string>("SecondaryInstruction"); }
			set { ViewState.Set<string>("SecondaryInstruction", value); }
		}
		
		/// <summary>
		/// Specifies a semi-colon delimited list of namespaces which cannot be unecessarily removed from the <see cref="XmlSchemas"/> list.
		/// </summary>
		public string ReservedNamespaces {
			// Empty by default, so splitting it yields no reserved namespaces other than an empty
			// string.
			get { return ViewState.Get<string>("ReservedNamespaces", string.Empty); }
			set { ViewState.Set<string>("ReservedNamespaces", value); }
		}
		
		/// <summary>
		/// Gets a <see cref="XmlSchemas"/> list associated with this control.
		/// </summary>
		public XmlSchemas XmlSchemas {
			get {
				EnsureXmlSchemas();
				return xmlSchemas;
			}
		}
		
		/// <summary>
		/// Gets a value indicating the index of the selected XSD schema in the <see cref="XmlSchemas"/> list.
		/// </summary>
		public int SelectedXmlSchemaIndex {
			get { return selectedXmlSchemaIndex; }
		}
		
		/// <summary>
		/// Gets the selected <see cref="XmlSchema"/> or null if none are selected.
		/// </summary>
		private XmlSchema SelectedXmlSchema {
			get {
				XmlSchemas schemas = XmlSchemas;
				
				int index = SelectedXmlSchemaIndex;
				// -1 means no selection; any other index is used as given, unchecked against the
				// list size.
				if (index != -1) {
					return schemas[index];
				}
				
				return null;
			}
		}
		
		#region WebControl Members
		
		/// <summary>
		/// Gets the style of the <see cref="WebControl"/> associated with this control.
		/// </summary>
		public Style Style {
			get {
				EnsureControlStyle();
				return controlStyle;
			}
		}
		
		/// <summary>
		/// Gets or sets the height of this <see cref="WebControl"/> control.
		/// </summary>
		public Unit Height {
			get {
				EnsureControlStyle();
				return controlStyle.Height;
			}
			set {
				EnsureControlStyle();
				controlStyle.Height = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the width of this <see cref="WebControl"/> control.
		/// </summary>
		public Unit Width {
			get {
				EnsureControlStyle();
				return controlStyle.Width;
			}
			set {
				EnsureControlStyle();
				controlStyle.Width = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the Cascading Style Sheet (CSS) class that this <see cref="WebControl"/> control renders on the browser.
		/// </summary>
		public string CssClass {
			get {
				EnsureControlStyle();
				return controlStyle.CssClass;
			}
			set {
				EnsureControlStyle();
				controlStyle.CssClass = value;
			}
		}
		
		#endregion
		
		private bool Initialized {
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set<bool>("Initialized", value); }
		}
		
		/// <summary>
		/// Occurs when the list of XSD schemas is required.
		/// </summary>
		public event EventHandler<XmlSchemaEventArgs> RetrieveXmlSchemas;
		
		/// <summary>
		/// Overriden.
		/// </summary>
		/// <param name="e"><seealso cref="OnPreRender"/>.</param>
		protected override void OnPreRender(EventArgs e) {
			// The repeater binds once on first render; later binds happen only after an edit, and
			// view state restores rows in between.
			if (!Initialized) {
				BindSchemasRepeater();
				Initialized = true;
			}
			
			if (!string.IsNullOrEmpty(MainInstruction)) {
				MainInstructionLabel.Text = MainInstruction;
			}
			
			if (!string.IsNullOrEmpty(SecondaryInstruction)) {
				SecondaryInstructionLabel.Text = SecondaryInstruction;
			}
			
			this.RegisterControlOnClient(AddNewSchemaHiddenField.ClientID, AddNewSchemaHiddenField);
			
			XmlSchemaCodeEditorWizardOptions wizardOptions = new XmlSchemaCodeEditorWizardOptions(this);
			wizardOptions.CancelPostBack = false;
			wizardOptions.ClientValueControl = AddNewSchemaHiddenField.ClientID;
			
			AddNewSchemaButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(wizardOptions);
			
			base.OnPreRender(e);
		}
		
		/// <summary>
		/// Renders this control to the specified HtmlTextWriter object.
		/// </summary>
		/// <param name="writer">A System.Web.UI.HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
		protected override void Render(HtmlTextWriter writer) {
			XmlSchemaImportsPanel.ControlStyle.MergeWith(Style);
			
			base.Render(writer);
		}
		
		/// <summary>
		/// The ItemDataBound event is raised after an item has been databound to the Repeater control. This provides an opportunity to specify custom content for the control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="RepeaterItemEventArgs"/> that contains the event data.</param>
		protected void OnSchemasRepeaterItemDataBound(object sender, RepeaterItemEventArgs e) {
			SchemaItem schemaItem = (SchemaItem)e.Item.DataItem;
			
			TextBox nameField = e.Item.FindControl<TextBox>("SchemaNameTextBox");
			Button editButton = e.Item.FindControl<Button>("SchemaEditButton");
			
			HiddenField xmlField = e.Item.FindControl<HiddenField>("SchemaXmlHiddenField");
			HiddenField indexField = e.Item.FindControl<HiddenField>("SchemaIndexHiddenField");
			
			XmlSchemaCodeEditorWizardOptions wizardOptions = new XmlSchemaCodeEditorWizardOptions(this);
			wizardOptions.CancelPostBack = false;
			wizardOptions.ClientValueControl = xmlField.ClientID;
			// The callback rejects an undefined value so a cancelled dialog leaves the field, and
			// its change event, untouched.
			wizardOptions.ClientCallback = "function(val){ if (val == undefined){ return false; } " + xmlField.ClientID + ".value = val; return true; }";
			
			editButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(wizardOptions);
			
			xmlField.Value = ReadSchemaXml(schemaItem.Schema);
			nameField.Text = schemaItem.Name;
			// Invariant culture keeps the index parseable by TryGetSchemaByRepeaterItem whatever
			// the UI culture.
			indexField.Value = schemaItem.Index.ToString(CultureInfo.InvariantCulture);
		}
		
		protected void OnSchemasRepeaterItemCommand(object source, RepeaterCommandEventArgs e) {
			if (e.CommandName == "Delete") {
				XmlSchema schemaToRemove;
				int schemaIndex;
				
				RepeaterItem repeaterItem = e.Item;
				if (TryGetSchemaByRepeaterItem(repeaterItem, out schemaToRemove, out schemaIndex)) {
					
					PerformActionOnSchema(() => {
					                                        	XmlSchemas schemas = XmlSchemas;
					                                        	XmlSchema selectedSchema = SelectedXmlSchema;
					                                        	if (selectedSchema != null) {
					                                        		// The import is matched by schema instance, so an
					                                        		// import for the same namespace that points at
					                                        		// another instance is kept.
					                                        		XmlSchemaImport matchingImport = selectedSchema.Includes.OfType<XmlSchemaImport>().FirstOrDefault(t => t.Schema == schemaToRemove);
					                                        			
					                                        		if (matchingImport != null) {
					                                        			selectedSchema.Includes.Remove(matchingImport);
					                                        		}
					                                        	}
					                                        	
					                                        	// Removing shifts later indexes down, so the
					                                        	// repeater is rebound right after to refresh stored
					                                        	// indexes.
					                                        	schemas.RemoveAt(schemaIndex);
					                                        	if (schemaIndex < selectedXmlSchemaIndex) {
					                                        		selectedXmlSchemaIndex--;
					                                        	}
					                                        });
					
					BindSchemasRepeater();
				}
			}
		}
		
		protected void OnSchemaXmlHiddenFieldValueChanged(object sender, EventArgs e) {
			HiddenField hiddenField = (HiddenField)sender;
			RepeaterItem repeaterItem = ((RepeaterItem)hiddenField.NamingContainer);
			
			XmlSchema currentSchema;
			int currentSchemaIndex;
			if (!TryGetSchemaByRepeaterItem(repeaterItem, out currentSchema, out currentSchemaIndex)) {
				return;
			}
			
			AddOrUpdateSchema(hiddenField.Value, currentSchema, currentSchemaIndex);
		}
		
		protected void OnAddNewSchemaHiddenFieldValueChanged(object sender, EventArgs e) {
			string xmlSchema = AddNewSchemaHiddenField.Value;
			// An empty value means the dialog made no change; the field is cleared afterwards so
			// the same schema text does not add again on the next postback.
			if (!string.IsNullOrEmpty(xmlSchema)) {
				AddOrUpdateSchema(xmlSchema, null, -1);
				AddNewSchemaHiddenField.Value = string.Empty;
			}
		}
		
		private void AddOrUpdateSchema(string newSchemaXml, XmlSchema currentSchema, int currentSchemaIndex) {
			XmlSchema newSchema = null;
			// A parse failure has already been reported, so the edit stops here.
			if (!PerformActionOnSchema(() => { newSchema = XsdUtil.ReadSchema(newSchemaXml); })) {
				return;
			}
			
			string newSchemaNamespace = newSchema.TargetNamespace;
			XmlSchemas schemas = XmlSchemas;
			
			// A namespace may appear only once, except the replaced schema itself and the selected
			// schema's namespace, if a schema is selected.
			XmlSchema selectedXmlSchema = SelectedXmlSchema;
			if (schemas.Any(s => s != currentSchema && (selectedXmlSchema == null || s.TargetNamespace != selectedXmlSchema.TargetNamespace) && s.TargetNamespace == newSchemaNamespace)) {
				//schema with this namespace already included
				string error = string.Format(CultureInfo.CurrentUICulture, DesignRs.ExXsdImportsSchemaExists, newSchemaNamespace);
				ShowError(error);
				return;
			}
			
			PerformActionOnSchema(() => {
			                                              	XmlSchema selectedSchema = SelectedXmlSchema;
			                                              	if (selectedSchema != null) {
			                                              		if (currentSchema != null) {
			                                              			string currentSchemaNamespace = currentSchema.TargetNamespace;
			                                              			// When replacing, the old import is found by
			                                              			// namespace, since the old schema's namespace may
			                                              			// differ from the new one.
			                                              			XmlSchemaImport matchingImport = selectedSchema.Includes.OfType<XmlSchemaImport>().FirstOrDefault(t => t.Namespace == currentSchemaNamespace);
			                                              			
			                                              			if (matchingImport != null) {
			                                              				selectedSchema.Includes.Remove(matchingImport);
			                                              			}
			                                              		}
			                                              		
			                                              		XmlSchemaImport import = new XmlSchemaImport() { Schema =  newSchema, Namespace = newSchemaNamespace };
			                                              		selectedSchema.Includes.Add(import);
			                                              	}
			                                              	
			                                              	// -1 marks an add; any other index replaces that
			                                              	// slot in place.
			                                              	if (currentSchemaIndex == -1) {
			                                              		schemas.Add(newSchema);
			                                              	} else {
			                                              		schemas[currentSchemaIndex] = newSchema;
			                                              	}
			                                              });
			
			BindSchemasRepeater();
		}
		
		/// <summary>
		/// Returns false after reporting the error to the user; unexpected errors are also traced
		/// as warnings.
		/// </summary>
		private bool PerformActionOnSchema(Action action) {
			try {
				action.Invoke();
				return true;
			} catch (XmlSchemaException xmlSchemaException) {
				string error = string.Format(CultureInfo.CurrentUICulture, DesignRs.ExXsdOperationSchemaError, xmlSchemaException.Message);
				ShowError(error);
			} catch (Exception e) {
				string error = string.Format(CultureInfo.CurrentUICulture, DesignRs.ExXsdOperationError, e.Message);
				ShowError(error);
				
				if (DiagnosticUtility.Designtime.ShouldTraceWarning) {
					DiagnosticUtility.Designtime.TraceWarning(error, e);
				}
			}
			
			return false;
		}
		
		private void EnsureXmlSchemas() {
			if (xmlSchemas == null) {
				OnRetrieveXmlSchemas();
			}
		}
		
		private void OnRetrieveXmlSchemas() {
			if (RetrieveXmlSchemas != null) {
				XmlSchemaEventArgs e = new XmlSchemaEventArgs();
				RetrieveXmlSchemas(this, e);
				
				xmlSchemas = e.XmlSchemas;
				selectedXmlSchemaIndex = e.SelectedXmlSchemaIndex;
			}
		}
		
		private void BindSchemasRepeater() {
			SchemasRepeater.DataSource = GetSchemaRepeaterDataSource();
			SchemasRepeater.DataBind();
		}
		
		private IEnumerable<SchemaItem> GetSchemaRepeaterDataSource() {
			int anonymousSchemaCount = 0;
			XmlSchemas schemas = XmlSchemas;
			int selectedSchemaIndex = SelectedXmlSchemaIndex;
			string reservedNamespaces = ReservedNamespaces;
			// An empty setting gives no reserved entries, so every non-selected schema is listed.
			string[] reservedNamespaceList = string.IsNullOrEmpty(reservedNamespaces)
				? new string[0]
				: reservedNamespaces.Split(';');
			
			for (int i = 0; i < schemas.Count; i++) {
				XmlSchema schema = schemas[i];
				
				//do not enable for data-binding the currently selected schema nor the reserved schemas
				if (i != selectedSchemaIndex && !reservedNamespaceList.Contains(schema.TargetNamespace)) {
					string name;
					
					if (string.IsNullOrEmpty(schema.TargetNamespace)) {
						// Anonymous numbering counts only listed schemas, starting at 0, so labels
						// can shift when earlier rows are removed.
						name = string.Format("Anonymous Schema {0}", anonymousSchemaCount++);
					} else {
						name = schema.TargetNamespace;
					}
					
					yield return new SchemaItem(schema, name, i);
				}
			}
		}
		
		private bool TryGetSchemaByRepeaterItem(RepeaterItem item, out XmlSchema schema, out int schemaIndex) {
			schema = null;
			XmlSchemas schemas = XmlSchemas;
			
			// The index comes from a posted hidden field, so it is checked against the list range
			// and the selected slot before use.
			if (!int.TryParse(item.FindControl<HiddenField>("SchemaIndexHiddenField").Value, out schemaIndex) ||
			    schemaIndex < 0 ||
			    schemaIndex >= schemas.Count ||
			    schemaIndex == SelectedXmlSchemaIndex) {
				
				ShowError(DesignRs.ExXsdImportsInvalidInput);
				return false;
			}
			
			schema = schemas[schemaIndex];
			
			// Reserved namespaces are checked again here because the posted index could point at a
			// row never shown.
			if (ReservedNamespaces.Split(';').Contains(schema.TargetNamespace)) {
				//the editor does not allow to modify the reserved schemas
				ShowError(DesignRs.ExXsdImportsInvalidInput);
				return false;
			}
			
			return true;
		}
		
		private void EnsureControlStyle() {
			if (controlStyle == null) {
				// Style keys live in this control's view state; width and height default to 100%
				// unless set.
				controlStyle = new PanelStyle(this.ViewState);
				controlStyle.Width = Unit.Percentage(100);
				controlStyle.Height = Unit.Percentage(100);
				
				// Tracking starts late when the style is made after view state tracking began, so
				// its changes still persist.
				if (IsTrackingViewState) {
					((IStateManager) controlStyle).TrackViewState();
				}
			}
		}
		
		private void ShowError(string error) {
			this.GetService<IUIService>().ShowMessage(error);
		}
		
		private static string ReadSchemaXml(XmlSchema schema) {
			StringBuilder xmlBuilder = new StringBuilder();
			
			using (StringWriter writer = new StringWriter(xmlBuilder)) {
				schema.Write(writer);
			}
			
			return xmlBuilder.ToString();
		}
		
		private class SchemaItem {
			public SchemaItem(XmlSchema schema, string name, int index) {
				Schema = schema;
				Name = name;
				Index = index;
			}

			public XmlSchema Schema {
				get;
				private set;
			}
			
			public string Name {
				get;
				private set;
			}
			
			public int Index {
				get;
				private set;
			}
		}
	}
}
