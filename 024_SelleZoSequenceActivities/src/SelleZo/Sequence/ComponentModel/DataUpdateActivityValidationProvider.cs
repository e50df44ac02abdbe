/*
 * Validates a DataUpdateActivity at design time by parsing its TargetQuery and checking what it
 * resolves to. The parse scope is searched for the entity query and the entity-bound activity
 * behind the expression; the rows must be IDataRow, and the query must exist and have key members.
 * Assigned field names must be updatable, non-system members, and each non-empty value is parsed
 * against its field's CLR type. Every step sits in one try block, so the first exception becomes a
 * single error and ends the remaining checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WorkflowElementReference = SelleZo.Sequence.WorkflowElementReference;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.ComponentModel
{
	using Activities.Utility;
	using Data.Modeling;
	using SelleZo.Sequence.Linq;
	using SelleZo.Sequence.Utility;

	internal sealed class DataUpdateActivityValidationProvider : ValidationProvider
	{
		/// <summary>
		/// Only a DataUpdateActivity is accepted; null fails the guard and any other type throws
		/// InvalidOperationException.
		/// </summary>
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			Guard.ArgumentNotNull("instance", instance);

			DataUpdateActivity updateActivity = instance as DataUpdateActivity;
			if (!(instance is DataUpdateActivity))
				throw new InvalidOperationException(Rs.CmValDataUpdateNotOfInstance);

			return new DataUpdateActivityValidator(updateActivity);
		}

		private class DataUpdateActivityValidator : DataManipulationActivityValidationProvider.DataManipulationActivityValidator
		{
			public new DataUpdateActivity Instance
			{
				get { return (DataUpdateActivity)base.Instance; }
			}

			public DataUpdateActivityValidator(DataUpdateActivity activity)
				: base(activity)
			{
			}

			/// <summary>
			/// Runs the base checks first; when TargetQuery is null or an empty string, nothing
			/// further is checked.
			/// </summary>
			protected override void ValidateInstance(ValidationContext context)
			{
				base.ValidateInstance(context);

				SqExpression endingQuery = Instance.TargetQuery;
				if (endingQuery != null && endingQuery != SqExpression.EmptyString)
				{
					try
					{
						var sqParseContext = ExpressionParseContext.Create(Instance);
						var expression = endingQuery.Parse(sqParseContext).Body;

						var query = sqParseContext.Scope.Find(expression, typeof(EntityQuery)) as EntityQuery;
						Type resultType = null;
						// When the expression is a method call, its return type serves as the row
						// type if the element type is not IDataRow.
						var expCall = expression as MethodCallExpression;
						if (expCall != null)
							resultType = expCall.Method.ReturnType;

						var dataReader = default(DataActivityEntityQueryMethodDataReader);

						//result type can be IEnumerable<IDataRow> or QueryMethod
						if (typeof(IDataRow).IsAssignableFrom(expression.Type.GetEnumerableElementType()) && query != null)
							dataReader = new DataActivityEntityQueryMethodDataReader(expression.Type.GetEnumerableElementType(), query);
						else if (resultType != null && query != null)
							dataReader = new DataActivityEntityQueryMethodDataReader(resultType, query);
						else
							context.Errors.Add(new ValidationError(Rs.CmValDataDeleteNotIDataRow, ValidationErrorLevel.Error,
								null, context.CurrentSource, null));

						// Reports a query whose element type and method return type are both
						// something other than IDataRow.
						if (!typeof(IDataRow).IsAssignableFrom(expression.Type.GetEnumerableElementType()) && resultType != null && !typeof(IDataRow).IsAssignableFrom(resultType))
							context.Errors.Add(new ValidationError(Rs.CmValDataDeleteNotIDataRow, ValidationErrorLevel.Error,
								null, context.CurrentSource, null));

						// The scope is searched for the Activity that the expression refers to,
						// and it must also be entity-bound.
						var boundActivity = sqParseContext.Scope.Find(expression, typeof(Activity)) as IEntityBoundActivity;
						if (boundActivity == null)
							context.Errors.Add(new ValidationError(Rs.CmValDataDeleteNullBoundActivity, ValidationErrorLevel.Error,
								null, context.CurrentSource, null));

						// Missing key members are reported because the update needs a primary key
						// to identify the rows.
						if (query == null)
							context.Errors.Add(new ValidationError(Rs.CmValDataDeleteQueryNotFound, ValidationErrorLevel.Error,
								null, context.CurrentSource, null));
						else if (query.ElementType.KeyMembers.Count == 0)
							context.Errors.Add(new ValidationError(Rs.CmValDataDeleteNotPrimaryKey, ValidationErrorLevel.Error,
								null, context.CurrentSource, null));

						// Assigned field names are matched here and below against data source
						// names; a null query throws into the catch below.
						var updatableProps = query.ElementType.PersistentMembers.Where(m => !m.IsSystem && m.IsUpdatable);
						var propNames = updatableProps.Select(m => m.DataSourceName);
						// Example: with updatable names {Name, Price}, assignments to Name and Id
						// leave Id after Except, which adds one error for the whole list.
						if (Instance.QueryFieldAssignments.Select(f => f.FieldName).Except(propNames).Any())
						{
							context.Errors.Add(new ValidationError(Rs.CmValDataUpdateActivityNoMatchingFieldInQuery, ValidationErrorLevel.Error,
								null, context.CurrentSource, null));
						}

						if (Instance.QueryFieldAssignments.Count == 0)
						{
							context.Errors.Add(new ValidationError(Rs.CmValDataUpdateActivityNoAssignments, ValidationErrorLevel.Warning,
								null, context.CurrentSource, null));
						}
						else
						{
							// When a reader exists, values are parsed in a new context built with
							// it; otherwise the original context is reused.
							if (dataReader != null)
								sqParseContext = ExpressionParseContext.Create(Instance, dataReader);

							foreach (var assignment in Instance.QueryFieldAssignments)
							{
								if (assignment.Value == SqExpression.EmptyString || assignment.Value == SqExpression.Empty)
								{
									context.Errors.Add(new ValidationError(String.Format(Rs.CmValDataUpdateActivityNoValue, assignment.FieldName), ValidationErrorLevel.Warning,
										null, context.CurrentSource, null));
									// Values that are empty are warned about and not type-checked.
									continue;
								}

								// SingleOrDefault throws when two updatable members share a data
								// source name, and that exception lands in the outer catch.
								var queryField = updatableProps.SingleOrDefault(p => p.DataSourceName == assignment.FieldName);
								if (queryField != null)
								{
									// Unlike the insert validator, a parse error here is not
									// caught per assignment; it ends the loop through the outer
									// catch.
									var valueExp = assignment.Value.Parse(queryField.ClrType, sqParseContext).Body;
									if (!queryField.ClrType.IsAssignableFrom(valueExp.Type))
										context.Errors.Add(new ValidationError(String.Format(Rs.CmValDataUpdateActivityAssignmentTypeMismatch, assignment.FieldName, assignment.Value.ToString()), ValidationErrorLevel.Warning,
											null, context.CurrentSource, null));
								}
							}
						}
					}
					catch (Exception exc)
					{
						// This error is reported at SourceFullPath, while the other errors in this
						// method use CurrentSource.
						context.Errors.Add(new ValidationError(exc.Message, ValidationErrorLevel.Error, null, context.SourceFullPath, null));
						return;
					}
				}
			}
		}

		
	}
}
