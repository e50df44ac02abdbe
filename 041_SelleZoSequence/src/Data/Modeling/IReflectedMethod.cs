/*
 * Declares a reflected method with a return type and return parameter, plus parameters that can be
 * listed, found by name or added.
 */
using System;

namespace SelleZo.Sequence.Data.Modeling;

interface IReflectedMethod : IReflectedMember, IReflectedAttributeProvider
{
	Type ReturnType { get; }
	IReflectedParameter ReturnParameter { get; }
	IReflectedParameter[] GetParameters();
	IReflectedParameter GetParameter(string parameterName);
	void AddParameter(IReflectedParameter parameter);
}
