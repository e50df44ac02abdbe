namespace SelleZo.Sequence.Expressions
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using SelleZo.Sequence.ComponentModel;

	/// <summary>
	/// Represents the <see cref="ReferenceExpression"/> that is bound to a property of an entity of the data model:
	/// the one-click commands of an entity-bound activity assign to it. Its expression names the property as
	/// "Query.Property", or "ref:Alias/Query.Property" for an imported model.
	/// </summary>
	[Serializable]
	public sealed class EntityPropertyReferenceExpression : ExpressionBasedReferenceExpression
	{
		/// <summary>
		/// Initializes a new instance of <see cref="EntityPropertyReferenceExpression"/> class.
		/// </summary>
		public EntityPropertyReferenceExpression()
			: base()
		{
		}

		/// <summary>
		/// Any value may be assigned; the entity's property converts it.
		/// </summary>
		[NonPersistable]
		public override Type Type
		{
			get { return typeof(object); }
		}

		/// <summary>
		/// The name of the property the expression refers to: the text after the query's name.
		/// </summary>
		internal string PropertyName
		{
			get
			{
				var expression = this.Expression;
				if (expression == null || expression == SqExpression.Empty)
				{
					return null;
				}
				string text = expression.ToString().Trim().TrimStart('{').TrimEnd('}');
				int slash = text.LastIndexOf('/');
				if (slash >= 0)
				{
					text = text.Substring(slash + 1);
				}
				int dot = text.LastIndexOf('.');
				return dot >= 0 ? text.Substring(dot + 1) : text;
			}
		}

		/// <summary>
		/// Sets the property of the entity in <see cref="AssignContext.OperationContext"/>: an entity object's
		/// property, or the value under the property's name of an entity kept as a dictionary. Any other context
		/// is left as it is.
		/// </summary>
		protected internal override void SetValue(AssignContext context, object value)
		{
			var entity = context.OperationContext;
			string name = this.PropertyName;
			if (entity == null || string.IsNullOrEmpty(name))
			{
				return;
			}

			var dictionary = entity as IDictionary;
			if (dictionary != null)
			{
				dictionary[name] = value;
				return;
			}

			var property = TypeDescriptor.GetProperties(entity).Find(name, true);
			if (property != null && !property.IsReadOnly)
			{
				object converted = value;
				if (value != null && !property.PropertyType.IsInstanceOfType(value))
				{
					converted = property.Converter.ConvertFrom(value);
				}
				property.SetValue(entity, converted);
			}
		}
	}
}
