/*
 * Binds one parameter, or the return value, of a method owned by a MethodBinding; the value's type
 * binding comes from NamedTypeBinding, and visitors reach it through VisitParameter.
 */
using System.Reflection;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// The value of one parameter (or the return value) of a bound method.
	/// </summary>
	public sealed class ParameterBinding : NamedTypeBinding
	{
		private readonly ParameterInfo parameterInfo;
		private readonly bool isReturn;

		internal ParameterBinding(ParameterInfo parameterInfo, MethodBinding parent)
			: this(parameterInfo, parent, false)
		{
		}

		internal ParameterBinding(ParameterInfo parameterInfo, MethodBinding parent, bool isReturn)
			: base(parent, parameterInfo.ParameterType)
		{
			this.parameterInfo = parameterInfo;
			this.isReturn = isReturn;
		}

		/// <summary>
		/// The return value has no parameter name of its own, so it always takes the fixed name
		/// ReturnValue.
		/// </summary>
		public override string Name => isReturn ? "ReturnValue" : parameterInfo.Name;

		public ParameterInfo ParameterInfo => parameterInfo;

		public bool IsReturn => isReturn;

		internal override void Accept(BindingVisitor visitor)
		{
			visitor.VisitParameter(this);
		}
	}
}
