/*
 * Expression view of a data-bound activity that exposes the activity's instance data as a
 * DbTableDataView, which is the default member "Data".
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions.Compilation;
using System.ComponentModel;
using System.Data;

namespace SelleZo.Sequence.Activities
{
  [Designer("SelleZo.Sequence.Design.Expressions.DataBoundActivityExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
  [ExpressionDefaultMember("Data")]
  public class DataBoundActivityView : ActivityView
  {
    private DbTableDataView data;

    public DataBoundActivityView(DataBoundActivity activity)
      : base(activity)
    {
    }

    /// <summary>
    /// Built lazily and only when the owner is a data owner; for any other owner this returns null.
    /// It looks first in the item store under "Data", then wraps the owner's DataTable default
    /// view, or a null view when there is no table, and stores the result so later reads reuse it.
    /// </summary>
    [DataBoundActivityViewExpressionNormalizer]
    public virtual DbTableDataView Data
    {
      get
      {
        if (this.Owner.IsDataOwner && this.data == null)
        {
          this.data = this.GetItem<DbTableDataView>("Data");
          if (this.data == null)
          {
            DataTable data = this.Owner.Data;
            if (data != null)
              this.data = new DbTableDataView(data.DefaultView);
            else
              this.data = new DbTableDataView((DataView) null);
            this.SetItem("Data", this.data);
          }
        }
        return this.data;
      }
    }
  }
}
