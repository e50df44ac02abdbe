/*
 * Declares a reflected type over a Type: members, properties and nested types are listed or found
 * by name, and only members and nested types have an add method.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Data.Modeling;

interface IReflectedType : IReflectedMember, IReflectedAttributeProvider
{
	Type UnderlyingType { get; }
	IReflectedMember[] GetMembers();
	IReflectedMember GetMember(string memberName);
	void AddMember(IReflectedMember member);
	IReflectedProperty[] GetProperties();
	IReflectedProperty GetProperty(string memberName);
	IEnumerable<IReflectedType> GetNestedTypes();
	IReflectedType GetNestedType(string typeName);
	void AddNestedType(IReflectedType type);
}
