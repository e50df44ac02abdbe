/*
 * Lists a form's fields as tree nodes. The public Populate resolves both the activity and the form
 * from the scope, then calls the internal overload with subforms enabled. Other designers call
 * that overload directly with a form they already hold. Database field names from all input fields
 * are merged case-insensitively and sorted, then emitted as field nodes, and subform nodes follow,
 * sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Design.Expressions
{
    public class FormDataViewExpressionTreeDesigner : IExpressionTreeDesigner
    {
        public void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, SqExpressionInfo info, string parentExpression)
        {
            Activity activity = tree.ParseContext.Scope.Find(expression, typeof(Activity)) as Activity;
            Form form = tree.ParseContext.Scope.Find(expression, typeof(Form)) as Form;

            Populate(parent, tree, expression, form, activity, parentExpression, true);
        }

        internal void Populate(IExpressionTreeNode parent, IExpressionTreeView tree, Expression expression, Form form, Activity activity, string parentExpression, bool populateSubforms)
        {
            if (form != null)
            {
                // Keys are compared ignoring case with the current culture, so "Name" and "name"
                // collapse into one entry. When that happens, the input field seen later
                // overwrites the earlier one. Enumeration follows key order.
                var dbFieldNames = new SortedDictionary<string, FormField>(StringComparer.CurrentCultureIgnoreCase);
                var inputFields = form.Fields.OfType<InputField>();

                foreach(InputField field in inputFields)
                {
                    // Every InputField is treated as an IDbDataFieldProvider, and one field can
                    // supply several database field names.
                    var dbFields = ((IDbDataFieldProvider)field).GetFields();
                    foreach (IDbDataField dbField in dbFields)
                    {
                        dbFieldNames[dbField.DbFieldName] = field;
                    }
                }

                foreach (var dbField in dbFieldNames)
                {
                    string dbFieldName = dbField.Key;

                    IExpressionTreeNode fieldNode = tree.Factory.CreateFormFieldNode(activity, dbField.Value, dbFieldName, parentExpression);
                    fieldNode.Text = dbFieldName;
                    // For multiple-row forms with safe strings enabled, field Amount becomes
                    // P.Select("Amount").Last(). Otherwise it becomes P["Amount"].
                    if (form.IsMultiple && tree.Settings.UseSafeExpressionString)
                    {
                        fieldNode.Expression = parentExpression + ".Select(\"" + FixName(dbFieldName) + "\").Last()";
                    }
                    else
                    {
                        fieldNode.Expression = parentExpression + "[\"" + FixName(dbFieldName) + "\"]";
                    }

                    parent.AddChildNode(fieldNode);
                }

                if (populateSubforms)
                {
                    foreach (var subform in form.Fields.OfType<SubformField>().OrderBy(f => f.Name))
                    {
                        // Subform nodes get an empty database field name; their expression is
                        // P.Subform("Name").
                        IExpressionTreeNode fieldNode = tree.Factory.CreateFormFieldNode(activity, subform, string.Empty, parentExpression);
                        fieldNode.Text = subform.Name;
                        fieldNode.Expression = parentExpression + ".Subform(\"" + FixName(subform.Name) + "\")";
                        parent.AddChildNode(fieldNode);
                    }
                }
            }
        }

        private string FixName(string columnName)
        {
            return columnName.Replace("\"", "\"\"");
        }
    }
}
