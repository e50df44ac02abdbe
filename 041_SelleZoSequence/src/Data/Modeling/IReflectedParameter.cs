/*
 * Declares a reflected parameter: its name, declaring member, type and underlying ParameterInfo.
 */
using System;
using System.Reflection;

namespace SelleZo.Sequence.Data.Modeling;

interface IReflectedParameter : IReflectedAttributeProvider
{
	string Name { get; }
	IReflectedMember DeclaringMember { get; }
	Type ParameterType { get; }
	ParameterInfo UnderlyingParameter { get; }
}
