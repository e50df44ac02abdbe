/*
 * Extends the data-bound view with a Method member that rebuilds a dynamic method call from the
 * request and response text stored in the activity's data.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Expressions.Compilation;
using System.ComponentModel;
using System.Data;

namespace SelleZo.Sequence.Activities
{
  [Designer("SelleZo.Sequence.Design.Expressions.DynamicMethodActivityExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
  [ExpressionDefaultMember("Method")]
  public class DynamicMethodActivityView : DataBoundActivityView
  {
    private IDynamicMethodActivity activity;
    private MethodView method;

    /// <summary>
    /// The activity must also be a DataBoundActivity, or the cast in the base call throws.
    /// </summary>
    public DynamicMethodActivityView(IDynamicMethodActivity activity)
      : base((DataBoundActivity) activity)
    {
      this.activity = activity;
    }

    [DynamicMethodActivityViewExpressionNormalizer]
    public MethodView Method
    {
      get
      {
        this.EnsureMethod();
        return this.method;
      }
    }

    /// <summary>
    /// Resolves Method in three steps: the cached field, the item store under "Method", then the
    /// newest data row. With three rows, index 2 is used. Values of fldRequest and fldResponse that
    /// are not strings become null. When there is no data or there are no rows, nothing is cached
    /// and the next read tries again.
    /// </summary>
    private void EnsureMethod()
    {
      if (this.method != null)
        return;
      this.method = this.GetItem<MethodView>(nameof (Method));
      if (this.method != null)
        return;
      DbTableDataView data = this.Data;
      if (data == null || data.Count <= 0)
        return;
      DataRowView dataRowView = data[data.Count - 1];
      MethodInstance instance = this.activity.Method.CreateInstance(dataRowView["fldRequest"] as string, dataRowView["fldResponse"] as string, new object[1]
      {
        this.Owner
      });
      this.method = new MethodView(instance);
      this.SetItem(nameof (Method), this.method);
    }
  }
}
