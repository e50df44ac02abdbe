/*
 * Builds the read-only cell for one entity property. Non-association Boolean properties get a
 * disabled CheckBox, and everything else gets a Label. Each control is filled from the bound row
 * when the cell data-binds. Both handlers accept a naming container that is either an
 * IDataItemContainer or a GridDataItem, and they leave the control unset when the data item is not
 * an IDataRow.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Linq;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.Studio.Controls
{
	public class EntityQueryItemTemplate : ITemplate
	{
		private readonly EntityProperty property;

		public EntityQueryItemTemplate(EntityProperty property)
		{
			this.property = property;
		}

		public void InstantiateIn(Control container)
		{
			if (this.property.IsAssociation == false &&
				this.property.TypeKind == EntityTypeKind.Boolean)
			{
				var chk = new CheckBox();
				chk.ID = "chk" + this.property.Name;
				chk.DataBinding += this.chk_DataBinding;
				// Disabled so the box shows the value without letting it be changed in this view.
				chk.Enabled = false;
				container.Controls.Add(chk);
			}
			else
			{
				var lbl = new Label();
				lbl.ID = "lbl" + this.property.Name;
				lbl.DataBinding += this.lbl_DataBinding;
				container.Controls.Add(lbl);
			}
		}

		private void lbl_DataBinding(object sender, EventArgs e)
		{
			var lbl = (Label)sender;
			IDataRow row = null;

			// IDataItemContainer is tested first; GridDataItem is only tried when the container is
			// not one.
			if(lbl.NamingContainer is IDataItemContainer)
			{
				var dic = (IDataItemContainer)lbl.NamingContainer;
				row = dic.DataItem as IDataRow;
			}
			else if (lbl.NamingContainer is GridDataItem)
			{
				var dic = (GridDataItem)lbl.NamingContainer;
				row = dic.DataItem as IDataRow;
			}

			if (row != null)
			{
				if (this.property.IsAssociation)
				{
					// For an association, the field holds the related row. A null related row
					// leaves the label empty.
					row = row.Field<IDataRow>(this.property.Name);
					if (row != null)
					{
						var val = (this.property.Association.RelatedDisplayMember == null) ?
							row.Field(this.property.Association.RelatedQuery.ElementType.DisplayMember.Name) :
							row.Field(this.property.Association.RelatedDisplayMember.Name);
						lbl.Text = val == null ? string.Empty : HttpUtility.HtmlEncode(val.ToString());
					}
				}
				else
				{
					// DateTime values use the DateTimeFormat pattern and Date values the
					// DateFormat pattern. Every other value is HTML-encoded before it becomes
					// label text.
					if (this.property.TypeKind == EntityTypeKind.DateTime)
					{
						var val = row.Field(this.property.Name);
						lbl.Text = (val == null) ? string.Empty : ((DateTime)val).ToString(GlobalizationInfo.Current.DateTimeFormat);
					}
					else if (this.property.TypeKind == EntityTypeKind.Date)
					{
						var val = row.Field(this.property.Name);
						lbl.Text = (val == null) ? string.Empty : ((DateTime)val).ToString(GlobalizationInfo.Current.DateFormat);
					}
                    else
                    {
                        var val = row.Field(this.property.Name);
                        lbl.Text = (val == null) ? string.Empty : HttpUtility.HtmlEncode(val.ToString());
                    }
				}
			}
		}


		private void chk_DataBinding(object sender, EventArgs e)
		{
			var chk = (CheckBox)sender;
			IDataRow row = null;

			if (chk.NamingContainer is IDataItemContainer)
			{
				var dic = (IDataItemContainer)chk.NamingContainer;
				row = dic.DataItem as IDataRow;
			}
			else if (chk.NamingContainer is GridDataItem)
			{
				var dic = (GridDataItem)chk.NamingContainer;
				row = dic.DataItem as IDataRow;
			}

			if (row != null)
			{
				var val = row.Field<bool>(this.property.Name);
				chk.Checked = val;
			}
		}
	}
}
