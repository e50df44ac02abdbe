/*
 * Declares a query over data rows that can create a new row, and the row contract: a string-keyed
 * indexer plus typed and untyped Field and SetField accessors, cloneable and self-describing
 * through ICustomTypeDescriptor.
 */
using System;
using System.ComponentModel;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Linq;
public interface IDataQuery : IEntityQuery<IDataRow>
{
	IDataRow CreateRow();
}

[WellKnownType(typeof(IDataRow))]
[DesignerAttribute("SelleZo.Sequence.Design.Expressions.EntityQueryViewExpressionTreeDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", "SelleZo.Sequence.Design.Expressions.IExpressionTreeDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
[EntityDataRowCustomMemberProvider()]
public interface IDataRow : ICloneable, ICustomTypeDescriptor
{
	/// <summary>
	/// This getter and the untyped Field below carry the same normalizer attribute, so both read
	/// paths are marked alike.
	/// </summary>
	object this[string property]
	{
		[EntityPropertyExpressionNormalizer()]
		get;
		set;
	}

	T Field<T>(string property);
	void SetField<T>(string property, T value);

	[EntityPropertyExpressionNormalizer()]
	object Field(string property);

	void SetField(string property, object value);
}
