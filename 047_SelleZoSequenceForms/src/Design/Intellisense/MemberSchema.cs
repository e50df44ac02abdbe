/*
 * Base for every attribute and element member schema: it holds the reflected member, the schema of
 * its value type, and the markup name. The name defaults to the member's own name when none is
 * given, as EventSchema does with its "On" prefix. The values are set once by the constructor and
 * read through getters.
 */
namespace SelleZo.Sequence.Forms.Design.Intellisense
{
	using System.Reflection;
	using System.Web.UI;

	abstract class MemberSchema
	{
		MemberInfo memberInfo;
		TypeSchema baseType;
		string name;

		protected MemberSchema()
		{
		}

		protected MemberSchema(MemberInfo memberInfo, TypeSchema baseType)
			: this(memberInfo, baseType, null)
		{
		}

		protected MemberSchema(MemberInfo memberInfo, TypeSchema baseType, string name)
		{
			this.memberInfo = memberInfo;
			this.baseType = baseType;
			// When no name is passed, memberInfo must be non-null.
			this.name = name ?? memberInfo.Name;
		}

		internal MemberInfo MemberInfo
		{
			get
			{
				return memberInfo;
			}
		}

		internal TypeSchema BaseType
		{
			get
			{
				return baseType;
			}
		}

		internal string Name
		{
			get
			{
				return name;
			}
		}
	}
}
