/*
 * Shows form field values for form activities. PopulateData normalizes "FormData" and delegates to
 * FormDataViewExpressionTreeDesigner, which lists the form's database fields and its subforms.
 * "FormData" is removed from the metadata list, in addition to the "Data" member the base already
 * removes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms;
using System.Reflection;
using SelleZo.Sequence.Data;

using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Expressions
{
    public class FormActivityExpressionTreeDesigner : DataBoundActivityExpressionTreeDesigner
    {
        protected override void PopulateData(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            NormalizeProperty("FormData", expression, tree);

            var formDataDesigner = new FormDataViewExpressionTreeDesigner();
            formDataDesigner.Populate(parent, tree, expression, info, parentExpression);
        }

        protected override IEnumerable<MemberInfo> EnumerateMetadataProperties(ActivityView view)
        {
            return base.EnumerateMetadataProperties(view).Where(m => m.Name != "FormData");
        }
    }
}
