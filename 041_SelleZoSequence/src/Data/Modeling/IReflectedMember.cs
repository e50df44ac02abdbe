/*
 * Declares a named reflected member with its declaring reflected type and underlying MemberInfo.
 */
using System.Reflection;

namespace SelleZo.Sequence.Data.Modeling;

interface IReflectedMember : IReflectedAttributeProvider
{
	string Name { get; }
	IReflectedType DeclaringType { get; }
	MemberInfo UnderlyingMember { get; }
}
