/*
 * Extends a method binding with the SOAP headers the method declares. Each SoapHeader attribute
 * names a member of the declaring client type, and that member is bound as a MemberBinding.
 * Headers are then saved and loaded as Header elements after the method's own bindings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Services.Protocols;
using System.Xml.Linq;

namespace SelleZo.Sequence.Dynamic
{
	/// <summary>
	/// A web service method: besides the parameters, the SOAP headers it declares, bound as members
	/// of the client type.
	/// </summary>
	public sealed class WebMethodBinding : MethodBinding
	{
		private readonly List<MemberBinding> headers = new List<MemberBinding>();

		internal WebMethodBinding(MethodInfo methodInfo, ParameterDirection direction, TypeTypeBinding parent)
			: base(methodInfo, direction, parent)
		{
			// Inherited attributes count too; a header naming a member the declaring type does not
			// have is skipped.
			foreach (SoapHeaderAttribute header in methodInfo.GetCustomAttributes(typeof(SoapHeaderAttribute), true))
			{
				// GetMember can return several members of one name; only the first is bound.
				MemberInfo member = methodInfo.DeclaringType.GetMember(header.MemberName).FirstOrDefault();
				if (member != null)
					headers.Add(CreateMember(member, this));
			}
		}

		/// <summary>
		/// Returns a new array each time, so callers cannot add or remove headers through it.
		/// </summary>
		public MemberBinding[] Headers => headers.ToArray();

		internal override void Accept(BindingVisitor visitor)
		{
			visitor.VisitWebMethod(this);
		}

		protected internal override void Load(XContainer xContainer)
		{
			base.Load(xContainer);
			// Elements are matched to headers by their Name attribute. An element naming no known
			// header is ignored, and a header without an element keeps its current state.
			foreach (var item in xContainer.Elements(Namespace + "Header"))
				headers.FirstOrDefault(h => h.Name == (string)item.Attribute("Name"))?.Load(item);
		}

		protected internal override void Save(XContainer xContainer)
		{
			base.Save(xContainer);
			foreach (var header in headers)
			{
				// Every header is written as a Header element whose Name attribute is the one Load
				// matches on.
				var item = new XElement(Namespace + "Header", new XAttribute("Name", header.Name));
				header.Save(item);
				xContainer.Add(item);
			}
		}
	}
}
