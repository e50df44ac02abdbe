/*
 * Works out what a LINQ expression refers to and records it in an SqExpressionInfo: its return
 * type, and the activity, data model or table data source, form, subform field and column it ends
 * on. VisitInternal walks one chain of nodes from the outermost node inward and collects them.
 * Visit then replays the member accesses and method calls innermost-first, so each step can build
 * on the context the earlier ones left in info. A Subform call needs the form set by an activity
 * call, and column lookups need a data source. An optional helper, loaded by reflection, handles
 * entity expressions that no other branch matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Expressions.Compilation
{
    [Obsolete]
    internal sealed class SqExpressionVisitor
    {
        /// <summary>
        /// Type.GetType without throwOnError returns null when the type cannot be found, and the
        /// "as" cast yields null for an instance lacking the interface. Either way entityHelper
        /// stays null and both entity branches are skipped.
        /// </summary>
        static SqExpressionVisitor()
        {
            Type type = Type.GetType("SelleZo.Sequence.Expressions.Compilation.EntityExpressionHelper, SelleZo.Sequence.Extensions, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1");
            if (type != null)
            {
                entityHelper = Activator.CreateInstance(type) as IEntityExpressionHelper;
            }
        }

        /// <summary>
        /// wf may be null; every branch that reads wfVar checks it first. act is only used when the
        /// expression reaches RuntimeExpression.ActivityInstance.
        /// </summary>
        internal SqExpressionVisitor(Workflow wf, Activity act)
        {
            wfVar = wf;
            actVar = act;

            info = new SqExpressionInfo();
        }

        internal SqExpressionInfo Info
        {
            get { return info; }
        }

        /// <summary>
        /// A null expression leaves info exactly as the constructor created it.
        /// </summary>
        internal void VisitInternal(Expression exp)
        {
            if (exp == null)
            {
                return;
            }

            // For a lambda the body type is used rather than the delegate type, so x => x.Name
            // reports string, not Func<T, string>.
            if (exp is LambdaExpression)
            {
                info.ReturnType = ((LambdaExpression)exp).Body.Type;
            }
            else
            {
                info.ReturnType = exp.Type;
            }
            info.IsEmpty = false;
            info.Workflow = wfVar;

            // Only the outermost node's member is recorded here; inner member accesses are handled
            // later in VisitMemberAccess.
            if (exp.NodeType == ExpressionType.MemberAccess)
            {
                info.ReturnMemberInfo = ((MemberExpression)exp).Member;
            }

            // The loop follows a single path inward: a unary node's operand, a member's instance,
            // or a call's target. Other call arguments are never walked. A parameter, constant or
            // any other node type ends the chain, as does a null instance from a static member.
            // For a.B.C() the list becomes [C(), .B], and Visit handles .B before C().
            var expressions = new List<Expression>();
            Expression current = exp;
            while (current != null)
            {
                switch (current.NodeType)
                {
                    case ExpressionType.ArrayLength:
                    case ExpressionType.Convert:
                    case ExpressionType.ConvertChecked:
                    case ExpressionType.Negate:
                    case ExpressionType.NegateChecked:
                    case ExpressionType.Not:
                    case ExpressionType.Quote:
                    case ExpressionType.TypeAs:
                        expressions.Add(current);
                        current = ((UnaryExpression)current).Operand;
                        break;
                    case ExpressionType.MemberAccess:
                        expressions.Add(current);
                        MemberExpression member = (MemberExpression)current;
                        // A rejected member replaces info with a fresh instance, discarding the
                        // return type and non-empty flag set above, and skips Visit entirely.
                        if (!IsSupportedMember(member))
                        {
                            info = new SqExpressionInfo();
                            return;
                        }
                        current = member.Expression;
                        break;
                    case ExpressionType.Call:
                        expressions.Add(current);
                        MethodCallExpression m = (MethodCallExpression)current;
                        // Enumerable methods are static extensions with a null Object, so the
                        // chain continues through the source sequence in the first argument. Other
                        // static calls end the chain.
                        if (m.Method.DeclaringType == typeof(System.Linq.Enumerable))
                        {
                            current = m.Arguments[0];
                        }
                        else
                        {
                            current = m.Object;
                        }
                        break;
                    case ExpressionType.Lambda:
                        expressions.Add(current);
                        current = ((LambdaExpression)current).Body;
                        break;
                    case ExpressionType.Invoke:
                        expressions.Add(current);
                        current = ((InvocationExpression)current).Expression;
                        break;
                    default:
                        current = null;
                        break;
                }
            }

            Visit(expressions);
        }

        /// <summary>
        /// Walking the list backwards processes the innermost node first, so activity and
        /// data-source context exists before field lookups run. Unary, lambda and invoke nodes are
        /// kept in the list but ignored here.
        /// </summary>
        private void Visit(List<Expression> exps)
        {
            for (int i = exps.Count - 1; i >= 0; i--)
            {
                Expression exp = exps[i];
                if (exp is MemberExpression)
                {
                    VisitMemberAccess((MemberExpression)exp);
                }
                else if (exp is MethodCallExpression)
                {
                    VisitMethodCall((MethodCallExpression)exp);
                }
            }
        }

        private void VisitMemberAccess(MemberExpression m)
        {
            // Only the first ActivityInstance access sets the activity. A data model takes
            // precedence over a data source. The "as" cast leaves DataSource null when the
            // definition is not a database table, and any other kind of activity clears
            // DataSource.
            if (m.Member.DeclaringType == typeof(RuntimeExpression) && m.Member.Name == "ActivityInstance" && info.Activity == null)
            {
                info.Activity = actVar;
                if (actVar is DataBoundActivity boundActivity)
                {
                    if (boundActivity.DataModel != null)
                    {
                        info.DataModel = boundActivity.DataModel;
                        return;
                    }

                    info.DataSource = boundActivity.DataSource as DbTableDataSourceDefinition;
                    return;
                }

                info.DataSource = null;
                return;
            }
            else if (m.Member.DeclaringType == typeof(WorkflowView) && m.Member.Name == "Variables" && wfVar != null)
            {
                info.DataSource = wfVar.Variables.DataSource;
                return;
            }
            else if (m.Member.DeclaringType == typeof(WorkflowView) && m.Member.Name == "Statistics" && wfVar != null)
            {
                // Each Statistics access builds a new persistence manager for the workflow just to
                // read its data source definition.
                WorkflowStatisticPersistenceManager manager = new WorkflowStatisticPersistenceManager(wfVar);
                info.DataSource = manager.GetDataSourceDefinition();
                return;
            }

            // Reached only when none of the three branches above returned, including the Variables
            // and Statistics cases when wfVar is null.
            if (entityHelper != null && entityHelper.IsEntityExpression(m))
            {
                entityHelper.Visit(info, m);
            }
        }

        private void VisitMethodCall(MethodCallExpression m)
        {
            if (m.Method.DeclaringType == typeof(WorkflowView) && (m.Method.Name == "Activity" || m.Method.Name == "ActivityScope") ||
                m.Method.DeclaringType == typeof(ActivityView) && m.Method.Name == "SourceActivity")
            {
                // Only a single constant string argument is resolved. Any other argument shape
                // falls through to the Subform and data checks below. With no workflow the call is
                // accepted and nothing is recorded.
                if (m.Arguments.Count == 1 && m.Arguments[0].NodeType == ExpressionType.Constant && m.Arguments[0].Type == typeof(string))
                {
                    if (wfVar != null)
                    {
                        string activityName = (string)((ConstantExpression)m.Arguments[0]).Value;
                        Activity act = wfVar.GetActivityByName(activityName);
                        if (act == null)
                        {
                            // An unknown activity name throws rather than leaving info partly
                            // filled.
                            throw ThrowUtil.ActivityDoesNotExist(activityName);
                        }

                        info.ActivityId = act.Id;
                        info.Activity = act;
                        if (act is DataBoundActivity boundActivity)
                        {
                            if (boundActivity.DataModel != null)
                            {
                                info.DataModel = boundActivity.DataModel;
                            }
                            else
                            {
                                info.DataSource = boundActivity.DataSource as DbTableDataSourceDefinition;
                            }
                        }
                        else
                        {
                            info.DataSource = null;
                        }

                        // Form is set or cleared on every resolved activity, so a later Subform
                        // call only ever sees this activity's form.
                        if (act is IFormActivity formActivity)
                        {
                            info.Form = formActivity.Form;
                        }
                        else
                        {
                            info.Form = null;
                        }
                        return;
                    }
                    return;
                }
            }

            // Subform calls never reach the data-row checks in the else branch, even when no form
            // is known and nothing is recorded.
            if (m.Method.Name == "Subform" && m.Arguments.Count == 1 &&
                m.Arguments[0].NodeType == ExpressionType.Constant && m.Arguments[0].Type == typeof(string))
            {
                string subformFieldName = (string)((ConstantExpression)m.Arguments[0]).Value;
                if (info.Form != null)
                {
                    // Names are compared case-insensitively and the first matching subform field
                    // wins.
                    var subformField = (from field in info.Form.Fields.OfType<SubformField>()
                                        where string.Compare(field.Name, subformFieldName, true) == 0
                                        select field).FirstOrDefault();
                    if (subformField == null)
                    {
                        throw ThrowUtil.FormFieldDoesNotExist(subformFieldName);
                    }

                    // The context is narrowed to the subform: its data source replaces the table,
                    // and Form becomes the nested subform, so a chained Subform call descends one
                    // level further.
                    info.SubformField = subformField;
                    info.DataSource = subformField.DataSource as DbTableDataSourceDefinition;
                    info.Form = subformField.Subform;
                    return;
                }
            }
            else
            {
                // IsDefined with inherit true also matches types whose base class carries the
                // attribute. When a data source is known, every call on these row types returns
                // here, so the entity helper is never consulted for them.
                if (m.Method.DeclaringType.IsDefined(typeof(DbTableDataExpressionAttribute), true) ||
                    m.Method.DeclaringType == typeof(DbTableDataRowView) || m.Method.DeclaringType == typeof(FormDataRowView) ||
                    m.Method.DeclaringType == typeof(ReadOnlyDataTableRowDictionary))
                {
                    if (info.DataSource != null)
                    {
                        // get_Item is the indexer getter, so row["Name"] and row.Field("Name")
                        // both resolve the column and replace the return type with that column's
                        // CLR type.
                        if ((m.Method.Name == "Field" || m.Method.Name == "get_Item") &&
                            m.Arguments.Count == 1 && m.Arguments[0].NodeType == ExpressionType.Constant && m.Arguments[0].Type == typeof(string))
                        {
                            string dataFieldName = (string)((ConstantExpression)m.Arguments[0]).Value;
                            info.ReturnType = GetDataFieldType(dataFieldName);
                            return;
                        }
                        return;
                    }
                }

                // Without a data source, calls on these types fall through to the entity helper.
                if (m.Method.DeclaringType == typeof(FormDataRowViewEnumerable) || m.Method.DeclaringType == typeof(DbTableDataRowViewEnumerable))
                {
                    if (info.DataSource != null)
                    {
                        if (m.Arguments.Count == 1 && m.Arguments[0].NodeType == ExpressionType.Constant &&
                            m.Arguments[0].Type == typeof(string))
                        {
                            string dataFieldName = (string)((ConstantExpression)m.Arguments[0]).Value;
                            if (m.Method.Name == "Select")
                            {
                                info.ReturnType = GetDataFieldType(dataFieldName);
                                return;
                            }
                            else if (m.Method.Name == "OrderBy" || m.Method.Name == "OrderByDescending")
                            {
                                // Ordering keeps the return type and only checks that the column
                                // exists, throwing if it does not.
                                GetColumnWithCheck(dataFieldName);
                                return;
                            }
                        }
                        return;
                    }
                }

                if (entityHelper != null && entityHelper.IsEntityExpression(m))
                {
                    entityHelper.Visit(info, m);
                }
            }
        }

        /// <summary>
        /// The column name is stored with the schema's casing, not the casing written in the
        /// expression. AllowDbNull is passed to the converter so that nullability can shape the
        /// resulting type.
        /// </summary>
        private Type GetDataFieldType(string dataFieldName)
        {
            DbTableColumn column = GetColumnWithCheck(dataFieldName);
            info.DataFieldName = column.ColumnName;
            info.DataFieldType = column.DbType;
            info.DataFieldSize = column.Size;
            return DbTypeConvertor.ToType(info.DataFieldType, column.AllowDbNull);
        }

        /// <summary>
        /// Requires info.DataSource to be non-null; both callers check it first. Matching is
        /// case-insensitive and returns the first hit.
        /// </summary>
        private DbTableColumn GetColumnWithCheck(string dataFieldName)
        {
            DbTableColumn column = (from c in info.DataSource.TableSchema.Columns
                                    where string.Compare(c.ColumnName, dataFieldName, true) == 0
                                    select c).FirstOrDefault();
            if (column == null)
            {
                throw ThrowUtil.TableColumnDoesNotExist(dataFieldName);
            }

            return column;
        }

        private static bool IsSupportedMember(MemberExpression m)
        {
            // Only MasterWorkflowInstance on RuntimeExpression is rejected; every other member
            // passes.
            if (m.Member.DeclaringType == typeof(RuntimeExpression) && m.Member.Name == "MasterWorkflowInstance")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Static, so it is set once by the static constructor and shared by all visitor instances.
        /// </summary>
        private static IEntityExpressionHelper entityHelper;

        private Workflow wfVar;
        private Activity actVar;
        /// <summary>
        /// Replaced wholesale when an unsupported member is found, so callers must read Info after
        /// VisitInternal and must not keep an earlier reference.
        /// </summary>
        private SqExpressionInfo info;
    }
}
