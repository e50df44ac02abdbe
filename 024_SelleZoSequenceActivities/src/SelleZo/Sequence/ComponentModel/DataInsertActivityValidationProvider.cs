/*
 * Validates a DataInsertActivity at design time and adds warnings and errors to the
 * ValidationContext; it never throws for a bad activity. ValidateInstance runs the base checks,
 * then the source query parse, then the target activity and query checks, and only when there are
 * field assignments does it run the assignment checks. Both target checks read the target query
 * name the same way: "ref:<alias>/<query>" names an imported namespace declared by an
 * EntityImportAttribute on the model's context type, and any other name is a plain query name.
 */
namespace SelleZo.Sequence.ComponentModel
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Activities;
	using Activities.Utility;
	using Data.Modeling;
	using Expressions;
	using Expressions.Compilation;
	using WorkflowElementReference = WorkflowElementReference;
	using SelleZo.Sequence.DataAnnotations;
	using SelleZo.Sequence.Utility;

	internal sealed class DataInsertActivityValidationProvider : ValidationProvider
	{
		/// <summary>
		/// Only a DataInsertActivity is accepted: null fails the guard and any other type throws
		/// InvalidOperationException instead of returning a validator.
		/// </summary>
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			Guard.ArgumentNotNull("instance", instance);

			DataInsertActivity insertActivity = instance as DataInsertActivity;
			if (!(instance is DataInsertActivity))
				throw new InvalidOperationException(Rs.CmValDataInsertNotOfInstance);

			return new DataInsertActivityValidator(insertActivity);
		}

		/// <summary>
		/// Adds insert-specific checks to the shared data manipulation validator, whose own checks
		/// run first through base.ValidateInstance.
		/// </summary>
		private class DataInsertActivityValidator : DataManipulationActivityValidationProvider.DataManipulationActivityValidator
		{
			/// <summary>
			/// The cast always succeeds, because the only constructor takes a DataInsertActivity.
			/// </summary>
			public new DataInsertActivity Instance
			{
				get { return (DataInsertActivity)base.Instance; }
			}

			public DataInsertActivityValidator(DataInsertActivity instance)
				: base(instance)
			{
			}

			protected override void ValidateInstance(ValidationContext context)
			{
				base.ValidateInstance(context);

				ValidateSourceQuery(context);
				ValidateTargetActivityAndQuery(context);

				// With no assignments the method warns and stops, so required-field and value-type
				// checks are never reported for an empty assignment list.
				if (Instance.QueryFieldAssignments.Count == 0)
				{
					context.Errors.Add(new ValidationError(Rs.CmValDataUpdateActivityNoAssignments, ValidationErrorLevel.Warning,
						null, context.CurrentSource, null));

					return;
				}

				ValidateFieldsAssignments(context);
			}

			/// <summary>
			/// Stops at the first failing check, so at most one target-related warning is added per
			/// run.
			/// </summary>
			private void ValidateTargetActivityAndQuery(ValidationContext context)
			{
				if (Instance.TargetActivity == null)
				{
					context.Errors.Add(new ValidationError(Rs.CmValDataInsertActivityTargetActivityNotDefined, ValidationErrorLevel.Warning,
						null, context.SourceFullPath, null));

					return;
				}

				if (Instance.TargetActivity.Activity == null)
				{
					context.Errors.Add(new ValidationError(Rs.CmValDataInsertActivityTargetActivityNotExists, ValidationErrorLevel.Warning,
						null, context.SourceFullPath, null));

					return;
				}

				// The target must be entity-bound, because its DataModel supplies the entity model
				// that the query name is checked against.
				IEntityBoundActivity targetActivity;
				if ((targetActivity = Instance.TargetActivity.Activity as IEntityBoundActivity) == null)
				{
					context.Errors.Add(new ValidationError(Rs.CmValDataInsertActivityTargetActivityNotValidType, ValidationErrorLevel.Warning,
						null, context.SourceFullPath, null));

					return;
				}

				var entityModelWorkspace = (IEntityModelWorkspace)context.Provider.GetService(typeof(IEntityModelWorkspace));

				var model = targetActivity.DataModel.EntityModelFactory.GetModel(entityModelWorkspace);
				// Example: "ref:Sales/Orders" gives a separator index of 9, the alias "Sales", and
				// the query local name "Orders".
				if (Instance.TargetQueryName.StartsWith("ref:"))
				{
					var nsSeparatorIndex = Instance.TargetQueryName.IndexOf('/');
					if (nsSeparatorIndex < 0)
					{
						context.Errors.Add(new ValidationError(Rs.CmValDataInsertActivityTargetActivityNotExists, ValidationErrorLevel.Warning,
							null, context.SourceFullPath, null));

						return;
					}
					// The text starts at index 4 to skip "ref:"; a "ref:" name with no '/' is
					// reported above.
					var ns = Instance.TargetQueryName.Substring(4, nsSeparatorIndex - 4);

					// The import must be declared, directly or by inheritance, as an
					// EntityImportAttribute on the model's context type with a matching alias;
					// otherwise the "ref:" container is never looked up.
					var importAlias = model.ContextType.GetCustomAttributes(typeof(EntityImportAttribute), true).OfType<EntityImportAttribute>().FirstOrDefault(q => q.Alias == ns);

					if (importAlias == null)
					{
						context.Errors.Add(new ValidationError(String.Format(Rs.CmValDataInsertActivityImportNsNotDefinedOnSource, ns, Instance.TargetActivity.Activity.Name), ValidationErrorLevel.Warning,
							null, context.SourceFullPath, null));

						return;
					}

					// The "ref:" namespace container is searched by local name, using the text
					// after the first '/'.
					if (!model.GetContainer((EntityNamespace)("ref:" + ns)).Queries.Any(q => q.Name.LocalName == Instance.TargetQueryName.Substring(nsSeparatorIndex + 1)))
					{
						context.Errors.Add(new ValidationError(String.Format(Rs.CmValDataInsertActivityImportNsNotExistsInImportNs, ns, Instance.TargetQueryName, Instance.TargetActivity.Activity.Name), ValidationErrorLevel.Warning,
							null, context.SourceFullPath, null));

						return;
					}
				}
				else if (!model.DefaultContainer.Queries.Any(q => q.Name.LocalName == Instance.TargetQueryName))
				{
					context.Errors.Add(new ValidationError(Rs.CmValDataInsertActivityTargetActivityNotExists, ValidationErrorLevel.Warning,
						null, context.SourceFullPath, null));
				}
			}

			/// <summary>
			/// A failed parse is reported as an error carrying the parser's message; the parsed
			/// body itself is not kept here.
			/// </summary>
			private void ValidateSourceQuery(ValidationContext context)
			{
				SqExpression sourceQuery = Instance.SourceQuery;
				if (sourceQuery != null && sourceQuery != SqExpression.EmptyString)
				{
					try
					{
						ExpressionParseContext parseContext = ExpressionParseContext.Create(Instance);
						var expression = sourceQuery.Parse(parseContext).Body;
					}
					catch (Exception exc)
					{
						context.Errors.Add(new ValidationError(exc.Message, ValidationErrorLevel.Error,
							null, context.CurrentSource, null));
					}
				}
			}

			/// <summary>
			/// Turns any exception from the parse delegate into null, which the class constraint
			/// allows, so callers can test the result for null instead of catching.
			/// </summary>
			private static T ParseOrDefault<T>(Func<T> parse) where T : class
			{
				try
				{
					return parse();
				}
				catch (Exception)
				{
					return null;
				}
			}

			/// <summary>
			/// Returns without reporting whenever the target or query cannot be resolved, because
			/// ValidateTargetActivityAndQuery has already warned about those cases.
			/// </summary>
			private void ValidateFieldsAssignments(ValidationContext context)
			{
				if (Instance.TargetActivity == null)
					return;

				// The target is resolved here by its ToId in the workflow's activity list rather
				// than through TargetActivity.Activity; SingleOrDefault throws if two activities
				// share that id.
				var targetActivity = Instance.Workflow.Activities.SingleOrDefault(a => a.Id == Instance.TargetActivity.ToId) as IEntityBoundActivity;
				if (targetActivity == null)
					return;

				var entityModelWorkspace = (IEntityModelWorkspace)context.Provider.GetService(typeof(IEntityModelWorkspace));

				var model = targetActivity.DataModel.EntityModelFactory.GetModel(entityModelWorkspace);

				EntityQuery query;

				if (Instance.TargetQueryName.StartsWith("ref:"))
				{
					var nsSeparatorIndex = Instance.TargetQueryName.IndexOf('/');
					if (nsSeparatorIndex < 0)
						return;
					var ns = Instance.TargetQueryName.Substring(4, nsSeparatorIndex - 4);

					var importAlias = model.ContextType.GetCustomAttributes(typeof(EntityImportAttribute), true).OfType<EntityImportAttribute>().FirstOrDefault(q => q.Alias == ns);
					if (importAlias == null)
						return;

					query = model.GetContainer((EntityNamespace)("ref:" + ns)).GetQuery(Instance.TargetQueryName.Substring(nsSeparatorIndex + 1));
				}
				else
				{
					// Plain names are looked up in the container for the target data model's
					// EntityModelNamespace.
					query = model.GetContainer((EntityNamespace)(targetActivity.DataModel.EntityModelNamespace)).GetQuery(Instance.TargetQueryName);
				}

				if (query == null)
					return;

				//non-nullable (required) fields, that neither PK-fields are defined. 
				var insertFields = query.ElementType.PersistentMembers.Where(p => !p.Nullable && !p.IsPrimaryKey).Select(p => p.DataSourceName);

				//all defined field-value pairs
				var assignmentFields = Instance.QueryFieldAssignments.Select(a => a.FieldName);

				// Example: with members Id (key), Name (not nullable) and Note (nullable), only
				// Name is required, so assigning just Note adds this error. When no field is
				// required, All is true and nothing is reported.
				if (!insertFields.All(f => assignmentFields.Contains(f)))
					context.Errors.Add(new ValidationError(Rs.CmValDataInsertActivityNonNullableWithoutAssignment, ValidationErrorLevel.Error, null, context.CurrentSource, null));

				foreach (var assignment in Instance.QueryFieldAssignments)
				{
					// Both empty forms count as a missing value; each such field gets its own
					// warning, and the remaining checks still run.
					if (assignment.Value == SqExpression.EmptyString || assignment.Value == SqExpression.Empty)
					{
						context.Errors.Add(new ValidationError(String.Format(Rs.CmValDataUpdateActivityNoValue, assignment.FieldName), ValidationErrorLevel.Warning,
							null, context.CurrentSource, null));
					}
				}

				SqExpression sourceQuery = Instance.SourceQuery;
				// Assignment values are type-checked only when a source query is set.
				if (sourceQuery != null && sourceQuery != SqExpression.EmptyString)
				{
					ExpressionParseContext parseContext = ExpressionParseContext.Create(Instance);
					// A source query that fails to parse was already reported by
					// ValidateSourceQuery, so here it only ends the checks quietly.
					var expression = ParseOrDefault(() => sourceQuery.Parse(parseContext).Body);
					if (expression == null)
						return;

					var entityQuery = parseContext.Scope.Find(expression, typeof(EntityQuery)) as EntityQuery;
					Type resultType;

					// Example: a source query of type IEnumerable<Order> gives List<Order>, while
					// a single Order value also gives List<Order>.
					if (typeof(System.Collections.IEnumerable).IsAssignableFrom(expression.Type))
						resultType = typeof (List<>).MakeGenericType(expression.Type.GetEnumerableElementType());
					else
						resultType = typeof (List<>).MakeGenericType(expression.Type);

					// An empty instance of that list type, together with the entity query found in
					// the scope, backs the reader that the second parse context uses when
					// assignment values are parsed.
					var dataReader = new DataActivityEntityQueryMethodDataReader(Activator.CreateInstance(resultType), entityQuery);

					var ctx = ExpressionParseContext.Create(Instance, dataReader);

					foreach (var assignment in Instance.QueryFieldAssignments)
					{
						if (assignment.Value != SqExpression.EmptyString && assignment.Value != SqExpression.Empty)
						{
							// An assigned name that matches no persistent member's data source
							// name is skipped here without any report.
							var queryField = query.ElementType.PersistentMembers.SingleOrDefault(p => p.DataSourceName == assignment.FieldName);

							if (queryField != null)
							{
								try
								{
									// The value is parsed against the field's CLR type; for
									// example, an int field whose value parses to a string
									// expression fails the assignability test below and gets a
									// mismatch warning.
									var valueExp = assignment.Value.Parse(queryField.ClrType, ctx).Body;
									if (!queryField.ClrType.IsAssignableFrom(valueExp.Type))
									{
										context.Errors.Add(new ValidationError(String.Format(Rs.CmValDataUpdateActivityAssignmentTypeMismatch, assignment.FieldName, assignment.Value.ToString()), ValidationErrorLevel.Warning,
											null, context.CurrentSource, null));
									}
								}
								catch (Exception exc)
								{
									// Parse failures are caught for each assignment, so one bad
									// value does not stop the checks on the others.
									context.Errors.Add(new ValidationError(exc.Message, ValidationErrorLevel.Error,
										null, context.CurrentSource, null));
								}
							}
						}
					}
				}
			}
		}
	}
}
