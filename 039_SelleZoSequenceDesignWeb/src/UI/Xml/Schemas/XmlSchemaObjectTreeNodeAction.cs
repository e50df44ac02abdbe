/*
 * Flag values for the actions a schema tree node supports.
 */
using System;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
	[Flags]
	public enum XmlSchemaObjectTreeNodeAction
	{
		None = 0x0000000,

		Delete = 0x0000002,

		AddElement = 0x0000004,
		AddGroup = 0x0000008,
		AddAny = 0x0000010,
		AddAttribute = 0x0000020,
		AddAttributeGroup = 0x0000040,
		AddAnyAttribute = 0x0000080,
		AddAll = 0x0000100,
		AddChoice = 0x0000200,
		AddSequence = 0x0000400,
		AddSimpleType = 0x0000800,
		AddComplexType = 0x0001000,

		Unknown = 0x40000000,

		/// <summary>
		/// Combines Delete and every add flag but leaves out Unknown; for example, All &amp;
		/// ~Delete keeps just the add actions.
		/// </summary>
		All = Delete | AddElement | AddGroup | AddAny | AddAttribute | AddAttributeGroup | AddAnyAttribute | AddAll | AddChoice | AddSequence | AddSimpleType | AddComplexType
	}
}
