/*
 * Generic base for the designer views that edit a visual's translator of type T. All views share
 * state through Editor.State, which is the hosting page cast to IVisualDefinitionEditor, under
 * fixed keys for translator fields, query field rows and an initialized flag, so views on the same
 * page see the same objects. It also provides helpers to select combo box values, with placeholder
 * items for invalid or count fields, to find query field rows from grid rows, and to save or
 * reload the data view's select and group-by settings.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.DataStreams.Design.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI;

#endregion

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
	public abstract class VisualTranslatorDesignerView<T> : ComponentDesignerView<T> where T : VisualTranslator
	{
		#region IVisualTranslatorDesignerView helpers
		/// <summary>
		/// Uses the translator designer host of an enclosing VisualDataSource when there is one,
		/// otherwise the Translator of the visual being designed. Either result is cast to T.
		/// </summary>
		protected internal T Translator
		{
			get
			{
				if (VisualTranslatorDesignerHost == null)
					return (T)((Visual)this.Host.Designer.Component).Translator;
				return (T)VisualTranslatorDesignerHost.Designer.Component;
			}
		}

		/// <summary>
		/// False when no query is selected.
		/// </summary>
		protected internal bool DataSourceIsParameterizable
		{
			get
			{
				return Helper.GetSelectedQuery(Editor.SelectedQueryName)?.IsParameterizable ?? false;
			}
		}

		protected internal IComponentDesignerHost VisualTranslatorDesignerHost
		{
			get
			{
				return (this.NamingContainer as VisualDataSource)?.VisualTranslatorDesignerHost;
			}
		}

		protected internal IVisualDefinitionWizardService Helper
		{ get { return (IVisualDefinitionWizardService)Host.GetService(typeof(IVisualDefinitionWizardService)); } }
		#endregion

		#region IVisualTranslatorDesignerView implementation

		/// <summary>
		/// The hosting page must implement IVisualDefinitionEditor, or every state-backed member
		/// here throws on the cast.
		/// </summary>
		internal IVisualDefinitionEditor Editor
		{
			get
			{
				return (IVisualDefinitionEditor)Page;
			}
		}

		/// <summary>
		/// Created lazily on first read. Because the getter uses "as", a stored value that is not a
		/// Dictionary&lt;string, object&gt; reads back as null.
		/// </summary>
		protected IDictionary<string, object> TranslatorFields
		{
			get
			{
				if (Editor.State["TranslatorFields"] == null)
				{
					Editor.State["TranslatorFields"] = new Dictionary<string, object>();
				}
				return Editor.State["TranslatorFields"] as Dictionary<string, object>;
			}
			set
			{
				Editor.State["TranslatorFields"] = value;
			}
		}

		protected QueryFieldsData QueryFields
		{
			get
			{
				if (Editor.State["QueryFieldsDataTable"] == null)
				{
					Editor.State["QueryFieldsDataTable"] = new QueryFieldsData();
				}
				return (QueryFieldsData)Editor.State["QueryFieldsDataTable"];
			}
		}

		/// <summary>
		/// Reads as false until a view sets it, and is shared by every view on the page.
		/// </summary>
		protected bool Initialized
		{
			get
			{
				if (Editor.State["TranslatorInitialized"] == null)
				{
					Editor.State["TranslatorInitialized"] = false;
				}
				return (bool)Editor.State["TranslatorInitialized"];
			}
			set
			{
				Editor.State["TranslatorInitialized"] = value;
			}
		}

		/// <summary>
		/// Without aggregations, both Select and GroupBy are cleared. With them, GroupBy takes the
		/// single valid grouping row's name, or null if there is none, and more than one such row
		/// makes SingleOrDefault throw.
		/// </summary>
		protected void SaveDataViewQuerySelect(bool saveAsAggregations)
		{
			if (((Visual)this.Host.Designer.Component).DataViewReference == null) { return; }
			EntityModelDataView dataView = (EntityModelDataView)(((Visual)this.Host.Designer.Component).DataViewReference.DataView);
			dataView.Select = (saveAsAggregations) ? QueryFields.GetSelectExpression() : null;
			dataView.GroupBy = saveAsAggregations ? QueryFields.Where(m => m.Grouping == true && m.Valid).SingleOrDefault()?.Name : null;
		}

		protected bool SetComboBoxSelectedValue(RadComboBox combobox, string value)
		{
			return SetComboBoxSelectedValue(combobox, value, value);
			
		}

		/// <summary>
		/// An empty value returns true with no change. A match is selected, and "*" inserts a
		/// disabled count item and counts as valid. Anything else, for example "Amount" not in the
		/// list, inserts and selects "?Amount?" at index 0 and returns false.
		/// </summary>
		protected bool SetComboBoxSelectedValue(RadComboBox combobox, string text, string value)
		{
			bool isValid = true;
			if (string.IsNullOrEmpty(value)) { return true; }
			int i = combobox.FindItemIndexByValue(value, true);
			if (i != -1)
			{
				combobox.SelectedIndex = i;
			}
			else if (value == "*")
			{
				SetCountField(combobox);
			}
			else
			{
				SetInvalidField(combobox, text, value);
				isValid = false;
			}
			return isValid;
		}

		/// <summary>
		/// The control must sit directly in a GridViewRow whose hidden DataRowId holds the row's
		/// integer Id, or the cast or int.Parse throws.
		/// </summary>
		protected QueryFieldsDataRow GetDataRowByRowControl(Control control)
		{
			var gridrow = (GridViewRow)control.NamingContainer;
			var datasetsHidden = gridrow.FindControl<HiddenField>("DataRowId");
			return QueryFields.Where(m => m.Id == int.Parse(datasetsHidden.Value)).SingleOrDefault();
		}

		protected QueryFieldsDataRow GetDataRowByGridRow(GridViewRow datasetsGridRow)
		{
			var datasetsHidden = datasetsGridRow.FindControl<HiddenField>("DataRowId");
			return QueryFields.Where(m => m.Id == int.Parse(datasetsHidden.Value)).SingleOrDefault();
		}

		/// <summary>
		/// Blank text inserts nothing, though the caller above still reports the value as invalid.
		/// </summary>
		protected void SetInvalidField(RadComboBox combobox, string text, string value)
		{
			if (!string.IsNullOrWhiteSpace(text))
			{
				var item = new RadComboBoxItem($"?{text}?", value);
				item.ImageUrl = this.Page.ResolveUrl("~/Web/UI/Analytics/Resources/Images/FieldTypes/InvalidField.png");
				combobox.Items.Insert(0, item);
				combobox.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// The "*" item has an empty value, and disabling the box keeps the user from changing it.
		/// </summary>
		protected void SetCountField(RadComboBox combobox)
		{
			var item = new RadComboBoxItem("*", string.Empty);
			combobox.Items.Insert(0, item);
			combobox.SelectedIndex = 0;
			combobox.Enabled = false;
		}	

		protected TranslatorCategoryProperty GetTranslatorCategoryProperty(QueryFieldsDataRow datarow)
		{
			return new TranslatorCategoryProperty { CategoryProperty = datarow.Alias };
		}
		/// <summary>
		/// The row's alias serves as both the value property and the series name.
		/// </summary>
		protected TranslatorDatasetProperty GetTranslatorDatasetProperty(QueryFieldsDataRow datarow)
		{
			return new TranslatorDatasetProperty { ValueProperty=datarow.Alias, SeriesName= datarow.Alias , RenderAs = datarow.Render };
		}
		/// <summary>
		/// True only when the data view's saved query is parameterizable. Any missing link in the
		/// chain gives false.
		/// </summary>
		protected bool GetIsPersistedQueryService()
		{
			var dataView = (EntityModelDataView)((Visual)this.Host.Designer.Component)?.DataViewReference?.DataView;
			var queryname = dataView?.QueryName;
			var persistedquery = Helper.GetSelectedQuery(queryname);
			return persistedquery?.IsParameterizable ?? false;
		}
		/// <summary>
		/// The query is judged aggregated by a non-empty Select alone, which matches
		/// SaveDataViewQuerySelect writing Select only when aggregations are saved.
		/// </summary>
		protected bool GetIsPersistedQueryAggregated()
		{
			var dataView = (EntityModelDataView)((Visual)this.Host.Designer.Component)?.DataViewReference?.DataView;
			var queryname = dataView?.QueryName;
			var persistedquery = Helper.GetSelectedQuery(queryname);
			return (!string.IsNullOrEmpty(dataView?.Select));
		}
		protected void LoadPersistedAggregatedDatasets()
		{
			if (!QueryFields.UsingAggregations) { return; }
			var dataView = (EntityModelDataView)((Visual)this.Host.Designer.Component)?.DataViewReference?.DataView;
			var queryname = dataView?.QueryName;
			var persistedquery = Helper.GetSelectedQuery(queryname);
			QueryFields.MergeAggregateFieldsData(dataView, persistedquery);
		}
		/// <summary>
		/// Merges the saved GroupBy back in as a grouping row, whose name may be null when no
		/// group-by was saved.
		/// </summary>
		protected void LoadPersistedAggregationCategory()
		{
			var dataView = (EntityModelDataView)((Visual)this.Host.Designer.Component)?.DataViewReference?.DataView;
			QueryFields.MergeQueryFieldsDataRow(new QueryFieldsDataRow { Name = dataView?.GroupBy, Grouping = true });
		}

		#endregion
	}
}
