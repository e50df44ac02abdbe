/*
 * User control with three sort selectors (sort-by, then-by, then-by) that acts as the view for an
 * EntityDataSourceConfigureOrderBy presenter. The presenter registers itself through Register and
 * then drives the selectors by clause number. Field and direction changes from the selectors are
 * passed back to it with the same number. Register must run before any selector event fires, since
 * the handlers call the registered presenter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.UI.Design;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
	public partial class OrderByEditor : System.Web.UI.UserControl, IEntityDataSourceConfigureOrderByView
	{
		#region Private Properties

		/// <summary>
		/// Builds a new array on each access; the position of each selector is its clause number: 0
		/// for sort-by, 1 and 2 for the then-by clauses.
		/// </summary>
		private OrderByExpression[] OrderByExpressions
		{
			get
			{
				return new OrderByExpression[] { this.SortBySelector, this.ThenByFirstSelector, this.ThenBySecondSelector };
			}
		}

		#endregion

		#region Overridable Methods

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Subscribed here so that every selector reports changes to this control's handlers.
			foreach (OrderByExpression ctrl in this.OrderByExpressions)
			{
				ctrl.FieldChanged += new EventHandler<EventArgs>(OnOrderByExpressionFieldChanged);
				ctrl.DirectionChanged += new EventHandler<EventArgs>(OnOrderByExpressionDirectionChanged);
			}
		}

		#endregion

		#region Member Methods

		private void OnOrderByExpressionFieldChanged(object sender, EventArgs e)
		{
			OrderByExpression orderByctrl = sender as OrderByExpression;
			// Maps the sending selector to its clause number, for example 1 for
			// ThenByFirstSelector.
			int index = this.OrderByExpressions.ToList().IndexOf(orderByctrl);
			this.configure.SelectOrderByField(index, new EntityDataSourceConfigureOrderBy.EntityDataSourceFieldSchema(orderByctrl.SelectedItem));
		}

		private void OnOrderByExpressionDirectionChanged(object sender, EventArgs e)
		{
			OrderByExpression orderByctrl = sender as OrderByExpression;
			int index = this.OrderByExpressions.ToList().IndexOf(orderByctrl);
			this.configure.SelectOrderByDirection(index, orderByctrl.IsAsc);
		}

		#endregion

		#region IEntityDataSourceConfigureOrderByView

		void IEntityDataSourceConfigureOrderByView.SetOrderByDirectionEnabled(int clauseNumber, bool enabled)
		{
			this.OrderByExpressions[clauseNumber].DirectionEnabled = enabled;
		}

		void IEntityDataSourceConfigureOrderByView.SetOrderByFieldEnabled(int clauseNumber, bool enabled)
		{
			this.OrderByExpressions[clauseNumber].Enabled = enabled;
			// A disabled clause also loses its direction and is reset to "None", so no stale field
			// stays selected.
			if (!enabled)
			{
				this.OrderByExpressions[clauseNumber].DirectionEnabled = false;
				this.OrderByExpressions[clauseNumber].SelectedItem = "None";
			}
		}

		void IEntityDataSourceConfigureOrderByView.SetOrderByFields(IList<IEntityDataSourceFieldSchema> fields)
		{
			// Every selector receives the same full field list, replacing whatever it held before.
			for (int i = 0; i < this.OrderByExpressions.Length; i++)
			{
				this.OrderByExpressions[i].AvailableFields.Clear();
				this.OrderByExpressions[i].AvailableFields.AddRange(fields.Select(f => f.Name));
			}
		}

		void IEntityDataSourceConfigureOrderByView.SetPreview(string preview)
		{
			this.OrderByExpressionTextBox.Text = preview;
		}

		void IEntityDataSourceConfigureOrderByView.SetSelectedOrderByField(int clauseNumber, IEntityDataSourceFieldSchema field, bool isAsc)
		{
			// A null field shows as "None", the same value used for disabled clauses.
			this.OrderByExpressions[clauseNumber].SelectedItem = field != null ? field.Name : "None";
			this.OrderByExpressions[clauseNumber].IsAsc = isAsc;
		}

		void IEntityDataSourceConfigureOrderByView.Register(EntityDataSourceConfigureOrderBy configureOrderBy)
		{
			this.configure = configureOrderBy;
		}

		#endregion

	    private EntityDataSourceConfigureOrderBy configure;
	}
}
