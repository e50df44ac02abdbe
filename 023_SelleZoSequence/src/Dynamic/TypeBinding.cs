using System;
using System.Xml.Linq;
using LinqExpression = System.Linq.Expressions.Expression;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// Describes how a value of a type is produced: null, or an expression (Value) converted to
	/// the type. Derived bindings add other ways.
	/// </summary>
	public abstract class TypeBinding : Binding
	{
		private readonly Type type;
		private string value;
		private bool isNull = true;

		protected TypeBinding(Type type, Binding parent)
			: base(parent)
		{
			this.type = type;
		}

		public Type Type => type;

		public virtual string Value
		{
			get { return value; }
			set
			{
				this.value = string.IsNullOrEmpty(value) ? null : value;
				if (this.value != null)
					isNull = false;
			}
		}

		public virtual bool IsNull
		{
			get { return isNull && value == null; }
			set
			{
				isNull = value;
				if (value)
					this.value = null;
			}
		}

		internal override void Accept(BindingVisitor visitor)
		{
			visitor.VisitType(this);
		}

		protected internal override void Load(XContainer xContainer)
		{
			var element = xContainer?.Element(Namespace + "TypeBinding");
			if (element == null)
				return;
			value = (string)element.Attribute("Value");
			isNull = !element.HasAttributes && !element.HasElements;
			LoadContent(element);
		}

		protected internal override void Save(XContainer xContainer)
		{
			var element = new XElement(Namespace + "TypeBinding");
			xContainer.Add(element);
			if (IsNull)
				return;
			if (value != null)
				element.Add(new XAttribute("Value", value));
			else
				element.Add(new XAttribute("HasValue", true));
			SaveContent(element);
		}

		protected virtual void LoadContent(XElement element) { }

		protected virtual void SaveContent(XElement element) { }

		/// <summary>
		/// Null gives a typed null (or the default of a value type); an expression is converted to
		/// the type when it differs.
		/// </summary>
		protected internal override LinqExpression ToExpression(BindingContext ctx)
		{
			if (IsNull)
				return LinqExpression.Constant(TypeUtil.GetDefaultValue(type), type);
			if (value != null)
			{
				var expression = ctx.ParseExpression(value);
				return expression.Type == type ? expression : LinqExpression.Convert(expression, type);
			}
			return ToValueExpression(ctx);
		}

		protected virtual LinqExpression ToValueExpression(BindingContext ctx)
		{
			return LinqExpression.Constant(TypeUtil.GetDefaultValue(type), type);
		}
	}
}
