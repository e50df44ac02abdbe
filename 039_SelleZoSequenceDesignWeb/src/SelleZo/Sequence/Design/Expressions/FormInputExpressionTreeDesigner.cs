/*
 * Shows values submitted by the client form at runtime. Nodes are added only when three things
 * hold: the runtime's current activity instance exists, it is a FormActivity, and a runtime form
 * is present. The parent node is then relabelled and filled with that form's database fields, with
 * subforms left out.
 */
using System.Linq.Expressions;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Design.Expressions
{
    public class FormInputExpressionTreeDesigner : IExpressionTreeDesigner
    {
        #region IExpressionTreeDesigner Members

        public void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            if (tree.Runtime.ActivityInstance != null && tree.Runtime.ActivityInstance.Activity is FormActivity)
            {
                FormActivity formActivity = (FormActivity)tree.Runtime.ActivityInstance.Activity;

                if (tree.Runtime.Form != null)
                {
                    // The label reflects whether the form has multiple rows or a single set of
                    // values.
                    parent.Text = tree.Runtime.Form.IsMultiple ? "(client row values)" : "(client form values)";

                    var designer = new FormDataViewExpressionTreeDesigner();
                    designer.Populate(parent, tree, expression, tree.Runtime.Form, formActivity, parentExpression, false);
                }
            }
        }

        #endregion
    }
}
