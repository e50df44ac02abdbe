/*
 * Edits a data-source dimension in ASP.NET: the user picks a lookup query through a modal wizard,
 * then picks which of the query's element members supply each item's text and value.
 * CreateDimensionValueControls builds a read-only query text box with a required-field validator,
 * a "..." wizard button and two auto-postback combo boxes. Postback handlers write the user's
 * choices into the DataSourceDimension and call OnDimensionPropertyChanged. On every prerender,
 * BindDimensionData copies the dimension's state back into the controls and rebuilds the combo
 * items from the query's members, and the button is wired to open the wizard.
 */
using System;
using static SelleZo.Sequence.Analytics.Dashboard;
// using SelleZo.Sequence.Analytics.Dashboard.Presentation; (Dashboard is the class SelleZo.Sequence.Analytics.Dashboard here, so no namespace can sit under it; nothing in this file comes from there)
using SelleZo.Sequence.Analytics.DimensionValues;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.UI;
using SelleZo.Rad.Web.UI;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Extensions.Design;

namespace SelleZo.Sequence.Analytics.Design
{
	public class DataSourceDimensionTypeSourceEditor : DimensionTypeSourceEditor
	{
		#region Private Fields

		/// <summary>
		/// Set only by the lookup text box's TextChanged handler, so it is true only during the
		/// postback in which the query name changed.
		/// </summary>
		private bool queryChanged;

		private Label lookupTableLabel;
		private RadTextBox queryNameRadTextBox;
		private Button lookupTableOpenWizardButton;
		private Label textFieldLabel;
		private RadComboBox textFieldComboBox;
		private RequiredFieldValidator queryNameRequiredFieldValidator;
		private Label valueFieldLabel;
		private RadComboBox valueComboBox;

		private TypeConverter typeConverter;

		#endregion

		#region Private Properties

		/// <summary>
		/// Casts Dashboard.DataModel, so a data model of another type throws InvalidCastException
		/// here.
		/// </summary>
		private EntityDataModel DataModel
		{
			get
			{
				return (EntityDataModel)Dashboard.DataModel;
			}
		}

		/// <summary>
		/// Creates the ComparisonOperator converter on first access and reuses it for the rest of
		/// this instance's life.
		/// </summary>
		private TypeConverter Converter
		{
			get
			{
				if (this.typeConverter == null)
				{
					this.typeConverter = TypeDescriptor.GetConverter(typeof(ComparisonOperator));
				}
				return this.typeConverter;
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Marks the editor uninitialized, so the first prerender only sets Initialized and skips
		/// the queryChanged repopulation.
		/// </summary>
		protected override void Initialize()
		{
			Initialized = false;
		}

		protected override void CreateDimensionValueControls()
		{
			#region LookupTable Label
			lookupTableLabel = new Label();
			lookupTableLabel.ID = "LookupTableLabel";
			lookupTableLabel.Text = "Lookup Table";
			lookupTableLabel.SkinID = "InputLabel";
			// Must equal the text box ID set below so the label points at that box.
			lookupTableLabel.AssociatedControlID = "LookupTableTextBox";
			Controls.Add(lookupTableLabel);
			#endregion

			#region LookupTable wizard
			// The span wraps only the wizard button; the text box and validator are added straight
			// to Controls.
			HtmlGenericControl htmlTextBoxWrapper = new HtmlGenericControl("span");
			htmlTextBoxWrapper.Style.Add(HtmlTextWriterStyle.Display, "inline-block");

			#region QueryName TextBox
			queryNameRadTextBox = new RadTextBox();
			queryNameRadTextBox.ID = "LookupTableTextBox";

			queryNameRadTextBox.TextChanged += OnLookupTableTextBoxTextChanged;
			queryNameRadTextBox.ReadOnly = true;
			queryNameRadTextBox.Skin = "AppWindow";
			queryNameRadTextBox.ReadOnlyStyle.CssClass = string.Empty;
			queryNameRadTextBox.EnableEmbeddedSkins = false;

			Controls.Add(queryNameRadTextBox);
			#endregion

			#region QueryName validation
			queryNameRequiredFieldValidator = new RequiredFieldValidator();
			queryNameRequiredFieldValidator.ID = "LookupTableReqFieldValidator";
			// Targets the text box by ID, so an empty query name fails page validation; with
			// Display None nothing shows inline.
			queryNameRequiredFieldValidator.ControlToValidate = queryNameRadTextBox.ID;
			queryNameRequiredFieldValidator.Display = ValidatorDisplay.None;
			queryNameRequiredFieldValidator.ErrorMessage = "Lookup table is required";
			queryNameRequiredFieldValidator.SetFocusOnError = true;

			Controls.Add(queryNameRequiredFieldValidator);
			#endregion

			#region Button
			lookupTableOpenWizardButton = new Button();
			lookupTableOpenWizardButton.ID = "LookupTableOpenWizardButton";
			// Lets the wizard open even while the required query name is still empty.
			lookupTableOpenWizardButton.CausesValidation = false;
			lookupTableOpenWizardButton.Text = "...";
			lookupTableOpenWizardButton.SkinID = "3DotsButton";
			lookupTableOpenWizardButton.Style.Add(HtmlTextWriterStyle.VerticalAlign, "middle");
			htmlTextBoxWrapper.Controls.Add(lookupTableOpenWizardButton);

			Controls.Add(htmlTextBoxWrapper);

			#endregion
			#endregion

			#region TextField label
			textFieldLabel = new Label();
			textFieldLabel.ID = "LookupTableKeyLabel";
			textFieldLabel.SkinID = "InputLabel";
			textFieldLabel.Text = "Text";
			textFieldLabel.AssociatedControlID = "TextFieldComboBox";
			Controls.Add(textFieldLabel);
			#endregion

			#region TextField

			textFieldComboBox = new RadComboBox();
			textFieldComboBox.ID = "TextFieldComboBox";
			// Each selection posts back at once so the handler can store the member name in the
			// dimension.
			textFieldComboBox.AutoPostBack = true;
			// Text and value both bind to the member's Name, so SelectedValue is the member name.
			textFieldComboBox.DataTextField = "Name";
			textFieldComboBox.DataValueField = "Name";
			textFieldComboBox.Skin = "AppWindow";
			textFieldComboBox.EnableEmbeddedSkins = false;
			textFieldComboBox.SelectedIndexChanged += OnTextFieldComboBoxSelectedIndexChanged;

			Controls.Add(textFieldComboBox);
			#endregion

			#region ValueField label
			valueFieldLabel = new Label();
			valueFieldLabel.ID = "LookupTableValueLabel";
			valueFieldLabel.SkinID = "InputLabel";
			valueFieldLabel.Text = "Value";
			valueFieldLabel.AssociatedControlID = "LookupTableValueComboBox";
			Controls.Add(valueFieldLabel);
			#endregion

			#region ValueField
			valueComboBox = new RadComboBox();
			valueComboBox.ID = "LookupTableValueComboBox";
			valueComboBox.AutoPostBack = true;
			valueComboBox.DataTextField = "Name";
			valueComboBox.DataValueField = "Name";
			valueComboBox.Skin = "AppWindow";
			valueComboBox.EnableEmbeddedSkins = false;
			valueComboBox.SelectedIndexChanged += OnValueComboBoxSelectedIndexChanged;

			Controls.Add(valueComboBox);
			#endregion
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Runs after the postback handlers, so the controls show the values those handlers
			// just stored.
			BindDimensionData();

			// Create client events
			ScriptManager sm = ScriptManager.GetCurrent(Page);

			IEntityModelClient modelClient = GetService<IEntityModelClient>();

			DashboardEntityDataModelOpenWindowOptions options = new DashboardEntityDataModelOpenWindowOptions(this, Host.RootComponentQuery);
			options.Object = DataModel;
			// If the dialog returns a value, val[0] goes into the text box, val[1] goes to the
			// model client's update callback, and a postback aimed at the text box is raised so
			// its TextChanged handler runs on the server.
			options.ClientCallback = "function(val) {if(val != undefined) { $find('" + queryNameRadTextBox.ClientID + "').set_value(val[0]);"
				+ modelClient.ClientUpdateCallback + "(val[1]);" + Page.ClientScript.GetPostBackEventReference(queryNameRadTextBox, string.Empty) + "};}";

			lookupTableOpenWizardButton.OnClientClick = sm.GetShowModalDialogReference(options);
			lookupTableOpenWizardButton.Style.Add(HtmlTextWriterStyle.MarginLeft, "3px");

			// BindDimensionData has already called PopulateQueryFields; when the query changed on
			// a later request, PopulateQueryFields runs a second time here.
			if (!Initialized)
			{
				Initialized = true;
			}
			else if (queryChanged)
			{
				PopulateQueryFields();
			}
		}

		#endregion

		#region Private Methods

		private void PopulateQueryFields()
		{
			DataSourceDimension dimension = (DataSourceDimension)Dimension;

			// An empty query name leaves nothing to bind, so both combos are emptied and both
			// field names are nulled.
			if (string.IsNullOrEmpty(dimension.QueryName))
			{
				textFieldComboBox.Items.Clear();
				valueComboBox.Items.Clear();
				dimension.DataTextField = null;
				dimension.DataValueField = null;
			}
			else
			{
				var entityModelWorkspace = GetService<IEntityModelWorkspace>();
				// Builds the entity model from the workspace service and looks the query up by
				// name in its default container; a null result means no such query.
				EntityModel model = DataModel.EntityModelFactory.GetModel(entityModelWorkspace);
				var entityQuery = model.DefaultContainer.GetQuery(dimension.QueryName);

				if (entityQuery != null)
				{
					// populate the data fields for the dimension
					textFieldComboBox.DataSource = entityQuery.ElementType.Members;
					textFieldComboBox.DataBind();

					// copy same datasource and do the databind
					valueComboBox.DataSource = entityQuery.ElementType.Members;
					valueComboBox.DataBind();

					// A field left unset, as happens after a query change, defaults to the first
					// member. For members Id and Name, both fields become "Id".
					if (string.IsNullOrEmpty(dimension.DataValueField))
						dimension.DataValueField = valueComboBox.Items[0].Value;

					if (string.IsNullOrEmpty(dimension.DataTextField))
					{
						dimension.DataTextField = textFieldComboBox.Items[0].Value;
					}
				}
				else
				{
					// query does not exist; clear all data fields
					queryNameRadTextBox.Text = string.Empty;
					// A query that cannot be found resets the stored name and both fields to empty
					// strings, not null.
					dimension.QueryName = string.Empty;
					dimension.DataTextField = string.Empty;
					dimension.DataValueField = string.Empty;
					textFieldComboBox.Items.Clear();
					valueComboBox.Items.Clear();
				}
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Stores the chosen member as the value field and then raises the property change.
		/// </summary>
		private void OnValueComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			((DataSourceDimension)Dimension).DataValueField = valueComboBox.SelectedValue;
			OnDimensionPropertyChanged();
		}

		/// <summary>
		/// Stores the chosen member as the text field and then raises the property change.
		/// </summary>
		private void OnTextFieldComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			((DataSourceDimension)Dimension).DataTextField = textFieldComboBox.SelectedValue;
			OnDimensionPropertyChanged();
		}

		private void OnLookupTableTextBoxTextChanged(object sender, EventArgs e)
		{
			// A new query name nulls both fields so that PopulateQueryFields can choose
			// first-member defaults for the new query.
			DataSourceDimension dimension = (DataSourceDimension)Dimension;
			dimension.QueryName = queryNameRadTextBox.Text;
			dimension.DataTextField = null;
			dimension.DataValueField = null;

			queryChanged = true;

			OnDimensionPropertyChanged();
		}

		#endregion

		#region DimensionValueControlsEvents

		/// <summary>
		/// Copies the dimension into the controls on each prerender. The combo selections are set
		/// after PopulateQueryFields, so any defaults it chooses are also selected.
		/// </summary>
		private void BindDimensionData()
		{
			DataSourceDimension dimension = (DataSourceDimension)Dimension;

			if (!string.IsNullOrEmpty(dimension.QueryName))
			{
				queryNameRadTextBox.Text = dimension.QueryName;
				PopulateQueryFields();
				textFieldComboBox.SelectedValue = dimension.DataTextField;
				valueComboBox.SelectedValue = dimension.DataValueField;
			}
			else
			{
				queryNameRadTextBox.Text = null;
				textFieldComboBox.Items.Clear();
				valueComboBox.Items.Clear();
			}
		}

		#endregion
	}
}
