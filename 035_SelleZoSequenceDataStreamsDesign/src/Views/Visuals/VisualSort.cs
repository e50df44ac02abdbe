/*
 * Lets the user pick a sort field and direction for a visual and stores the choice in the wizard
 * data view's OrderBy as the field, a space, then the direction. The field list comes from the
 * query members, or from the labels of query fields when aggregations are in use, plus a "- None
 * -" entry. The pick is kept in Editor.State across requests. OnPreRender rebuilds the list,
 * restores the pick from OrderBy when nothing is stored yet, and marks the view Initialized.
 * SaveTo writes the pick back, and a query change rebinds the list and resets it to none.
 */
namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Data;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Web.UI.HtmlControls;
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Rad.Web.UI;

    public class VisualSort : VisualComponentDesignerView
	{
        /// <summary>
        /// Value of the "- None -" item, kept apart from real items, whose values are member names
        /// or field labels.
        /// </summary>
        private const string none = "-1";

        protected RadComboBox SortByComboBox;
        protected CustomValidator SortByComboBoxCustomValidator;
        protected RadioButtonList SortDirectionRadioButtonList;
        protected Label SortByNotificationLabel;
        protected VisualPreviewView VisualPreview;

		private List<SortQueryFieldData> GetQuerySortFields()
		{
			// With no query selected there is no field to sort by, so only "- None -" is offered.
			if (string.IsNullOrWhiteSpace(Editor.SelectedQueryName))
			{
				return new List<SortQueryFieldData>();
			}

            // Key and Value both carry the member name here, so the combo text equals the name
            // later written to OrderBy.
            if (QueryFields == null || !QueryFields.UsingAggregations)
			{
				return VisualWizardService.QueryMembers.Select(m => new SortQueryFieldData
					{
                        Key = m.Name,
						Value = m.Name,
						TypeKind = m.TypeKind.ToString()
					}).ToList();
			}

			// Invalid rows, grouping fields and rows with an empty Name are left out, and each
			// remaining field's TypeKind is looked up by its Name among the query members.
			return QueryFields.Where(m => m.Valid
                && m.Grouping != true
				&& m.Name != "").Select(m => new SortQueryFieldData
				{
                    Key = m.Label,
					Value = m.Label,
					TypeKind = GetTypeKind(m.Name)
				}).ToList();
		}

		/// <summary>
		/// Gives an empty string when no query member has this name.
		/// </summary>
		string GetTypeKind(string name)
		{
			var field = VisualWizardService.QueryMembers.Where(m => m.Name == name).FirstOrDefault();
			return field != null ? field.TypeKind.ToString() : string.Empty;
		}

		/// <summary>
		/// The cast yields null when the state entry is null, and SaveTo then takes the
		/// plain-member path.
		/// </summary>
		protected QueryFieldsData QueryFields
		{
			get { return (QueryFieldsData)Editor.State["QueryFieldsDataTable"]; }
		}

		/// <summary>
		/// Null means nothing has been stored yet, so Initialize restores the pick from OrderBy,
		/// while an empty string means None was chosen on purpose.
		/// </summary>
		protected string SelectedSortBy
		{
			get { return Editor.State["SelectedSortBy"]?.ToString(); }
			set { Editor.State["SelectedSortBy"] = value; }
		}

        public override void SaveTo(Visual visual)
        {
            // Nothing is written while any validator on the page fails, including the sort combo's
            // custom validator.
            if (!Page.IsValid)
                return;

            if (QueryFields == null)
            {
                SaveNonAggregatedMode();
                return;
            }

            SaveAggregatedMode();
        }

        private void SaveNonAggregatedMode()
        {
            if (VisualWizardService.DataView == null)
                return;

            // Until Initialize has set Initialized, the controls hold no pick from the user, so
            // only a stale OrderBy is cleared.
            if (!Initialized)
            {
                VerifySortFieldValid();
                return;
            }

            if (!string.IsNullOrEmpty(SelectedSortBy))
            {
                // A stored pick of Country gives "Country", a space, then the radio list's
                // selected value.
                VisualWizardService.DataView.OrderBy = SelectedSortBy + " " + SortDirectionRadioButtonList.SelectedValue;
                return;
            }

            VisualWizardService.DataView.OrderBy = null;
        }

        private void SaveAggregatedMode()
        {
            if (!Initialized)
            {
                VerifySortAggregatedFieldValid();
                return;
            }

            if (VisualWizardService.DataView != null)
            {
                // The label shown in the combo is matched without regard to case, but the field's
                // Alias is what goes into OrderBy, and GetSelectedField maps it back.
                var selectedQueryField = QueryFields
                    .Where(m => string.Equals(m.Label, SortByComboBox.Text, StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();

                if (string.IsNullOrWhiteSpace(SortByComboBox.SelectedValue) || SortByComboBox.SelectedValue == none || selectedQueryField == null)
                {
                    VisualWizardService.DataView.OrderBy = null;
                    return;
                }

                VisualWizardService.DataView.OrderBy = selectedQueryField.Alias + " " + SortDirectionRadioButtonList.SelectedValue;                
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            Initialize();
        }

        private void Initialize()
        {
            SetDataSource();

            // A list holding only the None item leaves nothing to choose, so the combo is
            // disabled.
            SortByComboBox.Enabled = SortByComboBox.Items.Count > 1;

            if (SelectedSortBy == null)
                TryGetSortByValue();

            // For a query that can take parameters, both controls are locked and the notice label
            // is shown in their place.
            if (!string.IsNullOrWhiteSpace(Editor.SelectedQueryName) && VisualWizardService.GetSelectedQuery(Editor.SelectedQueryName) != null
				&& VisualWizardService.GetSelectedQuery(Editor.SelectedQueryName).IsParameterizable)
			{
				SortByComboBox.Enabled = SortDirectionRadioButtonList.Enabled = false;
				SortByNotificationLabel.Visible = true;
			}
			else
			{
				SortByNotificationLabel.Visible = false;
			}

            Initialized = true;
        }

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
            // Subscribed in OnInit so that a query change rebinds the list before the page
            // renders.
            Editor.QueryChanged += OnEditorQueryChanged;
		}

		protected void OnSortByComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
		{
			SortByComboBox.FindItemByValue(string.Empty)?.Remove();
			// The direction choice is shown and enabled only while a real field, not None, is
			// selected.
			SortDirectionRadioButtonList.Enabled = SortDirectionRadioButtonList.Visible = SortByComboBox.SelectedValue != none;
            
            if (e.Value != none)
			{
				// The item text is stored, not its value, because SetDataSource and
				// TryGetSortByValue find the item again by text.
				SelectedSortBy = SortByComboBox.Text;
			}
			else
			{
				SelectedSortBy = string.Empty;
			}
        }

		protected void OnSortByComboBoxCustomValidatorServerValidate(object source, ServerValidateEventArgs args)
		{
			// Fails when the combo has no items or its selected value is empty.
			args.IsValid = !string.IsNullOrEmpty(SortByComboBox.SelectedValue) && SortByComboBox.Items.Count > 0;
		}

		protected void OnFieldsComboBoxItemDataBound(object sender, RadComboBoxItemEventArgs e)
		{
			if (e.Item.DataItem is SortQueryFieldData)
			{
				var item = (SortQueryFieldData)e.Item.DataItem;

				// Icons are set only outside aggregation mode, and the None row has a null
				// TypeKind, so it gets none; a TypeKind of String would point to String.png in
				// that folder.
				if (item.TypeKind != null && (QueryFields == null || !QueryFields.UsingAggregations))
					e.Item.ImageUrl = Page.ResolveUrl("~/Web/UI/Analytics/Resources/Images/FieldTypes/" + item.TypeKind + ".png");
			}
		}

		private void VerifySortFieldValid()
		{
			if (VisualWizardService.DataView == null)
				return;

            var orderBy = VisualWizardService.DataView?.OrderBy;
            var parameters = orderBy?.Split(' ');

			// An OrderBy of "Country DESC" is split on spaces and "Country" is compared with
			// member names without regard to case; when nothing matches, OrderBy is cleared.
			if (VisualWizardService.QueryMembers.Where(m => string.Equals(m.Name, parameters?[0], StringComparison.OrdinalIgnoreCase)).Count() == 0)
				VisualWizardService.DataView.OrderBy = null;
		}

		private void VerifySortAggregatedFieldValid()
		{
			if (VisualWizardService.DataView == null)
				return;

            var orderBy = VisualWizardService.DataView?.OrderBy?.Split(' ');
            // The first OrderBy token is an alias, and it must match a query field's Alias exactly
            // or the sort is dropped.
            if (GetSelectedField(orderBy?[0]) == null)
                VisualWizardService.DataView.OrderBy = null;
		}

		private void SetDataSource()
		{
			var datasource = GetQuerySortFields();

            // The None row is added before sorting, so it takes its place among the fields by its
            // Key.
            datasource.Add(new SortQueryFieldData { Key = "- None -", Value = none });

            SortByComboBox.ClearSelection();
            SortByComboBox.DataSource = datasource.OrderBy(m => m.Key);
			SortByComboBox.DataBind();

			// Reselects the stored pick after rebinding, since ClearSelection and DataBind drop
			// the earlier selection.
			var selectedItem = SortByComboBox.FindItemByText(SelectedSortBy, true);

			if (selectedItem != null)
			{
				SortByComboBox.SelectedIndex = selectedItem.Index;
			}
		}

		private QueryFieldsDataRow GetSelectedField(string orderBy)
		{
			if (orderBy == null)
				return null;

			var queryFields = QueryFields;
			if (queryFields == null)
				return null;

			// string.Equals here is ordinal and case-sensitive, unlike the label match in
			// SaveAggregatedMode.
			return queryFields.Where(m => string.Equals(m.Alias, orderBy))
				.FirstOrDefault();
		}

		private void TryGetSortByValue()
		{
            if (VisualWizardService.DataView?.OrderBy == null)
                return;

            RadComboBoxItem selectedFieldItem = null;
            // Index 0 is the first row in Key order, which stands as the selection when no item
            // matches OrderBy.
            SortByComboBox.SelectedIndex = 0;

            var orderBy = VisualWizardService.DataView?.OrderBy?.Split(' ');
            if (QueryFields != null)
            {
                // In aggregation mode the alias from OrderBy is mapped to its field, and the
                // field's Label is then looked up in the combo.
                var selectedField = GetSelectedField(orderBy?[0]);
				selectedFieldItem = SortByComboBox.Items.FindItemByText(selectedField?.Label, true);
                if (selectedField != null && selectedFieldItem != null)
                {
                    SortByComboBox.SelectedIndex = selectedFieldItem.Index;
                    SelectedSortBy = selectedField.Label;
                    SortDirectionRadioButtonList.SelectedValue = orderBy[1];
                }
            }
            else
            {
				selectedFieldItem = SortByComboBox.Items.FindItemByText(orderBy?[0]);
                if (selectedFieldItem != null)
                {
                    SortByComboBox.SelectedIndex = selectedFieldItem.Index;
                    SelectedSortBy = orderBy?[0];
                    SortDirectionRadioButtonList.SelectedValue = orderBy[1];
                }
			}

			// Both controls are first enabled when there is more than the None item, then the
			// direction list is narrowed to show only when a real field is selected.
			SortByComboBox.Enabled 
				= SortDirectionRadioButtonList.Enabled 
				= SortByComboBox.Items.Count > 1;

			SortDirectionRadioButtonList.Enabled
					= SortDirectionRadioButtonList.Visible = SortByComboBox.SelectedValue != none;
        }

        private void OnEditorQueryChanged(object sender, EventArgs e)
        {
            SetDataSource();

            TryGetSortByValue();

            // After a query change the selection always resets to none. Any value restored just
            // above is overridden in the combo box, and SelectedSortBy is cleared to match.
            SortByComboBox.SelectedValue = none;
            SelectedSortBy = string.Empty;
            SortDirectionRadioButtonList.Enabled = SortDirectionRadioButtonList.Visible = false;
        }
    }

	/// <summary>
	/// Row bound to the sort combo: SetDataSource orders rows by Key, Value is the item value, and
	/// TypeKind names the field-type icon.
	/// </summary>
	class SortQueryFieldData
	{
		public string Key { get; set; }
		public string Value { get; set; }
		public string TypeKind { get; set; }
	}
}
