/*
 * Declares reading attributes, either all or by type, reading one by type, and adding one.
 */
using System;

namespace SelleZo.Sequence.Data.Modeling;

interface IReflectedAttributeProvider
{
	Attribute[] GetAttributes();
	Attribute[] GetAttributes(Type attributeType);
	Attribute GetAttribute(Type attributeType);
	void AddAttribute(Attribute attribute);
}
