using System;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    /// <summary>
    /// Turns one filter row of a visual into the data view's where-parameter and the where term that reads it
    /// (<see cref="VisualFiltersComponentDesignerView.SetParameters{T,U}"/>): the assignment binder (T) says under which
    /// name, with which value and of which type the row is bound, the parameter binder (U) makes the parameter of the
    /// row's source (an expression, a request value, a dashboard filter).
    /// </summary>
    internal sealed class ParameterFactory<T, U>
        where T : IAssignmentBinder, new()
        where U : IParameterBinder<Parameter>, new()
    {
        public ParameterFactory(ParameterFilterAssignment assignment)
        {
            var assignmentBinder = new T { Assignment = assignment };
            var parameterBinder = new U
            {
                BindingKey = assignmentBinder.BindingKey,
                BindingValue = assignmentBinder.BindingValue,
                BindingDataType = assignmentBinder.BindingDataType
            };

            WhereParameter = parameterBinder.Parameter;
            VisualWhereExpression = new VisualWhereExpressionBuilder.VisualWhereExpression(assignment.FieldName, assignment.Operator, WhereParameter.Name)
            {
                TypeKind = assignment.TypeKind
            };
        }

        public Parameter WhereParameter { get; private set; }

        public VisualWhereExpressionBuilder.VisualWhereExpression VisualWhereExpression { get; private set; }
    }

    /// <summary>
    /// Binds a filter row: its value (none when empty or "null") and the parameter type of its field's kind.
    /// </summary>
    internal abstract class AssignmentBinder : IAssignmentBinder
    {
        private ParameterFilterAssignment assignment;

        public ParameterFilterAssignment Assignment
        {
            get { return assignment; }
            set
            {
                assignment = value;
                BindingKey = GetBindingKey(value);
                BindingValue = string.IsNullOrEmpty(value.Value) || value.Value == "null" ? null : SqExpression.Object(value.Value);
                ParameterDataType dataType;
                BindingDataType = value.TypeKind == EntityTypeKind.Boolean ? ParameterDataType.Boolean
                    : Enum.TryParse(value.TypeKind.ToString(), out dataType) ? dataType : ParameterDataType.Object;
            }
        }

        public string BindingKey { get; set; }

        public SqExpression BindingValue { get; set; }

        public ParameterDataType BindingDataType { get; set; }

        protected abstract string GetBindingKey(ParameterFilterAssignment assignment);
    }

    /// <summary>
    /// A row of a table query's filters: bound under the row's own where-parameter name (p1, p2, ...).
    /// </summary>
    internal sealed class TableAssignmentBinder : AssignmentBinder
    {
        protected override string GetBindingKey(ParameterFilterAssignment assignment)
        {
            return string.IsNullOrEmpty(assignment.Name) ? assignment.FieldName : assignment.Name;
        }
    }

    /// <summary>
    /// A row of a stored procedure's or service's parameters: bound under the query parameter's own name.
    /// </summary>
    internal sealed class StoredProcedureAssignmentBinder : AssignmentBinder
    {
        protected override string GetBindingKey(ParameterFilterAssignment assignment)
        {
            return assignment.FieldName;
        }
    }

    internal abstract class ParameterBinder : IParameterBinder<Parameter>
    {
        public string BindingKey { get; set; }

        public SqExpression BindingValue { get; set; }

        public ParameterDataType BindingDataType { get; set; }

        public abstract Parameter Parameter { get; }
    }

    /// <summary>
    /// A row whose value is an expression (or none).
    /// </summary>
    internal sealed class ExpressionParameterBinder : ParameterBinder
    {
        public override Parameter Parameter
        {
            get { return new ExpressionParameter { Name = BindingKey, DataType = BindingDataType, Expression = BindingValue }; }
        }
    }

    /// <summary>
    /// A row whose value is the request (context) value of the given name.
    /// </summary>
    internal sealed class ContextParameterBinder : ParameterBinder
    {
        public override Parameter Parameter
        {
            get { return new ContextRequestParameter { Name = BindingKey, DataType = BindingDataType, RequestParameterName = BindingValue?.ToString() }; }
        }
    }

    /// <summary>
    /// A row whose value is the dashboard filter's named value of the given name.
    /// </summary>
    internal sealed class DashboardFilterParameterBinder : ParameterBinder
    {
        public override Parameter Parameter
        {
            get { return new DashboardFilterParameter { Name = BindingKey, DataType = BindingDataType, RequestParameterName = BindingValue?.ToString() }; }
        }
    }
}
