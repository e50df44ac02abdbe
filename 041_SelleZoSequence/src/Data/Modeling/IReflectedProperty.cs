/*
 * Declares a reflected member that also exposes a property's type.
 */
using System;

namespace SelleZo.Sequence.Data.Modeling;

interface IReflectedProperty : IReflectedMember, IReflectedAttributeProvider
{
	Type PropertyType { get; }
}
