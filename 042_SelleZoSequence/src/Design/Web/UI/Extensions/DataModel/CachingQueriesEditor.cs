/*
 * Lists each non-column query of the design-time entity model in a grid where its cache policy can
 * be edited, and writes the edits back into the model builder. The factory and builder come from
 * the hosting page through IDataModel. On first use, each query's settings are copied into a
 * serializable snapshot, sorted by display name and cached in view state. On the first render they
 * are bound to the grid. Save, called by the hosting page, reads each grid row back into its
 * snapshot by position, then copies each snapshot onto the builder query with the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Emit;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    public class CachingQueriesEditor : ComponentDesignerView<SelleZo.Sequence.Data.EntityDataModel>
	{
		protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary ControlValidationSummary;
		protected RadGrid CachingGrid;

		#region Fields
		/// <summary>
		/// Serializable so the list can live in view state between postbacks. Being a copy, its
		/// edits reach the builder only through Save.
		/// </summary>
		[Serializable]
		private class EntityQueryItem
		{
			/// <summary>
			/// Backing value, used only for queries that are not parameterizable.
			/// </summary>
			private bool varyByParameters;
			public EntityQueryItem(EntityQueryBuilder query)
			{
				Name = query.Name;
				DisplayName = query.DisplayName;
				TypeKind = query.TypeKind;
				IsParameterizable = query.IsParameterizable;				
				ExpirationMode = query.CachePolicy.ExpirationMode;
				Duration = query.CachePolicy.Duration;
				VaryByParameters = query.CachePolicy.VaryByParameters;
				Enabled = query.CachePolicy.Enabled;
			}
			
			public string Name { get; private set; }
			public string DisplayName { get; private set; }
			public EntityQueryTypeKind TypeKind { get; private set; }
			public bool Enabled { get; set; }
			public EntityQueryCacheExpirationMode ExpirationMode { get; set; }
			public int Duration { get; set; }
			/// <summary>
			/// Parameterizable queries always vary by parameters: the getter returns true and the
			/// setter ignores the value. For example, a parameterizable query set to false still
			/// reads true and is saved as true.
			/// </summary>
			public bool VaryByParameters 
			{
				get
				{
					if (IsParameterizable)
					{
						return true;
					}
					return varyByParameters;
				}
				set
				{
					if (!IsParameterizable)
					{
						varyByParameters = value;
					}
				}
			}
			public bool IsParameterizable { get; private set; }
		}
		#endregion

		#region Properties

		private SelleZo.Sequence.Data.Modeling.Design.DesigntimeEntityModelFactory EntityModelFactory
		{
			get { return Model.EntityModelFactory; }
		}

		private EntityModelBuilder Builder
		{
			get
			{
				var factory = EntityModelFactory;
				// Null when the page has no factory, which the base page leaves null while no data
				// model is set.
				return factory != null ? factory.Builder : null;
			}
		}

		private IDataModel Model
		{
			get { return Page as IDataModel; }
		}

		private List<EntityQueryItem> Queries
		{
			get
			{
				// Once cached, later reads return the stored snapshots with the user's saved edits
				// rather than reading the builder again. Column-kind queries are left out, so they
				// get no grid row.
				var queries = ViewState.Get<List<EntityQueryItem>>("Queries");
				if (queries == null)
				{
					if (Builder != null)
					{
						queries = Builder.Container.Queries
							.Where(q => q.TypeKind != EntityQueryTypeKind.Column)
							.Select(q => new EntityQueryItem(q))
							.OrderBy(a => a.DisplayName)
							.ToList();
					}
					ViewState.Set("Queries", queries);
				}
				return queries;
			}
		}

		#endregion 

		public override void SaveTo(SelleZo.Sequence.Data.EntityDataModel component) { }

		#region Methods
		internal void Save()
		{
			if (Builder == null)
			{
				return;
			}

			// Grid values must reach the snapshots first, or the builder would receive the values
			// from the last binding.
			SaveCachingState();
			// Add the users selections to the builder
			foreach (var query in Builder.Container.Queries)
			{
				// Matched by name. A builder query with no snapshot, such as a column query, keeps
				// its policy unchanged.
				var cItem = Queries.FirstOrDefault(q => q.Name == query.Name);
				if (cItem == null)
				{
					continue;
				}
				query.CachePolicy.Enabled = cItem.Enabled;
				query.CachePolicy.ExpirationMode = cItem.ExpirationMode;
				query.CachePolicy.VaryByParameters = cItem.VaryByParameters;
				query.CachePolicy.Duration = cItem.Duration;
			}
		}
		#endregion 

		#region Handlers

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Binding only once keeps the rows' posted values on postbacks instead of rebinding
			// over the user's input.
			if (!Initialized)
			{
				CachingGrid.DataSource = Queries;
				CachingGrid.DataBind();
				Initialized = true;
			}
		}

		protected void OnCachingGridItemDataBound(object sender, GridItemEventArgs e)
		{
			// Header, footer and other non-data rows are not GridDataItem, so they are skipped.
			var item = e.Item as GridDataItem;
			if (item == null)
			{
				return;
			}
			var entity = (EntityQueryItem)e.Item.DataItem;
			if (entity == null)
			{
				return;
			}

			var enableCacheCheckBox = item.FindControl<CheckBox>("Enable");
			var queryNameLabel = item.FindControl<Label>("QueryName");
			var cacheExpirationTypeDropDownList = item.FindControl<DropDownList>("ExpirationMode");
			var cacheDurationTextBox = item.FindControl<RadNumericTextBox>("Duration");
			var varyByParametersCheckBox = item.FindControl<CheckBox>("Parameterizable");
			var durationValidator = item.FindControl<RequiredFieldValidator>("DurationValidator");

			enableCacheCheckBox.Checked = entity.Enabled;

			// The display name goes into the message so the validation summary shows which row
			// lacks an interval.
			durationValidator.ErrorMessage = string.Format("\"{0}\" Please fill in Interval.", entity.DisplayName);

			queryNameLabel.Text = queryNameLabel.ToolTip = entity.DisplayName;
			// The drop-down values are the enum member names, which SaveCachingState parses back
			// with Enum.Parse.
			cacheExpirationTypeDropDownList.TrySetSelectedValue(entity.ExpirationMode.ToString());
			cacheDurationTextBox.Text = entity.Duration.ToString();

			// The box is hidden because the value is forced true. SaveCachingState still reads its
			// Checked state, but the item's setter ignores it.
			if (entity.IsParameterizable)
			{
				varyByParametersCheckBox.Visible = false;
			}
			else
			{
				varyByParametersCheckBox.Checked = entity.VaryByParameters;
			}
		}

		private void SaveCachingState()
		{
			var entities = Queries;
			// Rows are paired with snapshots by index. This relies on the grid having been bound
			// from this same list in the same order, and on having no more rows than the list has
			// items.
			var items = CachingGrid.Items.OfType<GridDataItem>().ToList();
			
			for (int i = 0; i < items.Count; i++)
			{
				var dataItem = items[i];
				var entity = entities[i];

				var item = dataItem as GridDataItem;
				if (item == null)
				{
					continue;
				}

				var enableCacheCheckBox = item.FindControl<CheckBox>("Enable");
				var cacheExpirationTypeDropDownList = item.FindControl<DropDownList>("ExpirationMode");
				var cacheDurationTextBox = item.FindControl<RadNumericTextBox>("Duration");
				var varyByParametersCheckBox = item.FindControl<CheckBox>("Parameterizable");

				entity.ExpirationMode = (EntityQueryCacheExpirationMode)Enum.Parse(typeof(EntityQueryCacheExpirationMode), cacheExpirationTypeDropDownList.SelectedValue);

				int duration;
				// Text that is not an integer, such as an empty box, leaves duration at 0.
				int.TryParse(cacheDurationTextBox.Text, out duration);
				entity.Duration = duration;
				entity.Enabled = enableCacheCheckBox.Checked;
				entity.VaryByParameters = varyByParametersCheckBox.Checked;
			}

		}
		#endregion
	}
}
