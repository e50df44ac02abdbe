using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using LinqExpression = System.Linq.Expressions.Expression;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// The bindings of one method's parameters: the inputs when the direction includes In, the
	/// out and by-reference parameters and the return value when it includes Out.
	/// </summary>
	public class MethodBinding : Binding
	{
		private readonly MethodInfo methodInfo;
		private readonly ParameterDirection direction;
		private readonly List<ParameterBinding> parameters = new List<ParameterBinding>();

		internal MethodBinding(MethodInfo methodInfo, ParameterDirection direction, TypeTypeBinding parent)
			: base(parent)
		{
			this.methodInfo = methodInfo;
			this.direction = direction;
			foreach (ParameterInfo parameter in methodInfo.GetParameters())
			{
				bool isOut = parameter.IsOut || parameter.ParameterType.IsByRef;
				if (((direction & ParameterDirection.In) != 0 && !parameter.IsOut) || ((direction & ParameterDirection.Out) != 0 && isOut))
					parameters.Add(CreateParameter(parameter, this));
			}
			if ((direction & ParameterDirection.Out) != 0 && methodInfo.ReturnType != typeof(void))
				parameters.Add(CreateParameter(methodInfo.ReturnParameter, this, true));
		}

		public MethodInfo MethodInfo => methodInfo;

		public ParameterDirection Direction => direction;

		/// <summary>
		/// The method's signature (<see cref="MethodInfo.ToString"/>), as the reflector finds methods by.
		/// </summary>
		public string Signature => methodInfo.ToString();

		public string Name => methodInfo.Name;

		public ParameterBinding[] Parameters => parameters.ToArray();

		public IEnumerable<ParameterInfo> InParametersInfo => methodInfo.GetParameters().Where(p => !p.IsOut);

		public IEnumerable<ParameterInfo> OutParametersInfo => methodInfo.GetParameters().Where(p => p.IsOut || p.ParameterType.IsByRef);

		internal override void Accept(BindingVisitor visitor)
		{
			visitor.VisitMethod(this);
		}

		protected internal override void Load(XContainer xContainer)
		{
			foreach (var item in xContainer.Elements(Namespace + "Parameter"))
				parameters.FirstOrDefault(p => p.Name == (string)item.Attribute("Name"))?.Load(item);
		}

		protected internal override void Save(XContainer xContainer)
		{
			foreach (var parameter in parameters)
			{
				var item = new XElement(Namespace + "Parameter", new XAttribute("Name", parameter.Name));
				parameter.Save(item);
				xContainer.Add(item);
			}
		}

		/// <summary>
		/// A method is not a value; its parameters are compiled one by one.
		/// </summary>
		protected internal override LinqExpression ToExpression(BindingContext ctx)
		{
			return LinqExpression.Constant(null);
		}
	}
}
