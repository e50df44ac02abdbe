/*
 * Palette entry for bound columns that works in one of three modes. "(All Fields)" creates one
 * column per field, a named field creates a single column, and a null name gives a generic "Bound
 * Column". CreateColumn handles the single cases, and CreateColumns handles the all-fields case.
 */
using System.ComponentModel;
using SelleZo.Rad.Web.UI;
using System.Collections;

namespace SelleZo.Rad.Web.Design
{
	internal class DataFieldNode : AvailableColumnNode
	{
		private bool allFields;
		protected string fieldName;
		private bool genericBoundColumn;

		public DataFieldNode() : base("(All Fields)", 2)
		{
			this.fieldName = null;
			this.allFields = true;
		}

		public DataFieldNode(string fieldName) : base(fieldName, 1)
		{
			this.fieldName = fieldName;
			if (fieldName == null)
			{
				this.genericBoundColumn = true;
				Text = "Bound Column";
			}
		}

		public override ColumnItem CreateColumn()
		{
			GridBoundColumn boundColumn = new GridBoundColumn();
			// A generic node leaves the header text, data field and sort expression unset.
			if (!this.genericBoundColumn)
			{
				boundColumn.HeaderText = this.fieldName;
				boundColumn.DataField = this.fieldName;
				boundColumn.SortExpression = this.fieldName;
			}
			BoundColumnItem boundColumnItem = new BoundColumnItem(boundColumn);
			boundColumnItem.LoadColumnInfo();
			return boundColumnItem;
		}

		public override ColumnItem[] CreateColumns(PropertyDescriptorCollection fields)
		{
			ArrayList columns = new ArrayList();
			IEnumerator fieldEnumerator = fields.GetEnumerator();
			while (fieldEnumerator.MoveNext())
			{
				PropertyDescriptor field = (PropertyDescriptor) fieldEnumerator.Current;
				// Only fields whose type IsBindableType accepts become columns, so the result can
				// be empty; unlike CreateColumn, this sets no SortExpression.
				if (GridBaseDataList.IsBindableType(field.PropertyType))
				{
					GridBoundColumn genericColumn = new GridBoundColumn();
					genericColumn.HeaderText = field.Name;
					genericColumn.DataField = field.Name;
					ColumnItem columnItem = new BoundColumnItem(genericColumn);
					columnItem.LoadColumnInfo();
					columns.Add(columnItem);
				}
			}
			return (ColumnItem[]) columns.ToArray(typeof (ColumnItem));
		}

		public override bool CreatesMultipleColumns
		{
			get
			{
				return this.allFields;
			}
		}
	}
}
