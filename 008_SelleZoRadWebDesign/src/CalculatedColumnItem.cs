/*
 * Represents a calculated column in the column editor list, holding its data fields, expression,
 * aggregate and two format strings. LoadColumnInfo copies these from the wrapped
 * GridCalculatedColumn, and SaveColumnInfo writes them back. The item reports that it cannot be
 * turned into a template column.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class CalculatedColumnItem : ColumnItem
	{
		private string[] _dataFields;
		private string _expression;
		private GridAggregateFunction _aggregate;
		private string _dataFormatString;
		private string _footerAggregateFormatString;

		public string[] DataFields
		{
			get
			{
				return this._dataFields;
			}
			set
			{
				this._dataFields = value;
				// The default header is built from the data fields, so changing them must refresh
				// the shown text.
				this.UpdateDisplayText();
			}
		}

		public string Expression
		{
			get
			{
				return this._expression;
			}
			set
			{
				this._expression = value;
			}
		}

		public GridAggregateFunction Aggregate
		{
			get
			{
				return this._aggregate;
			}
			set
			{
				this._aggregate = value;
			}
		}

		public string DataFormatString
		{
			get
			{
				return this._dataFormatString;
			}
			set
			{
				this._dataFormatString = value;
			}
		}

		public string FooterAggregateFormatString
		{
			get
			{
				return this._footerAggregateFormatString;
			}
			set
			{
				this._footerAggregateFormatString = value;
			}
		}

		public CalculatedColumnItem(GridCalculatedColumn runtimeColumn) : base(runtimeColumn, 8)
		{
		}

		/// <summary>
		/// this method is called from the base constructor
		/// </summary>
		protected override string GetDefaultHeaderText()
		{
			// Joins the non-empty field names with commas, so {"Price", "", "Qty"} gives
			// "Price,Qty". An array holding only null or empty names yields an empty string rather
			// than "Calculated Column". During the base constructor the array is still null, so
			// the default text applies.
			if (this._dataFields != null && this._dataFields.Length != 0)
			{
				string headerText = string.Empty;
				foreach (string field in this._dataFields)
				{
					if (!string.IsNullOrEmpty(field))
					{
						if (headerText != string.Empty)
						{
							headerText = string.Format("{0},{1}", headerText, field);
						}
						else
						{
							headerText = field;
						}
					}
				}
				return headerText;
			}
			else
			{
				return "Calculated Column";
			}
		}

		public override bool CanBeTempletized
		{
			get
			{
				// Calculated columns are excluded from conversion to template columns.
				return false;
			}
		}

		public override void LoadColumnInfo()
		{
			base.LoadColumnInfo();
			GridCalculatedColumn runtimeCalculatedColumn = (GridCalculatedColumn) (RuntimeColumn);
			this._dataFields = runtimeCalculatedColumn.DataFields;
			this._expression = runtimeCalculatedColumn.Expression;
			this._aggregate = runtimeCalculatedColumn.Aggregate;
			this._dataFormatString = runtimeCalculatedColumn.DataFormatString;
			this._footerAggregateFormatString = runtimeCalculatedColumn.FooterAggregateFormatString;
			this.UpdateDisplayText();
		}

		public override void SaveColumnInfo()
		{
			base.SaveColumnInfo();
			GridCalculatedColumn runtimeCalculatedColumn = (GridCalculatedColumn) (RuntimeColumn);
			runtimeCalculatedColumn.DataFields = this._dataFields;
			runtimeCalculatedColumn.Expression = this._expression;
			runtimeCalculatedColumn.Aggregate = this._aggregate;
			runtimeCalculatedColumn.DataFormatString = this._dataFormatString;
			runtimeCalculatedColumn.FooterAggregateFormatString = this._footerAggregateFormatString;
		}
	}
}
